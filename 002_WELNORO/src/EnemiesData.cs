using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// エネミー情報
/// The enemy master table (xml/enemy_data: a list of EnemyData elements), keyed by enemy id.
/// </summary>
public class EnemiesData : SingletonMonoBehaviour<EnemiesData>
{
	private const string FILE_NAME = "enemy_data";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<EnemyData>), new XmlRootAttribute("enemies"));

	// 出現位置の種類(category の値)
	public enum CATEGORY
	{
		BOSS	= 0,	// ボス位置
		NORMAL	= 1,	// 通常位置
	}

	public class EnemyData
	{
		public int		id;
		public int		imageID;
		public int		category;
		public int		attribution;						// ELEMENT の番号
		public int		enemyLife;
		public int		baseAttack;
		public int		dustAttack;
		public int		poisonAttack;
		public int		dustHeal;
		public int[]	def = new int[5];					// 属性ごとの防御(ELEMENT WHITE..PURPLE)
		public string	event_type_01;						// "dmg_sp" を含むと特効対象
		public string	event_type_02;
		public string	voiceStart;
		public string	voiceWin;
		public string	voiceLose;
		public List<string> voiceDmg = new List<string>();
		public List<string> voiceAtk_long = new List<string>();
		public List<string> voiceAtk_short = new List<string>();

		public CATEGORY Category
		{
			get { return (CATEGORY)category; }
		}
	}

	public Dictionary<int, EnemyData> EnemySets = new Dictionary<int, EnemyData>();

	/// <summary>
	/// Reads the table again, replacing the one in memory.
	/// </summary>
	public void Load()
	{
		EnemySets.Clear();
		foreach (EnemyData data in (List<EnemyData>)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME))))
		{
			EnemySets[data.id] = data;
		}
	}
}
