/*
 * Drives one face icon: Awake caches child widgets and the Animator by fixed child paths, and the
 * other methods set sprites, particle colors and Animator parameters when called from outside.
 * TouchClick records a click in bTouched, which a poller reads once through TouchTest, while
 * OnPress tracks whether the icon is held. Both are suppressed while the game field has a
 * highlighted block. Update reapplies a shared UV rect every frame.
 */
using System;
using UnityEngine;

/// <summary>
/// 顔アイコンオブジェクト.
/// </summary>
public class FaceIconObject : MonoBehaviour
{
	/// <summary>
	/// 顔アイコンオブジェクト名.
	/// </summary>
	private const string ICON_OBJECT_NAME = "pos_scl/scl_tweenonly/4.icon";

	/// <summary>
	/// タッチフラグ.
	/// </summary>
	private bool bTouched;

	/// <summary>
	/// 押し中フラグ.
	/// </summary>
	private bool bPressed;

	/// <summary>
	/// ジェムカウント設定.
	/// </summary>
	private UILabel gem_count;

	/// <summary>
	/// アニメーター.
	/// </summary>
	private Animator anim;

	/// <summary>
	/// ジェムチャージフラグ.
	/// </summary>
	public bool GemChargeFlag;

	/// <summary>
	/// 顔アイコンID.
	/// </summary>
	public int Index;

	/// <summary>
	/// フレーム.
	/// </summary>
	private UITexture frame_max;

	public bool GemChargeFlagSub;

	/// <summary>
	/// 重複数値オブジェクト.
	/// </summary>
	private UILabel overlap_count;

	/// <summary>
	/// 属性アイコン.
	/// </summary>
	[SerializeField]
	private UISprite atbIcon;

	private void Awake()
	{
		// These child paths must exist under the object; they are looked up once here, and later
		// methods use the cached references.
		this.gem_count = transform.Find("pos_scl/Skill_Gauge/debug_count").GetComponent<UILabel>();
		this.anim = transform.Find("pos_scl").GetComponent<Animator>();
		this.frame_max = transform.Find("pos_scl/scl_tweenonly/fx_flame_max").GetComponent<UITexture>();

		GameObject obj = transform.Find("pos_scl/overlap_count").gameObject;
		if(obj != null)
		{
			// overlap_count stays null if the child has no UILabel; SetOverlapCount checks for
			// that.
			this.overlap_count = obj.GetComponent<UILabel>();
		}
	}
	
	private void Start()
	{

	}
	
	private void Update()
	{
		// Copies a shared rect each frame instead of scrolling locally, so every icon's max frame
		// shows the same offset.
		this.frame_max.uvRect = MenuUtil.UVScrollU;
	}

	/// <summary>
	/// アイコンタッチ.
	/// </summary>
	public void TouchClick()
	{
		// While a highlighted field block exists the click is dropped: it is neither forwarded nor
		// recorded.
		if(GameSystem.Instance.field.ExistHilightBlock())
		{
			return;
		}

		// During a selection event only the icon whose Index is selected forwards the touch,
		// records it and returns. Other icons skip forwarding and go on to the IsEvent check.
		// Outside a selection event every click is forwarded first.
		if(EventManager.Instance.IsSelectEvent())
		{
			if(EventManager.Instance.SelectIndex == this.Index)
			{
				this.bTouched = true;
				EventManager.Instance.Touch(this.Index);
				return;
			}
		}
		else
		{
			EventManager.Instance.Touch(this.Index);
		}
		
		if(GameSystem.Instance.IsEvent())
		{
			return;
		}
		// Reached by non-selected icons and by clicks outside a selection event; the touch is
		// recorded only when the game is not in an event.
		this.bTouched = true;
	}

	/// <summary>
	/// タッチフラグ取得&リセット.
	/// </summary>
	/// <returns></returns>
	public bool TouchTest()
	{
		// Read-and-clear, so each click is reported to only one TouchTest call.
		bool res = this.bTouched;
		this.bTouched = false;
		return res;
	}

	/// <summary>
	/// 押していた情報をキャンセル.
	/// </summary>
	public void TouchCancel()
	{
		this.bTouched = false;
	}

