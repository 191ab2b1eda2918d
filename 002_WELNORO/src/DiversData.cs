using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Gallerex.Sdk.Util;
using UnityEngine;

/// <summary>
/// ダイバー情報
/// The diver master table (xml/diver_data: a list of DiverData elements), keyed by diver id. The
/// texts, images and voices of a diver come from the profile master ProfileMaster_Diver.
/// </summary>
public class DiversData : SingletonMonoBehaviour<DiversData>
{
	private const string FILE_NAME = "diver_data";

	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<DiverData>), new XmlRootAttribute("divers"));

	// レアリティ(0 から, 表示は★の数)
	public enum RARITY
	{
		[Alias("-")]	NONE	= -1,
		[Alias("★1")]	STAR_1	= 0,
		[Alias("★2")]	STAR_2,
		[Alias("★3")]	STAR_3,
		[Alias("★4")]	STAR_4,
		[Alias("★5")]	STAR_5,
		[Alias("★6")]	STAR_6,
	}

	/// <summary>
	/// オーバーダイブスキル(ダイバーごと): release_od is the overlap count at which it was released.
	/// </summary>
	[Serializable]
	public class JSON_OverDiveSkill
	{
		public int	skill_id;
		public bool	skill_released;
		public int	release_od;
	}

	// カスタムオーバーダイブスキル(セットされたスキル)
	[Serializable]
	public class JSON_CustomOverDiveSkill
	{
		public int	skill_id;
		public bool	skill_released;
	}

	public class DiverData
	{
		// 強化での使い道(category から決まる)
		[Flags]
		public enum Category
		{
			BASE		= 1 << 0,	// 強化・進化のベース
			MATERIAL	= 1 << 1,	// 強化素材
		}

		public int		id;
		public string	name = string.Empty;
		public string	type_name = string.Empty;
		public int		rarity;
		public int		attribution;
		public int		attribution_sub = -1;
		public int		cost;
		public int		base_life;
		public int		base_attack;
		public int		base_heal;
		public int		max_level;
		public int		max_level_over_limit;
		public int		skill_id;
		public int		skill_id_auto;						// リーダースキル
		public string	category = "diver";					// diver / grow_exp / grow_skill / grow_evolve / grow_param
		public int		category_id;
		public int		sell_flag;
		public int		sell_get_coin;						// 売った時のコイン (レベル 1 あたり)
		public int		exchange_point;
		public int		evolve_id;
		public int		evolve_cost;
		public int		evolve_num;							// 進化の段数
		public int		evolve_num_status;					// 何段目か
		public int[]	evolve_card = new int[5];			// 進化素材のダイバー ID
		public int		param_promote_coin;
		public int		param_promote_limit_count;
		public int		param_promote_evolve_flag;
		public int		param_promote_evolve_id;
		public int		param_promote_evolve_cost;
		public int		overlap_reinforce_limit_count;
		public List<int> overlap_reinforce_card_ids = new List<int>();
		public int		custom_od_skill_release_count;
		public List<JSON_OverDiveSkill> overdiveSkill = new List<JSON_OverDiveSkill>();
		public JSON_CustomOverDiveSkill customOverdiveSkill = new JSON_CustomOverDiveSkill();
		public int		gallary_type;
		public int		gallary_order_no;
		public int		ip_flag;
		public bool		voice_enable_flag;

		// プロフィール
		private ProfileData_Diver _profile;
		private ProfileData_Diver profile
		{
			get {
				// Until the profile master is loaded the dummy stands in, and the lookup is tried
				// again on the next access.
				if (_profile == null)
				{
					var master = SingletonMonoBehaviour<DiversData>.Instance.profileMaster_Diver;
					if (master)
					{
						_profile = master.GetOrDefault(id);
					}
				}
				return _profile ?? ProfileMaster<ProfileData_Diver>.dummy;
			}
		}
		public int		image_id				{ get { return profile.image_id; } }
		public int		offset_home_h			{ get { return profile.offset_home_h; } }
		public int		offset_home_w			{ get { return profile.offset_home_w; } }
		public int		offset_diverget_h		{ get { return profile.offset_diverget_h; } }
		public int		offset_skill_cutin_h	{ get { return profile.offset_skill_cutin_h; } }
		public string	profile_text			{ get { return profile.profile_text; } }
		public string	info_words				{ get { return profile.info_words; } }
		public string	home_words1				{ get { return profile.home_words1; } }
		public string	home_words2				{ get { return profile.home_words2; } }
		public string	home_words3				{ get { return profile.home_words3; } }
		public string	home_words4				{ get { return profile.home_words4; } }
		public string	illustrator				{ get { return profile.illustrator; } }
		public string	character_voice			{ get { return profile.character_voice; } }
		public string	character_bgm			{ get { return profile.character_bgm; } }
		// 読み込みでリストを辿られないように(まだ id がない)
		[XmlIgnore] public List<string> voice_skill		{ get { return profile.voice_skill; } }
		[XmlIgnore] public List<string> voice_profile	{ get { return profile.voice_profile; } }
	}

	[NonSerialized]
	public ProfileMaster_Diver profileMaster_Diver;

	public Dictionary<int, DiverData> DiverSets = new Dictionary<int, DiverData>();

	/// <summary>
	/// Reads the table again, replacing the one in memory.
	/// </summary>
	public void Load()
	{
		profileMaster_Diver = GameResourceManager.Instance.LoadAsset<ProfileMaster_Diver>(typeof(ProfileMaster_Diver).Name);

		List<DiverData> list = (List<DiverData>)serializer.Deserialize(new StringReader(GameResourceManager.Instance.LoadXML(FILE_NAME)));

		DiverSets.Clear();
		foreach (DiverData data in list)
		{
			DiverSets[data.id] = data;
		}
	}
}
