using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// ギアステータス
/// The statuses a gem can be put in at the start of a stage (xml/gem_status: a list of GemStatus
/// elements), keyed by the status number that the maps' init entries give: each names the enemy
/// attack that puts the gem in it.
/// </summary>
public class GemStatusData : SingletonMonoBehaviour<GemStatusData>
{
	private const string FILE_NAME = "gem_status";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<GemStatus>), new XmlRootAttribute("gem_statuses"));

	public class GemStatus
	{
		public int		id;
		public string	attack;								// AttacksData の prog_id
	}

	public Dictionary<int, GemStatus> GemStatusSets = new Dictionary<int, GemStatus>();

	/// <summary>
	/// Reads the table again, replacing the one in memory.
	/// </summary>
	public void Load()
	{
		GemStatusSets.Clear();
		foreach (GemStatus data in (List<GemStatus>)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME))))
		{
			GemStatusSets[data.id] = data;
		}
	}
}