	/// <summary>
	/// 押し中か？.
	/// </summary>
	/// <returns></returns>
	public bool Pressed()
	{
		return this.bPressed;
	}

	/// <summary>
	/// 押した.
	/// </summary>
	/// <param name="pressed"></param>
	void OnPress(bool pressed)
	{
		// The held state is forced to false while a highlighted block exists, whatever NGUI
		// reports.
		if (GameSystem.Instance.field.ExistHilightBlock())
		{
			this.bPressed = false;
		}
		else
		{
			this.bPressed = pressed;
		}
	}

	/// <summary>
	/// 顔アイコンを設定する.
	/// </summary>
	/// <param name="charaID"></param>
	/// <param name="diverID"></param>
	public void SetFaceIcon(int charaID, int diverID)
	{
		// charaID is zero-padded to four digits, so 12 loads "chF_0012.png" asynchronously into
		// the icon child.
		MenuUtil.TextureASync(gameObject, ICON_OBJECT_NAME, string.Format("chF_{0:D4}", charaID).ToString(), null, ".png");

		GameSystem.Instance.m_lobi.SetIPFiltering(gameObject.transform.Find(ICON_OBJECT_NAME), diverID, true);
	}

	/// <summary>
	/// 一時的にIPFiltering設定
	/// </summary>
	/// <param name="charaID"></param>
	/// <param name="diverID"></param>
	/// <param name="isFiltering"></param>
	public void SetIPFiltering(int charaID, int diverID,bool isFiltering)
	{
		GameSystem.Instance.m_lobi.SetIPFiltering(gameObject.transform.Find(ICON_OBJECT_NAME), diverID, isFiltering);
	}

	/// <summary>
	/// スキル発動可能数を設定.
	/// </summary>
	/// <param name="count"></param>
	/// <param name="countMax"></param>
	public void SetSkillChargeCount(int count, int countMax)
	{
		// A countMax of zero or less turns the skill display off. Otherwise the label shows the
		// remaining count (count 3 of 5 shows "2"), and D_skill_on is set only when count equals
		// countMax.
		if (countMax <= 0)
		{
			this.anim.SetBool("use_skill", false);
			this.anim.SetBool("D_skill_on", false);
		}
		else
		{
			this.anim.SetBool("use_skill", true);
			int leftCount = countMax - count;
			MenuUtil.LabelText(gem_count.gameObject, null, leftCount.ToString());
			this.anim.SetBool("D_skill_on", count == countMax ? true : false);
		}
	}

	/// <summary>
	/// タッチ時の態勢.
	/// </summary>
	/// <param name="type"></param>
	public void TouchIcon(int type)
	{
		anim.SetInteger("active", type);
	}

	/// <summary>
	/// ジェムチャージ.
	/// </summary>
	/// <param name="bCharge"></param>
	public void GemCharge(bool bCharge)
	{
		anim.SetBool("Gem_Charge", bCharge);
	}

	/// <summary>
	/// リーダースキルチャージ.
	/// </summary>
	/// <param name="bCharge"></param>
	public void LeaderSkillCharge(bool bCharge)
	{
		anim.SetBool("L_skill_on", bCharge);
	}

	/// <summary>
	/// 攻撃演出.
	/// </summary>
	/// <param name="bAtk"></param>
	public void Attack(bool bAtk)
	{
		anim.SetBool("attack", bAtk);
	}

	/// <summary>
	/// レアリティ設定.
	/// ※ダイバーズギアフレーム画像用
	/// </summary>
	/// <param name="rarity"></param>
	public void Rarity(int rarity)
	{
		string suffix = MenuFaceIcon.GetFaceIconRareSuffix(rarity);
		MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/frame", "party_faceicon_frame_" + suffix);
	}

	/// <summary>
	/// ジェムチャージ(サブ).
	/// </summary>
	/// <param name="bCharge"></param>
	public void GemChargeSub(bool bCharge)
	{
		anim.SetBool("Gem_Charge_Sub", bCharge);
	}

