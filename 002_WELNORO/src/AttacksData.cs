using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 攻撃情報
/// The enemy attacks (xml/attack_data: a list of AttackData elements), keyed by the attack name
/// that the enemy action tables use. prog_id names the kind of attack EnemyAttackManager runs.
/// </summary>
public class AttacksData : SingletonMonoBehaviour<AttacksData>
{
	private const string FILE_NAME = "attack_data";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<AttackData>), new XmlRootAttribute("attacks"));

	public class AttackData
	{
		public string	id;									// 攻撃名
		public string	name;								// カットインに出す技名
		public string	prog_id;
		public bool		cutin = true;						// false ならズームしない
	}

	public Dictionary<string, AttackData> Attacks = new Dictionary<string, AttackData>();

	/// <summary>
	/// Reads the table again, replacing the one in memory.
	/// </summary>
	public void Load()
	{
		Attacks.Clear();
		foreach (AttackData data in (List<AttackData>)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME))))
		{
			Attacks[data.id] = data;
		}
	}
}
