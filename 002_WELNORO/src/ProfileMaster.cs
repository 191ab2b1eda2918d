using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プロフィールデータ基底.
/// </summary>
[Serializable]
public abstract class ProfileData
{
	/// <summary>
	/// ID(ダイバー/リーダー).
	/// </summary>
	public int		id				= 0;

	/// <summary>
	///  ビルド前に行う更新(主にUnityEditor用)
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void OnBeforeSerialize()
	{}
}

/// <summary>
/// プロフィール情報保持用クラス.
/// </summary>
/// <typeparam name="T"></typeparam>
public class ProfileMaster<T> : ScriptableObject, ISerializationCallbackReceiver where T : ProfileData, new()
{
	/// <summary>
	/// プロフィールデータのディクショナリ.
	/// </summary>
	[NonSerialized]
	public Dictionary<int, T>	dic	= new Dictionary<int, T>();

	/// <summary>
	/// プロフィールデータリスト.
	/// </summary>
	[SerializeField]
	List<T>						list = new List<T>();

	/// <summary>
	/// ダミーデータ.
	/// </summary>
	public static T	dummy = new T();
	
	/// <summary>
	/// OnBeforeSerializeメソッド.
	/// </summary>
	public void OnBeforeSerialize()
	{
	}

	/// <summary>
	/// OnAfterDeserializeメソッド.
	/// </summary>
	public void OnAfterDeserialize()
	{
		// Rebuilds the lookup from the serialized list after every deserialize, because the
		// dictionary itself is not serialized.
		this.dic = new Dictionary<int, T>();

		for (int i = 0; i < list.Count; ++i)
		{
			// Null entries are skipped; for a duplicate id the later list entry wins.
			if (list[i] != null)
			{
				dic[list[i].id] = list[i];
			}
		}
	}
    /// <summary>
    /// GetOrDefaultメソッド
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public T GetOrDefault(int id)
	{
		// An unknown id returns the one shared static dummy, so a caller that writes to the result
		// changes it for every later miss.
		return (this.dic.ContainsKey(id) ? this.dic[id] : dummy);
	}
}

/// <summary>
/// プロフィールマスター(ダイバー情報)クラス
/// </summary>
public class ProfileMaster_Diver : ProfileMaster<ProfileData_Diver>
{
}

/// <summary>
/// プロフィールデータ.
/// ※ダイバー情報用クラス
/// </summary>
[Serializable]
public class ProfileData_Diver : ProfileData
{
	/// <summary>
	/// ダイバーの画像ID.
	/// </summary>
	public int		image_id			= 0;

	/// <summary>
	/// 顔画像ID.
	/// </summary>
	public int		face_id				= 0;

	/// <summary>
	/// リーダーカットイン表示ID.
	/// </summary>
	public int		leader_cutin_id		= 0;

	/// <summary>
	/// 自宅の立ち絵オフセット指定：高さ.
	/// </summary>
	public int		offset_home_h		= 0;

	/// <summary>
	/// 自宅の立ち絵オフセット指定：右寄せ.
	/// </summary>
	public int		offset_home_w		= 0;

	/// <summary>
	/// 獲得画面の立ち絵オフセット指定：高さ.
	/// </summary>
	public int		offset_diverget_h	= 0;

	/// <summary>
	/// スキルカットインの立ち絵オフセット指定：高さ.
	/// </summary>
	public int		offset_skill_cutin_h= 0;
	
	/// <summary>
	/// スキルボイス1.
	/// </summary>
	private string voice_skill1;

	/// <summary>
	/// スキルボイス2.
	/// </summary>
	private string voice_skill2;

	/// <summary>
	/// スキルボイス3.
	/// </summary>
	private string voice_skill3;

	/// <summary>
	/// プロフィールボイス1.
	/// </summary>
	private string voice_profile1;

	/// <summary>
	/// プロフィールボイス2.
	/// </summary>
	private string voice_profile2;

	/// <summary>
	/// プロフィールボイス3.
	/// </summary>
	private string voice_profile3;

	/// <summary>
	/// プロフィールにおける説明文.
	/// </summary>
	public string profile_text			= string.Empty;

	/// <summary>
	/// 獲得時に表示される紹介文.
	/// </summary>
	public string info_words			= string.Empty;

	/// <summary>
	/// ホーム画面の吹き出しテキスト.
	/// </summary>
	public string home_words1			= string.Empty;

	/// <summary>
	/// ホーム画面の吹き出しテキスト.
	/// </summary>
	public string home_words2			= string.Empty;

	/// <summary>
	/// ホーム画面の吹き出しテキスト.
	/// </summary>
	public string home_words3			= string.Empty;