	/// <summary>
	/// 重複数値表示フラグ等
	/// </summary>
	/// <param name="bShow"></param>
	public void OverlapCount(bool bShow)
	{
		overlap_count.gameObject.SetActive(bShow);
	}

	/// <summary>
	/// 重複数設定.
	/// </summary>
	/// <param name="count"></param>
	/// <param name="countMax"></param>
	public void SetOverlapCount(int count, int countMax)
	{
		if (overlap_count != null)
		{
			// countMax only controls visibility; the label shows count itself with a plus sign, so
			// 3 gives "+3".
			if (countMax <= 0 || count <= 0)
			{
				overlap_count.gameObject.SetActive(false);
			}
			else
			{
				overlap_count.gameObject.SetActive(true);
				int leftCount = count;
				MenuUtil.LabelText(overlap_count.gameObject, null, "+" + leftCount.ToString());
			}
		}
	}

	/// <summary>
	/// 属性設定.
	/// </summary>
	/// <param name="elemain"></param>
	/// <param name="elesub"></param>
	public void SetElements(ELEMENT elemain,ELEMENT elesub = ELEMENT.NONE)
	{
		// Elements other than the five colors request the "x" sprite variants, because that is
		// what Suffix returns for them.
		MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/atb_icon", "b_marker_"+ElementUtil.Suffix(elemain));
		MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/99.flame_n", "atb_frame_" + ElementUtil.Suffix(elemain));

		ParticleSystem particle;
		particle = transform.gameObject.transform.Find("pos_scl/scl_tweenonly/GemCharge_FX_01").GetComponent<ParticleSystem>();
		particle.startColor = ElementUtil.GetElementColor(elemain);
		particle = transform.gameObject.transform.Find("pos_scl/scl_tweenonly/8.Fx_Attack_Pow").GetComponent<ParticleSystem>();
		particle.startColor = ElementUtil.GetElementColor(elemain);
		MenuUtil.WidgetColor(gameObject, "pos_scl/scl_tweenonly/fx_flame_max", ElementUtil.GetElementColor(elemain));

		// Tints the four charge particles named 01ptcl through 04ptcl; D2 pads i to two digits.
		for (int i = 1; i < 5; i++)
		{
			string childPath = string.Format("pos_scl/scl_tweenonly/fx_flame_max/ptcl_charge_root/{0:D2}ptcl", i);
			particle = transform.gameObject.transform.Find(childPath).GetComponent<ParticleSystem>();
			particle.startColor = ElementUtil.GetElementColor(elemain);
		}

		// Without a sub element, the sub icon and its effects are destroyed, so a later call on
		// this object cannot show a sub element.
		if (elesub == ELEMENT.NONE)
		{
			Destroy(transform.gameObject.transform.FindChild("pos_scl/scl_tweenonly/atb_icon_sub").gameObject);
			Destroy(transform.gameObject.transform.FindChild("pos_scl/scl_tweenonly/GemCharge_FX_02").gameObject);
			Destroy(transform.gameObject.transform.FindChild("pos_scl/scl_tweenonly/fx_alb_icon_sub").gameObject);
		}
		else
		{
			MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/atb_icon_sub", "b_marker_"+ElementUtil.Suffix(elesub));
			particle = transform.gameObject.transform.Find("pos_scl/scl_tweenonly/GemCharge_FX_02").GetComponent<ParticleSystem>();
			particle.startColor = ElementUtil.GetElementColor(elesub);
			// The main attribute icon is drawn only half filled when a sub element is present.
			atbIcon.fillAmount	= 0.5f;
		}
	}

	/// <summary>
	/// master設定.
	/// </summary>
	/// <param name="frame"></param>
	public void setMaster(int frame)
	{
		// A frame above 6 picks sprite 03, 3 to 6 picks 02, and 2 or less picks 01; for example,
		// frame 4 gives "ranking_frame_02".
		int number = frame > 6 ? 3 : frame > 2 ? 2 : 1;
		MenuUtil.SpriteName(gameObject, "pos_scl/scl_tweenonly/frame_master", string.Format("ranking_frame_{0:D2}", number));
		MenuUtil.Active(gameObject, "pos_scl/scl_tweenonly/frame_master",true);
	}
}
