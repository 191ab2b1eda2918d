/*
 * A serializable skill record that is loaded as base data and turned into its concrete subclass by
 * Cast. Cast creates the type named by prog_id, copies fields through a JSON round trip, then
 * moves the description's <param> tail into skill_params. Name, description and icon come lazily
 * from the profile master. Subclasses override the virtual hooks, and the ToString variants fill
 * placeholders in the description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OverDiveSkillData
{
	public int		id;
	public int		custom_skill_flag;

	public int		skill_type;
	
	public OverDiveSkillTiming	skill_action;

	public int		skill_rate;
	public string	prog_id;
	public int		skill_parameter;
	public int		sell_get_coin;
	public int		sell_exchange_point;
	public int		skill_expand;

	/// <summary>
	/// If the master is not loaded or has no entry, this stays null and the next access tries
	/// again.
	/// </summary>
	private ProfileData_OverDiveSkill	_profile;

	public Dictionary<string, string>	skill_params = new Dictionary<string, string>();

	public int	diverId
	{
		get;
		set;
	}

	public string skill_name
	{
		get { return profile.skill_name; }
	}

	public string skill_description
	{
		get { return profile.skill_description; }
	}

	public string skill_icon
	{
		get { return profile.skill_icon; }
	}

	public virtual OverDiveSkillData Clone(int diverIndex)
	{
		var res = base.MemberwiseClone() as OverDiveSkillData;
		// MemberwiseClone copies the dictionary reference, so without this line clones would share
		// one dictionary.
		res.skill_params = new Dictionary<string, string>(skill_params);
		return res;
	}

	public OverDiveSkillData Cast()
	{
		// prog_id must name a loadable type derived from this class. JsonUtility copies only
		// serializable fields, so the dictionary and diverId are not carried over.
		object res = Activator.CreateInstance(Type.GetType(prog_id));
		JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(this), res);
		res = ParseParameterODSkillEx(res as OverDiveSkillData);
		return res as OverDiveSkillData;
	}

	public OverDiveSkillData ParseParameterODSkillEx(OverDiveSkillData obj)
	{
		string remain = string.Empty;
		// The trimmed text is written back into the profile object, so a later parse of the same
		// profile finds no tag.
		obj.profile.skill_description = ParseTagAndTrim(obj.skill_description, "param", out remain);
		while (remain.Length > 0)
		{
			string key = string.Empty;
			string value = string.Empty;
			remain = paramParse(out key, out value, remain);
			// Pairs with an empty key or value are skipped, and on a duplicate key the first value
			// wins.
			if (key.Length > 0 && value.Length > 0 && !obj.skill_params.ContainsKey(key))
			{
				obj.skill_params.Add(key, value);
			}
		}

		return obj;
	}

	public string ParseTagAndTrim(string text, string tag, out string param)
	{
		string tagBegin = string.Format("<{0}>", tag);
		string tagEnd = string.Format("</{0}>", tag);

		// "Heals<param>[LIMIT:20]</param>" returns "Heals" and sets param to "[LIMIT:20]";
		// anything after the closing tag stays in param.
		int temp = text.IndexOf(tagBegin);
		if (temp == -1)
		{
			param = string.Empty;
			return text;
		}

		param = text.Substring(temp, text.Length - temp).Replace(tagBegin, string.Empty).Replace(tagEnd, string.Empty);
		return text.Substring(0, temp);
	}

	private string paramParse(out string key, out string value, string str)
	{
		// "[LIMIT:20][X:1]" yields key LIMIT, value 20 and returns "[X:1]". Without a complete
		// [key:value] it returns empty, which ends the caller's loop.
		int temp = str.IndexOf('[');
		int temp2 = temp < 0 ? -1 : str.IndexOf(':', temp);
		int temp3 = temp2 < 0 ? -1 : str.IndexOf(']', temp2);
		if (temp3 < 0)
		{
			key = string.Empty;
			value = string.Empty;
			return string.Empty;
		}
		key = str.Substring(temp + 1, temp2 - temp - 1);
		value = str.Substring(temp2 + 1, temp3 - temp2 - 1);
		return str.Substring(temp3 + 1);
	}

	public virtual void Overlap(OverDiveSkillData overlap)
	{
	}

	public virtual int hashCode
	{
		get { return prog_id.GetHashCode(); }
	}

	public virtual void Init()
	{
	}

	public virtual void Invoke()
	{
	}

	public virtual int Invoke(int param)
	{
		// The default passes the value through unchanged.
		return param;
	}

	public virtual string ToString()
	{
		return skill_description.Replace("[PERCENT]", Mathf.Min(skill_rate, 100).ToString()).Replace("[PARAMETER]", skill_parameter.ToString());
	}

	public virtual string ToString(int current_od, int release_od)
	{
		var limit = 0;
		if (skill_params.ContainsKey("LIMIT"))
			int.TryParse(skill_params["LIMIT"], out limit);
		var ex = ODSkillExpandTool.CalcExpandValue(current_od, release_od, this);
		DiversData.DiverData diverData;
		// If diverId is absent, diverData stays null and the text shows the localized "myself"
		// message instead.
		SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(diverId, out diverData);
		return skill_description.Replace("[PERCENT]", Mathf.Min(skill_rate, 100).ToString()).Replace("[PARAMETER]", (skill_parameter + ex).ToString()).Replace("[LIMIT]", (skill_parameter + limit).ToString())
			.Replace("[DIVERNAME]", diverData != null ? diverData.name : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_myself"));
	}

	public ProfileData_OverDiveSkill profile
	{
		get
		{
			if (_profile == null)
			{
				var md = SingletonMonoBehaviour<RootController>.Instance.skillData.profileMaster_ODSkill;
				if (md)
				{
					_profile = md.GetOrDefault(id);
				}
			}
			// With no entry, the shared dummy profile is returned.
			return _profile ?? ProfileMaster<ProfileData_OverDiveSkill>.dummy;
		}
	}
}