	/// <summary>
	/// ホーム画面の吹き出しテキスト.
	/// </summary>
	public string home_words4			= string.Empty;

	/// <summary>
	/// 描いた人.
	/// </summary>
	public string illustrator			= string.Empty;

	/// <summary>
	/// 声当て.
	/// </summary>
	public string character_voice		= string.Empty;
	
	/// <summary>
	/// スキルボイスリスト.
	/// </summary>
	public List<string> voice_skill		= new List<string>();

	/// <summary>
	/// プロフィールボイスリスト.
	/// </summary>
	public List<string> voice_profile	= new List<string>();

	/// <summary>
	/// キャラクターソングボイス.
	/// </summary>
	public string character_bgm			= string.Empty;

	/// <summary>
	/// ダミーデータ.
	/// </summary>
	public static ProfileData_Diver dummy = new ProfileData_Diver();

	/// <summary>
	/// Builds the voice lists from the three numbered fields before serialization; empty or null
	/// entries are left out, so list positions need not match field numbers.
	/// </summary>
	public override void OnBeforeSerialize()
	{
		// ボイスリスト作成
		this.voice_skill.Clear();		
		// Order is kept, e.g. skill1 "a", skill2 empty, skill3 "c" gives the list ["a","c"].
		if( !string.IsNullOrEmpty(this.voice_skill1) )		this.voice_skill.Add(this.voice_skill1);
		if( !string.IsNullOrEmpty(this.voice_skill2) )	this.voice_skill.Add(this.voice_skill2);
		if( !string.IsNullOrEmpty(this.voice_skill3) )		this.voice_skill.Add(this.voice_skill3);

		this.voice_profile.Clear();
		if( !string.IsNullOrEmpty(this.voice_profile1) )		this.voice_profile.Add(this.voice_profile1);
		if( !string.IsNullOrEmpty(this.voice_profile2) )		this.voice_profile.Add(this.voice_profile2);
		if( !string.IsNullOrEmpty(this.voice_profile3) )		this.voice_profile.Add(this.voice_profile3);
	}
}

/// <summary>
/// プロフィールマスター(キャラクタースキル)クラス
/// </summary>
public class ProfileMaster_LeaderSkill : ProfileMaster<ProfileData_LeaderSkill>
{
}

/// <summary>
/// プロフィールデータ.
/// </summary>
[Serializable]
public class ProfileData_LeaderSkill : ProfileData
{
	/// <summary>
	///  リーダースキル名(ゲーム内).
	/// </summary>
	public string name = string.Empty;

	/// <summary>
	/// リーダースキル名(カットイン).
	/// </summary>
	public string name_cutin = string.Empty;

	/// <summary>
	/// リーダースキル説明(リザルト).
	/// </summary>
	public string info_cutin = string.Empty;

	/// <summary>
	/// リーダースキル説明(プロフィール).
	/// </summary>
	public string info_text = string.Empty;
}

/// <summary>
/// プロフィールマスター(ダイバースキル：OverDiveスキル)
/// </summary>
public class ProfileMaster_OverDiveSkill : ProfileMaster<ProfileData_OverDiveSkill>
{
}

/// <summary>
/// プロフィールデータ.
/// ※ダイバースキル(OverDiveスキル)用プロフィール
/// </summary>
[Serializable]
public class ProfileData_OverDiveSkill : ProfileData
{
	/// <summary>
	/// スキルアイコンページ名(ゲーム内).
	/// </summary>
	public string skill_icon			= string.Empty;

	/// <summary>
	/// スキル名(プロフィール).
	/// </summary>
	public string skill_name			= string.Empty;

	/// <summary>
	/// スキル説明(プロフィール).
	/// </summary>
	public string skill_description	= string.Empty;
}

/// <summary>
/// プロフィールマスター(ダイバースキル)クラス
/// </summary>
public class ProfileMaster_Skill : ProfileMaster<ProfileData_Skill>
{
}

/// <summary>
/// プロフィールデータ.
/// ※ダイバースキル用プロフィール
/// </summary>
[Serializable]
public class ProfileData_Skill : ProfileData
{
	/// <summary>
	/// ダイバー名.
	/// </summary>
	public string diver_name		= string.Empty;

	/// <summary>
	/// スキル名(ゲーム内).
	/// </summary>
	public string name			= string.Empty;

	/// <summary>
	/// スキル名(カットイン).
	/// </summary>
	public string name_cutin		= string.Empty;
	
	/// <summary>
	/// スキル説明(リザルト).
	/// </summary>
	public string info_text			= string.Empty;

	/// <summary>
	/// スキル説明ガイド文言(リザルト)
	/// </summary>
	public string info_guide_text	= string.Empty;
}
