using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 基礎情報
/// The battle's fixed rates (xml/game_system: one GameSystemData.Table element).
/// </summary>
public class GameSystemData : SingletonMonoBehaviour<GameSystemData>
{
	private const string FILE_NAME = "game_system";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Table), new XmlRootAttribute("game_system"));

	// ダメージ倍率
	public class AttackRate
	{
		public float	dmgRateGem;							// ジェム 1 個あたり
		public float	dmgRateCombo;						// コンボ 1 回あたり
		public float	dmgRateWeak;						// 弱点属性
		public float	dmgRateResist;						// 耐性属性
		public float	dmgRatePurpleWhite;					// 紫と白の相互
	}

	// 属性ごとのジェム出現の重み(ELEMENT WHITE..MULTI)
	public class GemElementRate
	{
		public float[]	rate = new float[7];
	}

	public class Table
	{
		public AttackRate		attack = new AttackRate();
		public GemElementRate	gem_create_rate = new GemElementRate();
		public int				combo_block_num;
		public int				goddess_18_num;
	}

	public AttackRate AttackData = new AttackRate();
	public GemElementRate GemCreateRateData = new GemElementRate();
	public int ComboBlockNum;								// マルチジェムになるつなぎ数
	public int Goddess18Num;								// 女神が降臨するつなぎ数

	/// <summary>
	/// Reads the rates again.
	/// </summary>
	public void Load()
	{
		Table table = (Table)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME)));
		AttackData = table.attack;
		GemCreateRateData = table.gem_create_rate;
		ComboBlockNum = table.combo_block_num;
		Goddess18Num = table.goddess_18_num;
	}
}
