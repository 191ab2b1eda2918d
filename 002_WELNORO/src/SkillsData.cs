/*
 * Loads the game's skill tables and can write the diver and leader tables back out as JSON. Load
 * first fetches three profile masters through GameResourceManager. It then reads the diver, leader
 * and overdive skill tables from JSON text assets in Resources. Diver and leader rows become
 * SkillData and LeaderSkillData entries in two dictionaries keyed by id. The overdive rows go into
 * RootController.Instance.overDiveSkillDictionary. Both nested skill classes get their display
 * strings from these masters through RootController.Instance.skillData, so that instance must have
 * run Load before names are read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Gallerex.Sdk.Util;

using UnityEngine;

public class SkillsData : MonoBehaviour
{
    /// <summary>
    /// Set only by Load and excluded from serialization; while a master is still unset, the nested
    /// skill classes fall back to the dummy profile.
    /// </summary>
    [NonSerialized]
    public ProfileMaster_Skill  profileMaster_Skill;

    [NonSerialized]
    public ProfileMaster_LeaderSkill profileMaster_LeaderSkill;

    [NonSerialized]
    public ProfileMaster_OverDiveSkill profileMaster_ODSkill;

    /// <summary>
    /// Both dictionaries are keyed by skill id and refilled by the Load...Json methods, so a
    /// duplicate id in the source throws at Add.
    /// </summary>
    public Dictionary<int, LeaderSkillData> LeaderSkillSets = new Dictionary<int, LeaderSkillData>();
    public Dictionary<int, SkillData>       SkillSets       = new Dictionary<int, SkillData>();

    /// <summary>
    /// Returns the inner text of the first element with this tag, or "0" when no element matches,
    /// so getInt reads a missing tag as 0.
    /// </summary>
    private string getString( System.Xml.XmlDocument doc, string tag )
    {
        var nodes = doc.GetElementsByTagName(tag);
        foreach ( System.Xml.XmlNode n in nodes )
        {
            return n.InnerText;
        }
        return "0";
    }
    /// <summary>
    /// int.Parse throws FormatException when the element exists but its text is empty or not a
    /// whole number.
    /// </summary>
    private int getInt( System.Xml.XmlDocument doc, string tag )
    {
        return int.Parse( getString(doc, tag) );
    }
    /// <summary>
    /// Profiles load before the tables so that anything reading skill names after Load finds a
    /// master instead of the dummy.
    /// </summary>
    public void Load()
    {
        // 마스터 데이터 로드
        profileMaster_Skill = GameResourceManager.Instance.LoadAsset<ProfileMaster_Skill>(typeof(ProfileMaster_Skill).Name);
        profileMaster_LeaderSkill = GameResourceManager.Instance.LoadAsset<ProfileMaster_LeaderSkill>(typeof(ProfileMaster_LeaderSkill).Name);
        profileMaster_ODSkill = GameResourceManager.Instance.LoadAsset<ProfileMaster_OverDiveSkill>(typeof(ProfileMaster_OverDiveSkill).Name);

        // スキルの表 (GAME_DATA の形): オーバーダイブスキルは説明文のパラメータを読むのでプロフィールの後
        LoadDiverSkillDataJson( (Resources.Load("json/skill_diver") as TextAsset).text );
        LoadLeaderSkillDataJson( (Resources.Load("json/skill_leader") as TextAsset).text );
        var od_skills = new Dictionary<int, OverDiveSkillData>();
        // Each overdive entry is turned back into a JSON string and parsed again with JsonUtility,
        // and the Cast() result is stored. The new dictionary replaces RootController's dictionary
        // outright rather than merging into it, and a repeated id throws.
        foreach ( LitJson.JsonData d in LitJson.JsonMapper.ToObject( (Resources.Load("json/skill_overdive") as TextAsset).text )["GAME_DATA"]["gameDataOverDiveSkill"] )
        {
            var od_skill = JsonUtility.FromJson<OverDiveSkillData>( d.ToJson() ).Cast();
            od_skills.Add( od_skill.id, od_skill );
        }
        RootController.Instance.overDiveSkillDictionary = od_skills;
    }

    /// <summary>
    /// One leader skill row. The numeric fields come from the JSON, while name and text are read
    /// from the leader-skill profile master on demand.
    /// </summary>
    public class LeaderSkillData
    {
        //C:L Get Master : gdLeaderSkill数
        public int		id;
        public string	prog_id;
        public float	rate;
		public int		num;
		public float	greater_rate;
		public float	less_rate;
        public int      ch_num = 0;     // 13/10/10 追加: 連鎖ターン数
        /// <summary>
        /// Filled with exactly seven entries, color0 to color6, matching COLOR_NUM.
        /// WriteLeaderSkillJson reads indexes 0 to 6, so a shorter list throws
        /// ArgumentOutOfRangeException there.
        /// </summary>
        public List<string> colors = new List<string>();
        public static int COLOR_NUM = 7;

		// 14/01/22 Add : generic_param追加
		public List<Dictionary<string,string>> genericParamDic = new List<Dictionary<string, string>>();
		
		// プロフィールのダミー実装
		////////////////////////////////
		private ProfileData_LeaderSkill _profile;
		public string name { get { return profile.name; } }
		public string name_cutin { get { return profile.name_cutin; } }
		public string info_cutin { get { return profile.info_cutin; } }
		public string info_text { get { return profile.info_text; } }
		private ProfileData_LeaderSkill profile
		{
			get {
				// The profile is cached only after the master is present and GetOrDefault returns
				// a non-null value. Otherwise the dummy is returned and the lookup is tried again
				// on the next read, so a name read before Load does not stay stuck on the dummy.
				if (_profile == null)
				{
					var master = RootController.Instance.skillData.profileMaster_LeaderSkill;
					if (master)
					{
						_profile = master.GetOrDefault(id);
					}
				}
				return _profile ?? ProfileMaster<ProfileData_LeaderSkill>.dummy;
			}
		}
		//////////////////////////////
    }
    
  /// <summary>
  /// A flat record with the same field names as the JSON row; JsonUtility matches fields by name,
  /// and the rates are doubles here but floats in LeaderSkillData.
  /// </summary>
  [Serializable]
  public class JSON_gameDataLeaderSkill
  {
    public int    id;
    public string name;
    public string name_cutin;
    public string info_cutin;
    public string info_text;
    public string prog_id;
    public double rate;
    public int    num;
    public double greater_rate;
    public double less_rate;
    public int ch_num = 0;
    public string color0;
    public string color1;
    public string color2;
    public string color3;
    public string color4;
    public string color5;
    public string color6;
    public string generic_param;
  }
  
  [Serializable]
  public class JSON_GAME_DATA_LEADER_SKILL
  {
      /// <summary>
      /// The field name has to match the JSON key exactly, since JsonUtility leaves a field it
      /// cannot match as null; the loop in LoadLeaderSkillDataJson would then throw.
      /// </summary>
      public List<JSON_gameDataLeaderSkill> gameDataAutoSkill;
  }
  
  [Serializable]
  public class JSON_LeaderSkillData
  {
      public int RESULT;
      public JSON_GAME_DATA_LEADER_SKILL GAME_DATA;
  }
  
  public void LoadLeaderSkillDataJson(string text)
  {
      JSON_LeaderSkillData json_data = JsonUtility.FromJson<JSON_LeaderSkillData>(text);
      LoadLeaderSkillDataJson( json_data );
  }
  public void LoadLeaderSkillDataJson(JSON_LeaderSkillData data)
  {
      // Clearing first makes a reload replace the table instead of mixing old and new rows.
      LeaderSkillSets.Clear();
      
      foreach ( var d in data.GAME_DATA.gameDataAutoSkill )
      {
          var skill_data = new LeaderSkillData();
          skill_data.id           = d.id;
          skill_data.prog_id      = d.prog_id;
          // The double rates are narrowed to float, so a value written back out may differ
          // slightly in its last digits.
          skill_data.rate         = (float)d.rate;
          skill_data.num          = d.num;
          skill_data.greater_rate = (float)d.greater_rate;
          skill_data.less_rate    = (float)d.less_rate;
          skill_data.ch_num       = d.ch_num;
          skill_data.colors.Add(d.color0);
          skill_data.colors.Add(d.color1);
          skill_data.colors.Add(d.color2);
          skill_data.colors.Add(d.color3);
          skill_data.colors.Add(d.color4);
          skill_data.colors.Add(d.color5);
          skill_data.colors.Add(d.color6);
          
          // The generic_param string is replaced by whatever StringParser.ParseOfListValue builds,
          // a list of key/value dictionaries.
          skill_data.genericParamDic = StringParser.ParseOfListValue( d.generic_param );
          
          // A repeated id throws ArgumentException and leaves the rows added so far in the
          // dictionary.
          LeaderSkillSets.Add( d.id, skill_data );
      }
  }
  /// <summary>
  /// JsonファイルにLeaderSkillDataを書き出す
  /// 12/24追加
  /// </summary>
  public void WriteLeaderSkillJson(string path)
  {
      // Rebuilds the JSON shape the loader reads, one row per dictionary entry, in the
      // dictionary's enumeration order.
      var json_data = new JSON_LeaderSkillData();
      json_data.GAME_DATA = new JSON_GAME_DATA_LEADER_SKILL();
      json_data.GAME_DATA.gameDataAutoSkill = new List<JSON_gameDataLeaderSkill>();
      
      foreach ( var kvp in LeaderSkillSets )
      {
          var skill_data = kvp.Value;
          var d = new JSON_gameDataLeaderSkill();
          d.id           = skill_data.id;
          // The name and text fields come from the profile master, so if it was never loaded they
          // hold the dummy profile's values.
          d.name         = skill_data.name;
          d.name_cutin   = skill_data.name_cutin;
          d.info_cutin   = skill_data.info_cutin;
          d.info_text    = skill_data.info_text;
          d.prog_id      = skill_data.prog_id;
          d.rate         = skill_data.rate;
          d.num          = skill_data.num;
          d.greater_rate = skill_data.greater_rate;
          d.less_rate    = skill_data.less_rate;
          d.ch_num       = skill_data.ch_num;
          {
              // The local counter walks indexes 0 to 6 in step with color0 to color6.
              int i = 0;
              d.color0 = skill_data.colors[i++];
              d.color1 = skill_data.colors[i++];
              d.color2 = skill_data.colors[i++];
              d.color3 = skill_data.colors[i++];
              d.color4 = skill_data.colors[i++];
              d.color5 = skill_data.colors[i++];
              d.color6 = skill_data.colors[i++];
          }
          // An empty parameter list is written as an empty string; a non-empty list is encoded as
          // a LitJson array of objects.
          d.generic_param = skill_data.genericParamDic.Count > 0 ? LitJson.JsonMapper.ToJson( skill_data.genericParamDic ) : "";
          
          json_data.GAME_DATA.gameDataAutoSkill.Add( d );
      }
      
      
      string json = LitJson.JsonMapper.ToJson( json_data );
      // The JSON text is changed in place by MenuUtil.ReplaceBRToTag before it reaches the file.
      MenuUtil.ReplaceBRToTag(ref json);
      // StreamWriter(path) creates the file or overwrites an existing one, writing UTF-8.
      StreamWriter sw = new StreamWriter(path);
      sw.WriteLine(json);
      sw.Close();
      sw.Dispose();
  }
  
    /// <summary>
    /// One diver skill row, built the same way as LeaderSkillData: table values are stored as
    /// fields and display text is read from the skill profile master.
    /// </summary>
    public class SkillData
    {
        //C:L Get Master : gdDiverSkill数
        public int id;
        public int cost;
        public int max_lv;
        public string prog_id;
        public int dmg_rate;
        public int p_heal;
        public string src_color;
        public string dst_color;
        public string rm_color;
        public string type;
        public int num;
        public int rc_left;
        public int rc_top;
        public int rc_right;
        /// <summary>
        /// The four rc_ values are copied to and from the JSON unchanged; nothing in this class
        /// reads them.
        /// </summary>
        public int rc_bottom;

		// 14/01/22 Add : generic_param追加
		public List<Dictionary<string,string>> genericParamDic = new List<Dictionary<string, string>>();
				
		// プロフィールのダミー実装
		//////////////////////////////
		private ProfileData_Skill _profile;
		public string diver_name { get { return profile.diver_name; } }
		public string name { get { return profile.name; } }
		public string name_cutin { get { return profile.name_cutin; } }
		public string info_text { get { return profile.info_text; } }
		public string info_guide_text { get { return profile.info_guide_text; } }
		private ProfileData_Skill profile
		{
			get {
				// The same lazy lookup as LeaderSkillData, using profileMaster_Skill; only a real
				// profile is cached, never the dummy.
				if (_profile == null)
				{
					var master = RootController.Instance.skillData.profileMaster_Skill;
					if (master)
					{
						_profile = master.GetOrDefault(id);
					}
				}
				return _profile ?? ProfileMaster<ProfileData_Skill>.dummy;
			}
		}
		//////////////////////////////

    }
    
  /// <summary>
  /// Mirrors one diver skill row in the JSON. Its name and text fields are filled only when
  /// writing, because the loader copies just the numeric and color fields.
  /// </summary>
  [Serializable]
  public class JSON_gameDataDiverSkill
  {
    public int    id;
    public string diver_name;
    public string name;
    public string name_cutin;
    public string info_text;
    public string info_guide_text;
    public int cost;
    public int max_lv;
    public string prog_id;
    public int dmg_rate;
    public int p_heal;
    public string src_color;
    public string dst_color;
    public string rm_color;
    public string type;
    public int num;
    public int rc_left;
    public int rc_top;
    public int rc_right;
    public int rc_bottom;
    public string generic_param;
  }
  
  [Serializable]
  public class JSON_GAME_DATA_DIVER_SKILL
  {
      /// <summary>
      /// Must match the JSON key gameDataSkill; otherwise the list stays null and
      /// LoadDiverSkillDataJson throws when it iterates.
      /// </summary>
      public List<JSON_gameDataDiverSkill> gameDataSkill;
  }
  
  [Serializable]
  public class JSON_DiverSkillData
  {
      public int RESULT;
      public JSON_GAME_DATA_DIVER_SKILL GAME_DATA;
  }
  
  public void LoadDiverSkillDataJson(string text)
  {
      JSON_DiverSkillData json_data = JsonUtility.FromJson<JSON_DiverSkillData>(text);
      LoadDiverSkillDataJson( json_data );
  }
  
  public void LoadDiverSkillDataJson(JSON_DiverSkillData data)
  {
      // Clearing first makes a reload replace the table; a repeated id in the data throws at Add
      // after the earlier rows are already stored.
      SkillSets.Clear();
      
      foreach ( var d in data.GAME_DATA.gameDataSkill )
      {
          var skill_data = new SkillData();
          skill_data.id            = d.id;
          skill_data.cost          = d.cost;
          skill_data.max_lv        = d.max_lv;
          skill_data.prog_id       = d.prog_id;
          skill_data.dmg_rate      = d.dmg_rate;
          skill_data.p_heal        = d.p_heal;
          skill_data.src_color     = d.src_color;
          skill_data.dst_color     = d.dst_color;
          skill_data.rm_color      = d.rm_color;
          skill_data.type          = d.type;
          skill_data.num           = d.num;
          skill_data.rc_left       = d.rc_left;
          skill_data.rc_top        = d.rc_top;
          skill_data.rc_right      = d.rc_right;
          skill_data.rc_bottom     = d.rc_bottom;
          
          // generic_param is parsed into dictionaries the same way as for leader skills.
          skill_data.genericParamDic = StringParser.ParseOfListValue( d.generic_param );
          
          SkillSets.Add( d.id, skill_data );
      }
  }
  /// <summary>
  /// JsonファイルにDiverSkillDataを書き出す
  /// 12/24追加
  /// </summary>
  public void WriteDiverSkillJson(string path)
  {
      // Builds the same GAME_DATA/gameDataSkill shape that LoadDiverSkillDataJson reads.
      var json_data = new JSON_DiverSkillData();
      json_data.GAME_DATA = new JSON_GAME_DATA_DIVER_SKILL();
      json_data.GAME_DATA.gameDataSkill = new List<JSON_gameDataDiverSkill>();
      
      foreach ( var kvp in SkillSets )
      {
          var skill_data = kvp.Value;
          var gds = new JSON_gameDataDiverSkill();
          gds.id            = skill_data.id;
          // These five strings come from the profile master and hold dummy values if the master is
          // missing.
          gds.diver_name    = skill_data.diver_name;
          gds.name          = skill_data.name;
          gds.name_cutin    = skill_data.name_cutin;
          gds.info_text     = skill_data.info_text;
          gds.info_guide_text = skill_data.info_guide_text;
          gds.cost          = skill_data.cost;
          gds.max_lv        = skill_data.max_lv;
          gds.prog_id       = skill_data.prog_id;
          gds.dmg_rate      = skill_data.dmg_rate;
          gds.p_heal        = skill_data.p_heal;
          gds.src_color     = skill_data.src_color;
          gds.dst_color     = skill_data.dst_color;
          gds.rm_color      = skill_data.rm_color;
          gds.type          = skill_data.type;
          gds.num           = skill_data.num;
          gds.rc_left       = skill_data.rc_left;
          gds.rc_top        = skill_data.rc_top;
          gds.rc_right      = skill_data.rc_right;
          gds.rc_bottom     = skill_data.rc_bottom;
          // An empty list becomes an empty string; a non-empty one becomes a LitJson array, the
          // same rule as the leader writer.
          gds.generic_param = skill_data.genericParamDic.Count > 0 ? LitJson.JsonMapper.ToJson( skill_data.genericParamDic ) : "";
          json_data.GAME_DATA.gameDataSkill.Add( gds );
      }
      
      
      
      // The object is serialized with LitJson and then passed through ReplaceBRToTag, which
      // changes the text in place before it is written.
      string json = LitJson.JsonMapper.ToJson( json_data );
      MenuUtil.ReplaceBRToTag(ref json);
      StreamWriter sw = new StreamWriter(path);
      sw.WriteLine(json);
      sw.Close();
      sw.Dispose();
  }

}
