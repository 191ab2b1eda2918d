/*
 * Fills a diver detail popup from save and master data and reacts to its buttons.
 * makeDiverProfileWithDiverInfoData merges a SaveData.DiverInfo with its DiversData.DiverData into
 * a DiverProfile, and initWithDiverProfile stores that profile in _dProfile, pushes each part of
 * it into NGUI labels and sprites, then starts the open animation. Later handlers such as voice
 * playback, lock toggling, skill selection and parameter reset all read _dProfile, so
 * initWithDiverProfile must run before any of them. Closing is routed through the optional
 * callBack delegate, and Menu.MenuSubRoot.ClosePopup is used when no callBack is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Manager;

public class DiverProfileWindow : MonoBehaviour
{
	/// <summary>
	/// Profile shown by the window; initWithDiverProfile replaces it, and button handlers read and
	/// change it afterwards.
	/// </summary>
	DiverProfile _dProfile = new DiverProfile();

	[HeaderAttribute("[BackGround] - BGTile / Rairty Particle")]
	[SerializeField]
	Transform _bgTile01 = null;
	[SerializeField]
	Transform _bgTile02 = null;
	[SerializeField]
	GameObject _subSSRare = null;
	[SerializeField]
	List<GameObject> _ptclList = null;

	[HeaderAttribute("[Attribute] - Icon Main,Sub / Decoration ")]
	[SerializeField]
	UISprite _attrIconMain = null;
	[SerializeField]
	UISprite _attrIconSub = null;
	[SerializeField]
	UISprite _attrDecoMain = null;
	[SerializeField]
	UISprite _attrDecoSub = null;
	[SerializeField]
	List<UIWidget> _attrSprList = null;

	[SerializeField]
	[HeaderAttribute("[Diver] - Image / Parameter")]
	Transform _starMain = null;
	[SerializeField]
	List<UISprite> _starList = null;
	[SerializeField]
	GameObject _diverImageObj = null;
	[SerializeField]
	GameObject _diverMaskObj = null;
	[SerializeField]
	GameObject _newObj = null;
	[SerializeField]
	UILabel _diverName = null;
	[SerializeField]
	GameObject _objLock = null;
	[SerializeField]
	GameObject _objUnlock = null;
	[SerializeField]
	UISprite _levelBox = null;
	[SerializeField]
	UILabel _curLevel = null;
	[SerializeField]
	UILabel _maxLevel = null;
	[SerializeField]
	UILabel _overLevel = null;
	[SerializeField]
	UILabel _curOverDive = null;
	[SerializeField]
	UILabel _maxOverDive = null;
	[SerializeField]
	GameObject _objVoice = null;
	[SerializeField]
	GameObject _objBGM = null;
	[SerializeField]
	UILabel _diverMessage = null;

	[SerializeField]
	[HeaderAttribute("[Buttons] - Power up / Evolve")]
	GameObject _objPowerup = null;
	[SerializeField]
	GameObject _objEvolve = null;

	[SerializeField]
	[HeaderAttribute("[States] - Diver States")]
	UILabel _curHP = null;
	[SerializeField]
	UILabel _paramHP = null;
	[SerializeField]
	UILabel _curATK = null;
	[SerializeField]
	UILabel _paramATK = null;
	[SerializeField]
	UILabel _curHEAL = null;
	[SerializeField]
	UILabel _paramHEAL = null;
	[SerializeField]
	UILabel _typeLabel = null;
	[SerializeField]
	GameObject _costObj = null;
	[SerializeField]
	UILabel _costLabel = null;
	[SerializeField]
	GameObject _paramPromoteObj = null;
	[SerializeField]
	UILabel _paramPromoteCountLabel = null;

	[SerializeField]
	[HeaderAttribute("[Skill] - Leader Skill / Use Skill")]
	UILabel _lsName = null;
	[SerializeField]
	UILabel _lsInfo = null;
	[SerializeField]
	UILabel _usName = null;
	[SerializeField]
	UILabel _usInfo = null;
	[SerializeField]
	UILabel _usCurLv = null;
	[SerializeField]
	UILabel _usMaxLv = null;
	[SerializeField]
	UILabel _usTurn = null;
	[SerializeField]
	UILabel _usCurLvTitle = null;
	[SerializeField]
	UILabel _usTurnTitle = null;
	[SerializeField]
	GameObject _inheritObj = null;

	[SerializeField]
	[HeaderAttribute("[Profile] - Profile / Voice / Illustrator")]
	UILabel _pfInfoTitle = null;
	[SerializeField]
	UILabel _pfInfo = null;
	[SerializeField]
	UILabel _pfVoiceTitle = null;
	[SerializeField]
	UILabel _pfVoice = null;
	[SerializeField]
	UILabel _pfIllustTitle = null;
	[SerializeField]
	UILabel _pfIllust = null;
	[SerializeField]
	ButtonObject _btnWiki = null;

	// callback after select
	[SerializeField]
	[HideInInspector]
	public int callBackParam = 0;
	[SerializeField]
	[HideInInspector]
	public callbackProfile callBack = null;

	[SerializeField]
	[HeaderAttribute("[Buttons] - About Bottom Buttons")]
	GameObject _twoBtnObj = null;
	[SerializeField]
	ButtonObject _btnNo = null;
	[SerializeField]
	ButtonObject _btnYes = null;
	[SerializeField]
	GameObject _oneBtnObj = null;
	[SerializeField]
	ButtonObject _btnClose = null;
	[SerializeField]
	ButtonObject _btnCancel = null;
	[SerializeField]
	GameObject _profileObj = null;
	[SerializeField]
	UIScrollView _btmScrollview = null;

	[SerializeField]
	[HeaderAttribute("[ODSkill] - About OverDive Skill")]
	BottomTabManager _btmTabManager = null;
	[SerializeField]
	GameObject _odSkillListObj = null;
	[SerializeField]
	GameObject _odSkillNoneObj = null;
	[SerializeField]
	UILabel _odSkillTitle = null;
	[SerializeField]
	UILabel _odSkillDesc = null;
	[SerializeField]
	UILabel _odSkillLeft = null;
	[SerializeField]
	GameObject _odSkillItemPrefab = null;

	[SerializeField]
	[HeaderAttribute("[CSSkill] - About Customize Skill")]
	GameObject _prefabPopup = null;
	[SerializeField]
	GameObject _csSkillBtn = null;
	[SerializeField]
	GameObject _csSkillObj = null;
	/// <summary>
	/// Custom skill selection popup created by onClickCustomSkill.
	/// </summary>
	GameObject _popupCs = null;

	SaveData.DiverInfo _dInfo = null;
	DiversData.DiverData _dData = null;
	/// <summary>
	/// Menu to return to after power-up or evolve; written by both setDiverPowerup and
	/// setDiverEvolve, so the last call decides it.
	/// </summary>
	int _backMenuID = 0;
	/// <summary>
	/// Diver ID treated as the player's own main diver: it takes the user name and has its lock
	/// icons hidden.
	/// </summary>
	int HERO_ID = 1;

	/// <summary>
	/// OverDive skill items keyed by their position in the skill list, which is also the button
	/// parameter passed to callBackSelectItem.
	/// </summary>
	Dictionary<int, OverDiveSkillItem> _odItemList = new Dictionary<int, OverDiveSkillItem>();

	/// <summary>
	/// True while a window has registered itself in Awake and the static reference has not been set
	/// back to null.
	/// </summary>
	public static bool IsShow
	{
		get
		{
			return instance != null;
		}
	}

	static DiverProfileWindow instance = null;

	void Awake()
	{
		instance = this;
	}

	void Destroy()
	{
		instance = null;
	}

	void Start()
	{
		// Routes the ButtonObject callback into the NGUI UIButton onClick list, so pressing the
		// cancel button runs whatever handlers are wired there.
		_btnCancel.callBack = (i, j) =>
		{
			EventDelegate.Execute(_btnCancel.GetComponent<UIButton>().onClick);
		};

		_btnCancel.enableBack();
	}

	// Diver Profile
	public DiverProfile makeDiverProfileWithDiverInfoData(SaveData.DiverInfo info, DiversData.DiverData data)
	{
		DiverProfile dp = new DiverProfile();
		dp.diver_id = info.DiverID;
		dp.diver_inventoryid = info.InventoryDID;
		dp.attr_main = data.attribution;
		dp.attr_sub = data.attribution_sub;
		// The main diver shows the player's user name instead of the master data name.
		dp.name = ((HERO_ID == info.DiverID) ? SaveData.Data.UserName : data.name);
		dp.cur_rarity = data.rarity;
		// Highest reachable rarity: base rarity plus evolutions left, e.g. rarity 3, evolve_num 2,
		// evolve_num_status 0 gives 5.
		dp.max_rarity = data.rarity + data.evolve_num - data.evolve_num_status;
		dp.isLock = info.bLock;
		dp.comment = data.info_words;
		dp.cur_od = info.overlap_count;
		dp.max_od = data.overlap_reinforce_limit_count;
		dp.voice_list = data.voice_profile;
		dp.bgm = data.character_bgm;
		// A stored level of 0 is shown as level 1.
		dp.cur_lv = (info.Level == 0) ? 1 : info.Level;
		dp.max_lv = data.max_level;
		// Every two overlaps give one extra level, capped by the data limit: 7 overlaps with limit
		// 5 give 3, with limit 2 give 2.
		dp.add_lv = Mathf.Min(info.overlap_count / 2, data.max_level_over_limit);
		dp.image_id = data.image_id;
		// At level 1 the base value is shown; otherwise the promote bonus is subtracted so the
		// label can show it apart, e.g. hp 1200 with promote 200 shows 1000 and +200.
		dp.cur_hp = (info.Level == 1) ? data.base_life : info.hp - info.diver_life_promote;
		dp.add_hp = info.diver_life_promote;
		dp.cur_atk = (info.Level == 1) ? data.base_attack : info.atk - info.diver_attack_promote;
		dp.add_atk = info.diver_attack_promote;
		dp.cur_heal = (info.Level == 1) ? data.base_heal : info.heal - info.diver_heal_promote;
		dp.add_heal = info.diver_heal_promote;
		dp.param_promote_count = info.diver_param_promote_count;
		dp.param_promote_limit_count = info.param_promote_limit_count;
		dp.param_promote_reset_count = info.diver_param_promote_reset_count;
		dp.type_txt = data.type_name;
		dp.cost = data.cost;
		dp.auto_skill = data.skill_id_auto;
		dp.use_skill = data.skill_id;
		dp.skill_level = (info.SkillLevel == 0) ? 1 : info.SkillLevel;
		dp.profile_info = data.profile_text;
		dp.profile_voice = data.character_voice;
		dp.profile_illust = data.illustrator;

		// Uses the diver's own OverDive skills when it has any or a released custom skill,
		// otherwise the master data defaults for the diver.
		if (info.overDiveSkill.Count > 0 || info.customOverDiveSkill.skill_released)
		{
			dp.custom_od_skill_release_count = info.custom_od_skill_release_count;
			dp.overDiveSkill = info.overDiveSkill;
			dp.customOverdiveSkill = info.customOverDiveSkill;
		}
		else
		{
			dp.custom_od_skill_release_count = data.custom_od_skill_release_count;
			dp.overDiveSkill = data.overdiveSkill;
			dp.customOverdiveSkill = data.customOverdiveSkill;
		}
		return dp;
	}

	// initialize with diver profile
	public void initWithDiverProfile(DiverProfile parameter)
	{
		// Must be set first: setDiverODSkill calls callBackSelectItem, which reads
		// _dProfile.overDiveSkill.
		this._dProfile = parameter;

		setBG(parameter.cur_rarity);
		setAttribute(parameter.attr_main, parameter.attr_sub);
		setDiverName(parameter.name);
		// Runs before setDiverODSkill because callBackSelectItem parses the current OverDive count
		// back out of this label.
		setDiverOverDive(parameter.cur_od, parameter.max_od);
		setDiverRarity(parameter.cur_rarity, parameter.max_rarity);
		setDiverComment(parameter.comment);
		setDiverLevel(parameter.cur_lv, parameter.max_lv, parameter.add_lv);
		setDiverImage(parameter.image_id);
		setDiverHP(parameter.cur_hp, parameter.add_hp);
		setDiverATK(parameter.cur_atk, parameter.add_atk);
		setDiverHEAL(parameter.cur_heal, parameter.add_heal);
		setDiverPromoteCount(parameter.param_promote_count, parameter.param_promote_limit_count);
		setDiverType(parameter.type_txt);
		setDiverCost(parameter.cost);
		setDiverLeaderSkill(parameter.auto_skill);
		setDiverSkill(parameter.use_skill, parameter.skill_level);
		// Hides the custom skill object, so it has to run before setDiverCSSkill, which may show
		// it again.
		setDiverODSkill(parameter.overDiveSkill);
		setDiverCSSkill(parameter.custom_od_skill_release_count, parameter.customOverdiveSkill.skill_released, parameter.customOverdiveSkill.skill_id);
		
		setDiverProfileMessage(parameter.profile_info, parameter.profile_voice, parameter.profile_illust);
		setDiverProfileWiki(parameter.diver_id);
		initBottomScroll();
		setDiverLock(parameter.isLock);

		// Hide Lock icon to user main diver
		if (HERO_ID == parameter.diver_id)
		{
			hideLock();
		}

		setDiverSound(parameter.diver_id, parameter.voice_list, !string.IsNullOrEmpty(parameter.bgm));
		// Both calls reset _backMenuID to 0; callers that want power-up or evolve buttons must
		// enable them after this method.
		setDiverPowerup(false);
		setDiverEvolve(false);

		// Started by name, so the coroutine method must keep this exact name.
		StartCoroutine("showWindow");
	}


	/// <summary>
	/// Waits 0.1 seconds before setting the "switch" flag through MenuUtil to show the window.
	/// </summary>
	IEnumerator showWindow()
	{
		yield return new WaitForSeconds(0.1f);
		MenuUtil.SetBool(gameObject, null, "switch", true);
		yield return null;
	}



	void setBG(int rarity)
	{
		setBgTile(rarity);
		setBgPtcl(rarity);
	}

	/// <summary>
	/// Rarity 5 and above tilts both background tiles by 45 degrees at 1.5 scale; lower rarities
	/// reset them to default scale and no rotation.
	/// </summary>
	void setBgTile(int rarity)
	{
		if (5 <= rarity)
		{
			_bgTile01.localScale = new Vector3(1.5f, 1.5f, 1);
			_bgTile02.localScale = new Vector3(1.5f, 1.5f, 1);
			_bgTile01.rotation = Quaternion.Euler(0, 0, 45);
			_bgTile02.rotation = Quaternion.Euler(0, 0, 45);
		}
		else
		{
			_bgTile01.localScale = Vector3.one;
			_bgTile02.localScale = Vector3.one;
			_bgTile01.rotation = Quaternion.Euler(0, 0, 0);
			_bgTile02.rotation = Quaternion.Euler(0, 0, 0);
		}
	}

	/// <summary>
	/// Turns every particle off and then only the one at the rarity index on, so _ptclList needs an
	/// entry for each rarity value in use; the extra object appears only at rarity exactly 5.
	/// </summary>
	void setBgPtcl(int rarity)
	{
		const int NUM_SSRARE = 5;

		if (0 < _ptclList.Count)
		{
			for (int i = 0; i < _ptclList.Count; ++i)
			{
				_ptclList[i].SetActive(false);
			}

			_ptclList[rarity].SetActive(true);
		}

		_subSSRare.SetActive(NUM_SSRARE == rarity ? true : false);
	}

	void setAttribute(int main, int sub)
	{
		setAttributeIcon(main, sub);
		setAttributeDeco(main, sub);
		setAttributeColor(main);
	}

	/// <summary>
	/// A sub attribute of -1 means none, and the small sub icon stays hidden.
	/// </summary>
	void setAttributeIcon(int main, int sub)
	{
		_attrIconMain.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix((ELEMENT)main));
		_attrIconSub.gameObject.SetActive(false);

		if (sub != -1)
		{
			_attrIconSub.gameObject.SetActive(true);
			_attrIconSub.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix((ELEMENT)sub));
		}
	}

	void setAttributeDeco(int main, int sub)
	{
		_attrDecoMain.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix((ELEMENT)main));
		// The large sub decoration repeats the main attribute when there is no sub attribute.
		_attrDecoSub.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix((ELEMENT)((sub == -1) ? main : sub)));
	}

	/// <summary>
	/// Tints every listed widget with the main attribute's element color; a negative main skips
	/// tinting, leaving the previous colors.
	/// </summary>
	void setAttributeColor(int main)
	{
		if (0 < _attrSprList.Count && 0 <= main)
		{
			for (int i = 0; i < _attrSprList.Count; ++i)
			{
				_attrSprList[i].color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[main];
			}
		}
	}

	public void setDiverName(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			_diverName.text = name;
		}
	}

	/// <summary>
	/// With no OverDive limit the counter is hidden; otherwise a count of 0 shows "0" and 3 of 10
	/// shows "+3" and "/10".
	/// </summary>
	void setDiverOverDive(int cur, int max)
	{
		if (0 < max)
		{
			_curOverDive.gameObject.SetActive(true);
			_curOverDive.text = ((0 < cur) ? "+" + cur.ToString() : "0");
			_maxOverDive.text = "/" + max.ToString();
		}
		else
		{
			_curOverDive.gameObject.SetActive(false);
		}
	}

	void setDiverRarity(int cur, int max)
	{
		const float DEFAULT_POS = 100f;
		const float STAR_WIDTH = 20;

		// Move the rarity between [robby's side] and [center]
		_starMain.localPosition = new Vector2(DEFAULT_POS * _starMain.localScale.x - STAR_WIDTH * _starMain.localScale.x * max, _starMain.localPosition.y);

		// Enable or Disable percentage rarity
		if (0 < _starList.Count)
		{
			for (int i = 0; i < _starList.Count; ++i)
			{
				// Stars 0 through max are shown, so max 5 shows six stars; stars above cur are
				// greyed, e.g. cur 3 leaves stars 4 and 5 grey.
				bool flag = (max >= i) ? true : false;
				_starList[i].gameObject.SetActive(flag);
				if (flag)
				{
					_starList[i].color = (cur < i) ? new Color(0.3f, 0.3f, 0.3f) : Color.white;
				}
			}
		}

		// Frame by current rarity: 0–1 copper, 2 silver, 3–4 gold, 5–6 platinum; cur must lie
		// within 0 to 6.
		string[] levelName = new string[] { "copper", "copper", "silver", "gold", "gold", "platinum", "platinum" };

		_levelBox.spriteName = string.Format("bar_lv_{0}", levelName[cur]);
	}

	void setDiverLock(bool block)
	{
		_objLock.SetActive(block);
		_objUnlock.SetActive(!block);
	}

	void setDiverComment(string cmt)
	{
		_diverMessage.text = cmt;
	}

	/// <summary>
	/// Loads each voice into slot i under a group named after the diver ID; playVoice builds the
	/// same group name and picks a random slot from it.
	/// </summary>
	void setDiverSound(int idx, List<string> voicelist, bool isbgm)
	{
		if (0 < voicelist.Count)
		{
			string groupid = string.Format("voice_diver_{0}_profile", idx);
			for (int i = 0; i < voicelist.Count; ++i)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(i, groupid, string.Format("{0}", voicelist[i]));
			}
			_objVoice.gameObject.SetActive(true);
		}
		else
		{
			_objVoice.gameObject.SetActive(false);
		}

		_objBGM.gameObject.SetActive((isbgm) ? true : false);
	}

	void setDiverLevel(int cur, int max, int over)
	{
		_curLevel.text = cur.ToString();
		_maxLevel.text = "/" + max.ToString();
		// An extra level of 0 or less leaves the label empty.
		_overLevel.text = (0 < over) ? "+" + over.ToString() : null;
	}

	void setDiverImage(int imgid)
	{
		// Pads the image ID to four digits, e.g. 12 becomes "chB_0012".
		string name = string.Format("chB_{0:D4}", imgid);

		// The texture is applied to both the diver image and its mask only after loading finishes.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(name, () =>
				{
					Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(_diverImageObj, null, name);
					Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(_diverMaskObj, null, name);
				});
	}

	public void setDiverPowerup(bool flag, int back = 0)
	{
		_objPowerup.gameObject.SetActive(flag);
		_backMenuID = back;
	}

	public void setDiverEvolve(bool flag, int back = 0)
	{
		_objEvolve.gameObject.SetActive(flag);
		_backMenuID = back;
	}

	void setDiverHP(int cur, int added)
	{
		_curHP.text = cur.ToString();
		// The promote bonus appears as "+n" only when positive; the same pattern is used for ATK
		// and HEAL.
		_paramHP.text = 0 < added ? string.Format("+{0}", added.ToString()) : string.Empty;
	}

	void setDiverATK(int cur, int added)
	{
		_curATK.text = cur.ToString();
		_paramATK.text = 0 < added ? string.Format("+{0}", added.ToString()) : string.Empty;
	}

	void setDiverHEAL(int cur, int added)
	{
		_curHEAL.text = cur.ToString();
		_paramHEAL.text = 0 < added ? string.Format("+{0}", added.ToString()) : string.Empty;
	}

	/// <summary>
	/// Shows how many promotions remain, e.g. limit 10 and count 3 show "7"; hidden until at least
	/// one promotion is used.
	/// </summary>
	private void setDiverPromoteCount(int count, int limit)
	{
		if (count <= 0)
		{
			_paramPromoteObj.SetActive(false);
			return;
		}

		_paramPromoteObj.SetActive(true);
		_paramPromoteCountLabel.text = (limit - count).ToString();
	}

	void setDiverType(string type)
	{
		if (!string.IsNullOrEmpty(type))
		{
			_typeLabel.text = type;
		}
	}

	void setDiverCost(int cost)
	{
		_costLabel.text = cost.ToString();
		// The cost object is hidden when the cost is over 100; the label text is still set.
		_costObj.SetActive(100 < cost ? false : true);
	}

	void setDiverLeaderSkill(int skillid)
	{
		// Selects the skill tab each time a profile is loaded.
		_btmTabManager.setTab(Diver_Tabs.DiverSkill);

		// Skill ID 0 or less means no leader skill and shows the shared "no skill" message.
		if (0 < skillid)
		{
			_lsName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].name;
			_lsInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].info_text;
		}
		else
		{
			_lsName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			_lsInfo.text = string.Empty;
		}
	}

	void setDiverSkill(int skillid, int skilllevel)
	{
		if (0 < skillid)
		{
			_usName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].name;
			_usInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].info_text;
			_usCurLv.text = skilllevel.ToString();
			_usMaxLv.text = "/" + SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].max_lv;
			_usTurn.gameObject.SetActive(true);
			// Turns shown equal the skill cost plus one minus the skill level, e.g. cost 8 at
			// level 3 gives 6.
			_usTurn.text = (SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].cost + 1 - skilllevel).ToString();
			_usTurnTitle.gameObject.SetActive(true);
			_usCurLvTitle.gameObject.SetActive(true);
		}
		else
		{
			_usName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			_usInfo.text = string.Empty;
			_usCurLv.text = string.Empty;
			_usMaxLv.text = string.Empty;
			_usTurn.gameObject.SetActive(false);
			_usTurn.text = string.Empty;
			_usTurnTitle.gameObject.SetActive(false);
			_usCurLvTitle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the OverDive skill grid: one item per entry, named by its release count, greyed as
	/// locked when not released, and wired to callBackSelectItem with its list index.
	/// </summary>
	void setDiverODSkill(List<DiversData.JSON_OverDiveSkill> list)
	{
		NGUITools.DestroyChildren(_odSkillListObj.transform);

		_odSkillLeft.gameObject.SetActive(false);
		_csSkillBtn.gameObject.SetActive(false);
		_odSkillTitle.text = string.Empty;
		_odSkillDesc.text = string.Empty;
		_csSkillObj.SetActive(false);

		if (list == null || 0 >= list.Count)
		{
			_odSkillNoneObj.SetActive(true);
			_odSkillListObj.SetActive(false);
		}
		else
		{
			_odSkillNoneObj.SetActive(false);
			_odSkillListObj.SetActive(true);

			for (int i = 0; i < list.Count; ++i)
			{
				GameObject obj = NGUITools.AddChild(_odSkillListObj, _odSkillItemPrefab);
				obj.name = list[i].release_od.ToString();
				_odItemList[i] = obj.GetComponent<OverDiveSkillItem>();
				ButtonObject bo = obj.GetComponent<ButtonObject>();
				bo.callBack = callBackSelectItem;
				bo.callBackParam = i;
				OverDiveSkillItem sk = obj.GetComponent<OverDiveSkillItem>();
				sk.setIcon(list[i].skill_id);

				if (!list[i].skill_released)
					sk.lockItem();
			}

			// Preselects the first skill so the title and description are filled in as soon as the
			// window opens.
			callBackSelectItem(0, 0);
		}

		// Tells the grid to lay out the newly added children.
		UIGrid g = _odSkillListObj.GetComponent<UIGrid>();
		g.repositionNow = true;
	}

	/// <summary>
	/// max above 0 makes the custom skill slot visible; the slot is locked when the skill is not
	/// released, and its button passes the skill ID to onSelectCSSkill.
	/// </summary>
	void setDiverCSSkill(int max, bool flag, int sid)
	{
		if (0 < max)
		{
			_csSkillObj.SetActive(true);
		}

		_csSkillObj.GetComponent<OverDiveSkillItem>().setLock(!flag);

		OverDiveSkillItem sk = _csSkillObj.GetComponent<OverDiveSkillItem>();
		sk.setIcon(sid);

		ButtonObject bo = _csSkillObj.GetComponent<ButtonObject>();
		if (bo)
		{
			bo.callBack = onSelectCSSkill;
			bo.callBackParam = sid;
		}
	}

	void setDiverProfileMessage(string pfmsg, string voice, string illust)
	{
		// Concatenating with an empty string turns null into "", so each title below is hidden
		// when its text is missing.
		_pfInfo.text = string.Empty + pfmsg;
		_pfIllust.text = string.Empty + illust;
		_pfVoice.text = string.Empty + voice;
		_pfInfoTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfInfo.text));
		_pfIllustTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfIllust.text));
		_pfVoiceTitle.gameObject.SetActive(!string.IsNullOrEmpty(_pfVoice.text));
	}

	/// <summary>
	/// Shows the wiki button only inside the sub menu; pressing it opens a web view for this diver
	/// and then closes or destroys this window depending on the current tab.
	/// </summary>
	void setDiverProfileWiki(int diverid)
	{
		if (Menu.MenuSubRoot != null && _btnWiki != null)
		{
			_btnWiki.gameObject.SetActive(true);

			if (_btnWiki != null)
			{
				_btnWiki.callBack = (int _, int __) =>
				{
					var builder = new System.UriBuilder(SCAPI_Config.Data.GAME_CONFIG.webview_url_notice);
					var tmpStr = diverid.ToString();
					// IDs of up to three digits are padded to four, e.g. 7 becomes "0007", while
					// 12345 stays as is.
					var numStr = (tmpStr.Length > 3 ) ? tmpStr : tmpStr.PadLeft(4,'0');
					builder.Path = builder.Path + "diver/id_" + numStr;

					Menu.MenuSubRoot.ClosePopup();
					Menu.MenuSubRoot.ForceOpenPopup(13, builder.Uri.AbsoluteUri, true);

					// In the diver list view this window is destroyed, and the web view close
					// button is hooked to run callBack(0, 0) when the user returns.
					if (Menu.MenuSubRoot.Tab == (int) SUB_MENU.DIVERSVIEW_VIEW)
					{
						var boxclose = Menu.MenuSubRoot.transform.Find("webview(Clone)/pos/btn_close");

						if (boxclose != null)
						{
							boxclose.GetComponent<ButtonObject>().callBack += (int idx, int param) =>
							{
								callBack(0, 0);
							};
						}

						Destroy(this.gameObject);
					}

					switch(Menu.MenuSubRoot.Tab)
					{
						case (int) SUB_MENU.EVOLVE_DETAIL:
						case (int) SUB_MENU.FORMATION_CHECK:
						case (int) SUB_MENU.FORMATION_DIVER_SELECT:
							closePopup();
							break;
					}
				};
			}
		}
		else if(_btnWiki)
		{
			_btnWiki.gameObject.SetActive(false);
		}
	}

	void initBottomScroll()
	{
	}

	public void playVoice()
	{
		var groupid = string.Format("voice_diver_{0}_profile", _dProfile.diver_id);
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(Random.Range(0, _dProfile.voice_list.Count), groupid);
	}

	/// <summary>
	/// The BGM field holds a track index as text; the track playing before is remembered and
	/// resumed, with 30 passed to PlayBGM, when the diver track's callback fires.
	/// </summary>
	public void playBGM()
	{
		int index = int.Parse(_dProfile.bgm);
		int backBGMIndex = SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(index, () =>
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(backBGMIndex, 30);
				});
	}

	public void hideLock()
	{
		_objLock.SetActive(false);
		_objUnlock.SetActive(false);
	}

	/// <summary>
	/// Flips the lock flag and writes it into the saved diver record found by inventory ID, then
	/// refreshes the icons.
	/// </summary>
	public void setLock()
	{
		_dProfile.isLock = !_dProfile.isLock;
		SaveData.DiverInfo info = SaveData.GetDiverInfoDiverInventoryId(_dProfile.diver_inventoryid);
		info.bLock = _dProfile.isLock;
		setDiverLock(_dProfile.isLock);
	}

	/// <summary>
	/// Hands the diver's save index and the return menu to the power-up screen through static
	/// fields before switching menus; onButtonEvolve does the same for the evolve screen.
	/// </summary>
	public void onButtonPowerup()
	{
		MenuPowerUpRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex(_dProfile.diver_inventoryid);
		MenuPowerUpRoot.BaseDiverIndexPrevMenu = _backMenuID;
		Menu.MenuSubRoot.ClosePopup();
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT, false, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void onButtonEvolve()
	{
		MenuEvolveRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex(_dProfile.diver_inventoryid);
		MenuEvolveRoot.BaseDiverIndexPrevMenu = _backMenuID;
		Menu.MenuSubRoot.ClosePopup();
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_ROOT, false, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// Display pop up
	public void onButtonPromoteCountReset()
	{
		GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().DisableScroll();

		MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small", true);
		MenuUtil.LabelText(this.gameObject, "pos/common_popup_2btn_small/pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "diver_param_reset_txt"), _dProfile.param_promote_reset_count), false);

		// Yes is enabled only when gift plus purchased points cover the reset price, e.g. 3 + 2
		// points against a price of 5 enables it, against 6 shows the disabled button.
		if (SaveData.Data.GiftPoint + SaveData.Data.BuyPoint >= _dProfile.param_promote_reset_count)
		{
			MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small/pos/btn_yes_dis", false);
			MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small/pos/btn_yes", true);
		}
		else
		{
			MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small/pos/btn_yes_dis", true);
			MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small/pos/btn_yes", false);
		}

		ButtonObject bo = this.gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_yes").GetComponent<ButtonObject>();

		if (bo != null)
		{
			// Assigning replaces any earlier yes handler; the reset coroutine starts only if any
			// points are left.
			bo.callBack = (int _, int __) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();

				if (SaveData.Data.GiftPoint + SaveData.Data.BuyPoint > 0)
				{
					StartCoroutine("resetParamPromoteCount");
				}

			};
		}

		bo = this.gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_no").GetComponent<ButtonObject>();

		if (bo != null)
		{
			bo.callBack += (int _, int __) =>
			{
				GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
				MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small", false);

			};
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Replaces the cancel callback with an empty one so the cancel path does not run again while
	/// closing.
	/// </summary>
	public void closePopup()
	{
		_btnCancel.callBack = (int _, int __) =>
		{
		};

		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		if (callBack != null)
		{
			// With a callBack the owner decides how to close, passing callBackParam; otherwise the
			// sub menu popup is closed directly.
			callBack(0, callBackParam);
		}
		else
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}

	/// <summary>
	/// Reports a confirmed choice as callBack(0, 1) and does nothing else when callBack is not set.
	/// </summary>
	public void onButtonYes()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		if (callBack != null)
		{
			callBack(0, 1);
		}

	}

	public void onButtonCancel()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		if (callBack != null)
		{
			callBack(0, 0);
		}
		else
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}

	/// <summary>
	/// param is 0 from the close or No button and 1 from Yes, as wired in setOneButton and
	/// setTwoButtons.
	/// </summary>
	public void selectCallback(int idx, int param)
	{
		int index = SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex();

		if (param == 0)
		{
			if (callBack != null)
			{
				// Voices are reset only when the sub menu exists and no menu change is under way.
				if (Menu.MenuSubRoot != null && !Menu.MenuSubRoot.IsMoveMenu())
				{
					SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(index, 30);
				callBack(idx, callBackParam);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param == 1)
		{
			if (callBack != null)
			{
				// Yes is told apart by negating the parameter, e.g. a callBackParam of 5 reaches
				// the owner as -5.
				callBack(idx, (-callBackParam));
			}
		}

		// Without a callBack the press is forwarded to the event manager as a touch.
		if (callBack == null)
		{
			SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		}
	}

	// Select Bottom Skill Item
	public void callBackSelectItem(int idx, int param)
	{
		_csSkillBtn.gameObject.SetActive(false);
		_csSkillObj.GetComponent<OverDiveSkillItem>().setArrows(false);
		_odItemList.Values.ToList().ForEach(x => x.setArrows(false));
		_odItemList[param].setArrows(true);

		Dictionary<int, OverDiveSkillData> m = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		int skill_id = _dProfile.overDiveSkill[param].skill_id;

		// An ID missing from the skill dictionary leaves the arrows moved but the text unchanged
		// and plays no sound.
		if (!m.ContainsKey(skill_id))
		{
			return;
		}

		if (!string.IsNullOrEmpty(m[skill_id].skill_name))
		{
			_odSkillTitle.text = m[skill_id].skill_name;
		}

		_odSkillLeft.gameObject.SetActive(true);
		_odSkillLeft.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_od_left"), _dProfile.overDiveSkill[param].release_od);
		// The release hint stays visible only while the OverDive count read back from the label is
		// below the skill's release count, e.g. "+3" with release 5 shows it.
		_odSkillLeft.gameObject.SetActive((int.Parse(_curOverDive.text) < _dProfile.overDiveSkill[param].release_od));


		if (!string.IsNullOrEmpty(m[skill_id].skill_description))
		{
			int over_dive_limit = _dProfile.overDiveSkill[param].release_od;
			int current_over_dive = _dProfile.cur_od;
			// The description is formatted with the current OverDive count and the release count.
			_odSkillDesc.text = m[skill_id].ToString(current_over_dive, over_dive_limit);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// Clicked Custom OverDive Skill Icon
	public void onClickCustomSkill()
	{
		_popupCs = NGUITools.AddChild(this.transform.parent.parent.gameObject, _prefabPopup);
		MenuUtil.SetLayer(_popupCs, _prefabPopup);
		SelectCustomSkill pop = _popupCs.GetComponent<SelectCustomSkill>();
		pop.initWithID(_dProfile.diver_inventoryid, _dProfile.customOverdiveSkill.skill_id);
		pop.callBack = callBackSetCSSkill;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// param is the custom skill ID; 0 or less means none is set. Three cases follow: released and
	/// set, released but unset, and not released.
	/// </summary>
	public void onSelectCSSkill(int idx, int param)
	{
		_odItemList.Values.ToList().ForEach(x => x.setArrows(false));
		_odSkillLeft.gameObject.SetActive(false);

		bool isOwn = _dProfile.customOverdiveSkill.skill_released;

		SaveData.DiverInfo info = SaveData.GetDiverInfoDiverInventoryId(_dProfile.diver_inventoryid);
		// A record with a positive inventory ID counts as the player's own diver; only then can
		// the change button appear.
		bool isUserDiver = (info != null && info.InventoryDID > 0) ? true : false;

		_csSkillBtn.gameObject.SetActive(isUserDiver && isOwn);
		_csSkillObj.GetComponent<OverDiveSkillItem>().setArrows(true);

		if (isOwn && 0 < param)
		{
			Dictionary<int, OverDiveSkillData> m = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
			if (!m.ContainsKey(param))
			{
				return;
			}

			if (!string.IsNullOrEmpty(m[param].skill_name))
			{
				_odSkillTitle.text = m[param].skill_name;
			}

			if (!string.IsNullOrEmpty(m[param].skill_description))
			{
				_odSkillDesc.text = m[param].ToString();
			}
		}
		else if (isOwn)
		{
			_odSkillTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_cs_title_unset");
			_odSkillDesc.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", (isUserDiver) ? "profile_cs_description_unset" : "profile_cs_description_unset_other");
		}
		else
		{
			_odSkillTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_cs_title_unreleased");
			_odSkillDesc.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", (isUserDiver) ? "profile_cs_description_unreleased" : "profile_cs_description_unreleased_other");
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Finds the picked entry by its ID, removes the first match from the user's custom skill list
	/// and equips its skill ID; with no match the slot is cleared to 0.
	/// </summary>
	public void callBackSetCSSkill(int csid)
	{
		int sid = 0;

		for (int i = 0; i < SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.Count; ++i)
		{
			SCAPI_DiverList._USER_CUSTOM_SKILL cs = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[i];
			if (cs.id == csid)
			{
				SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.RemoveAt(i);
				sid = cs.skill_id;
				break;
			}
		}

		_dProfile.customOverdiveSkill.skill_id = sid;

		// Any positive count shows the slot; the slot is also marked as released.
		setDiverCSSkill(99, true, sid);

		Dictionary<int, OverDiveSkillData> m = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if (!m.ContainsKey(sid))
		{
			return;
		}

		if (!string.IsNullOrEmpty(m[sid].skill_name))
		{
			_odSkillTitle.text = m[sid].skill_name;
		}

		if (!string.IsNullOrEmpty(m[sid].skill_description))
		{
			_odSkillDesc.text = m[sid].ToString();
		}
	}

	public void hideSound()
	{
		_objVoice.gameObject.SetActive(false);
		_objBGM.gameObject.SetActive(false);
	}

	public void showNew()
	{
		_newObj.SetActive(true);
	}

	public void SetAfterEvolveProfile()
	{
		_pfInfo.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "profile_text_after_evolve");
		_pfInfoTitle.gameObject.SetActive(false);
	}

	public void hideDiverComment()
	{
		_diverMessage.gameObject.SetActive(false);
	}

	public void showSkillInherit()
	{
		_inheritObj.SetActive(true);
	}

	public void showDiverMask()
	{
		_diverMaskObj.SetActive(true);
	}

	// Buttons Process

	public void setOneButton()
	{
		_btnCancel.gameObject.SetActive(false);
		_profileObj.SetActive(false);
		_oneBtnObj.SetActive(true);

		_btnClose.callBack = selectCallback;
		_btnClose.callBackParam = 0;
		_btnClose.enableBack();
	}

	/// <summary>
	/// Shows No and Yes buttons, both routed to selectCallback, with param 0 for No and 1 for Yes.
	/// </summary>
	public void setTwoButtons()
	{
		_btnCancel.gameObject.SetActive(false);
		_profileObj.SetActive(false);
		_twoBtnObj.SetActive(true);

		_btnNo.callBack = selectCallback;
		_btnNo.callBackParam = 0;
		_btnNo.enableBack();

		_btnYes.callBack = selectCallback;
		_btnYes.callBackParam = 1;
	}

	/// <summary>
	/// Blocks the footer and shows the connecting overlay while the reset request runs, polling the
	/// client every frame until it is idle.
	/// </summary>
	private IEnumerator resetParamPromoteCount()
	{
		Menu.Instance.ActiveFooter(false);

		MenuUtil.Active(this.gameObject, "pos/connect_root", true);

		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_PARAMETER_RESET, _dProfile.diver_inventoryid);

		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}


		// After the request the confirmation popup is swapped for an OK popup whose button
		// restores the footer and calls callBack(0, 0).
		MenuUtil.Active(this.gameObject, "pos/connect_root", false);
		MenuUtil.Active(this.gameObject, "pos/common_popup_2btn_small", false);
		MenuUtil.Active(this.gameObject, "pos/common_popup_okbtn_small", true);

		ButtonObject bo = this.gameObject.transform.Find("pos/common_popup_okbtn_small/pos/btn_yes").GetComponent<ButtonObject>();

		if (bo != null)
		{
			bo.callBack = (int _, int __) =>
			{
				MenuUtil.Active(this.gameObject, "pos/common_popup_okbtn_small", false);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				Menu.Instance.ActiveFooter(true);
				callBack(0, 0);
			};
		}
	}

	/// <summary>
	/// Signature used for close and select results: idx identifies the source and param carries the
	/// choice, as sent by closePopup, onButtonYes and selectCallback.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public delegate void callbackProfile(int idx, int param);
}
