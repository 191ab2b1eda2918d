/*
 * Drives one diver face-icon prefab: it resolves diver data either from a save inventory index or
 * from a master diver ID, copies stats into infoLabelData, and then sets the face texture,
 * attribute frame and icons, rarity frame and overdive count. The face texture loads
 * asynchronously, so the icon shows its loading object until the load callback swaps the texture
 * in. infoLabelData is kept so ChangeSubDispSortID can later switch the caption to match a sort
 * type. The inventory-only badges are touched only when InventoryInfoRoot is assigned, so the same
 * script also serves prefabs without them.
 */
using UnityEngine;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Manager;
using EvtaFen;
using ClientTranslate = EvtaFen.ClientTranslate;

public class MenuFaceIcon : MonoBehaviour
{
	// ユーザー
	[HideInInspector] public int DiverID;
	[HideInInspector] public int DiverFindIndex;

	[SerializeField] private GameObject faceIcon;
	[SerializeField] private UISprite   bg;
	[SerializeField] private GameObject loading;
	[SerializeField] private UISprite   atbFrame;
	[SerializeField] private UISprite   rarityFrame;
	[SerializeField] private GameObject emptyFrame;
	[SerializeField] private UISprite   atbIcon;
	[SerializeField] private UISprite   atbIconSub;
	[SerializeField] private UILabel    odLabel;
	[SerializeField] private GameObject odMaxImg;
	[SerializeField] private UISprite   masterImg;
	[SerializeField] private UILabel    infoLabel;
	[SerializeField] private GameObject infoLabelRarityIcon;
	
	[SerializeField] private BoxCollider collider;

	[Header("Diver Inventory Only")]
	[SerializeField] private GameObject InventoryInfoRoot;
	[SerializeField] private GameObject newIcon;
	[SerializeField] private GameObject usingSign;
	[SerializeField] private GameObject notUseOverlay;
	[SerializeField] private GameObject costoverImg;
	[SerializeField] private GameObject lockIcon;
	[SerializeField] private GameObject commonBadge;
	[SerializeField] private GameObject selectBadge;
	[SerializeField] private UILabel    selectBadgeLabel;
	[SerializeField] private GameObject expBonusImg;

	/// <summary>
	/// Holds the last values written by the setters; ChangeSubDispSortID reads them, and
	/// MaterialType, once set, takes precedence over every sort type.
	/// </summary>
	private InfoLabelData infoLabelData = new InfoLabelData();

	void Awake()
	{
		// Loading indicator, attribute frame and master badge start hidden; the setters show them
		// as needed.
		loading.SetActive(false);
		atbFrame.gameObject.SetActive(false);
		masterImg.gameObject.SetActive(false);

		// inventoryオブジェクトがなかったら処理しない
		if (InventoryInfoRoot != null) {
			usingSign.SetActive(false);
			lockIcon.SetActive(false);
		}
	}
	
	public void Position(Vector3 pos)
	{
		gameObject.transform.localPosition = pos;
	}
	
	public void SetSize(int size)
	{
		// Resizes the background, attribute frame and rarity frame to the same square size.
		bg.SetDimensions(size, size);
		atbFrame.SetDimensions(size, size);
		rarityFrame.SetDimensions(size, size);
	}

	public void SetFaceIconUserID(int index)
	{
		// Mode 0 treats index as a save inventory index; the level argument is not used in that
		// mode.
		setFaceIcon(0, index, 1);
	}

	public void SetFaceIconDiverID(int index)
	{
		// Mode 1 treats index as a key in the master DiverSets, shown at level 1.
		setFaceIcon(1, index);
	}

	public void SetFaceIcon(int diver_id, int level)
	{
		setFaceIcon(1, diver_id, level);
	}

	// ダイバーインベントリから持ってくる
	public void SetFaceIcon(SaveData.DiverInfo dinfo, DiversData.DiverData dd)
	{
        // Fills from inventory and master data the caller already holds, skipping the lookups
        // setFaceIcon does.
        infoLabelData.Level = dinfo.Level;
        infoLabelData.Rarity = dd.rarity;
        infoLabelData.Hp = dinfo.hp;
        infoLabelData.Atk = dinfo.atk;
        infoLabelData.Heal = dinfo.heal;

        DiverID = dinfo.DiverID;

        setDiverData(dd);
        setOverDive(dinfo.overlap_count);
    }
	
	// 属性アイコンを使用する場合は属性であれば設定して欲しい
	// 欠損アイコン用
	public void SetFaceIconAbsence(int attribute = -1)
	{
		// Absence icon: fixed texture, attribute -1 by default (gray background), lowest rarity
		// frame and no overdive.
		MenuUtil.TextureASync(faceIcon, null, "chF_0000", null, ".png");
		setAttribute(attribute, -1);
		setRarity(0);
		setOverDive(0);
	}

	// 敵ターゲット表示画面に使用
	public void DisableOverDive()
	{
		odLabel.gameObject.SetActive(false);
		odMaxImg.SetActive(false);
	}

	// ダイバー選択画面用
	public void HideTouch()
	{
		collider.enabled = false;
	}
	
	// ガチャ画面でソートごとに表示を変えるため
	public void ChangeSubDispSortID(int type)
	{
		infoLabelRarityIcon.SetActive(false);

		// A non-null MaterialType, which is set for non-diver categories and may be empty,
		// replaces the caption for every sort type.
		if (infoLabelData.MaterialType != null)	{
			infoLabel.text = infoLabelData.MaterialType;
			return;
		}

		// Types not listed leave the label text unchanged.
		switch (type)
		{
			//overdike
			case 1:
			//Type
			case 2:
			//keyward
			case 3:
			//AREA
			case 4:
			//強化素材
			case 10:
				infoLabel.text = "Lv."+ infoLabelData.Level.ToString();
				break;

			// レアリティ
			case 5:
				// Rarity is shown one-based next to the rarity icon: stored rarity 4 displays as
				// 5.
				infoLabel.text = "　"+ (infoLabelData.Rarity+1).ToString();
				infoLabelRarityIcon.SetActive(true);
				break;

			// HP
			case 9:
				infoLabel.text = infoLabelData.Hp.ToString();
				break;

			// 攻撃
			case 7:
				infoLabel.text = infoLabelData.Atk.ToString();
				break;

			// 回復
			case 8:
				infoLabel.text = infoLabelData.Heal.ToString();
				break;

			// 育成
			case 6:
				infoLabel.text = "OD + " + infoLabelData.overDiveCount.ToString();
				break;

			// エクスチェンジポイント
			case 11:
				infoLabel.text = infoLabelData.exchangePoint.ToString();
				break;
		}
	}

	public void SetGalleryNumber(int number)
	{
		// Three-digit zero padding: 7 becomes "No.007".
		this.infoLabel.text = string.Format("No.{0:D3}", number);
	}
	
	public void DisableSubject()
	{
		infoLabel.gameObject.SetActive(false);
	}

	public void DisableInventoryInfoRoot()
	{
		// Once the destroyed root compares equal to null in Unity, the inventory setters below
		// return early.
		Destroy(InventoryInfoRoot);
	}

	public void SetMasterImg(int master = 0)
	{
		// Bands: 0 or less gives 0, 1-2 gives 1, 3-6 gives 2, above 6 gives 3; for example 4
		// selects "ranking_frame_02".
		int num = master > 6 ? 3 : master > 2 ? 2 : master > 0 ? 1 : 0;
		masterImg.gameObject.SetActive(true);
		masterImg.spriteName = string.Format("ranking_frame_{0:D2}", num);
	}

	public void SetActiveNew(bool b)
	{
		// Inventory-only parts exist only under InventoryInfoRoot; this check, repeated in the
		// following setters, makes them no-ops otherwise.
		if (InventoryInfoRoot == null) return;
		newIcon.SetActive(b);
	}

	public void SetActiveUse(bool b)
	{
		if (InventoryInfoRoot == null) return;
		usingSign.SetActive(b);
	}

	public void SetActiveCostOver(bool b)
	{
		if (InventoryInfoRoot == null) return;
		costoverImg.SetActive(b);
	}

	public void SetActiveNotUse(bool b)
	{
		if (InventoryInfoRoot == null) return;
		notUseOverlay.SetActive(b);
	}

	public void SetActiveLock(bool b)
	{
		if (InventoryInfoRoot == null) return;
		lockIcon.SetActive(b);
	}

	public void SetActiveBaseIcon(bool b)
	{
		if (InventoryInfoRoot == null) return;
		commonBadge.SetActive(b);
	}

	public void SetActiveSelectBadge(bool b)
	{
		if (InventoryInfoRoot == null) return;
		selectBadge.SetActive(b);
	}

	public void SetActiveBonus(bool b)
	{
		if (InventoryInfoRoot == null) return;
		expBonusImg.SetActive(b);
	}
	
	public void SetSelectBadgeLabel(string str)
	{
		if (InventoryInfoRoot == null) return;
		selectBadgeLabel.text = str;
	}

	/*---------------------------------------------------------------*/
	//  static
	/*---------------------------------------------------------------*/
	// 副属性なしの値 (ダイバーデータの attribution_sub)
	public const int ATTRIBUTE_SUB_INVALID_VALUE = -1;

	public static string GetFaceIconRareSuffix(int rare)
	{
		// Rarity 5 and up gives "ur", 3-4 "sr", 2 "re", below 2 "nm"; used to pick the rarity
		// frame sprite.
		if (rare >= 5)  return "ur";
		if (rare >= 3) return "sr";
		if (rare >= 2) return "re";
		return "nm";
	}

	/*---------------------------------------------------------------*/
	//  Private
	/*---------------------------------------------------------------*/
	private void setFaceIcon(int mode, int index, int diver_level = 1)
	{
		// Index 0 shows a fixed placeholder texture and clears attribute sprites, caption and
		// overdive text; DiverID becomes 0.
		if (index == 0) {
			MenuUtil.TextureASync(faceIcon, null, "chF_RM", null, ".png");
			bg.spriteName = null;
			atbIcon.spriteName = null;
			atbIconSub.spriteName = null;
			infoLabel.gameObject.SetActive(false);
			odLabel.text = string.Empty;
			DiverID = 0;
			return;
		}

		// Index -1 hides the face and shows the empty frame instead, with the same clearing.
		if (index == -1) {
			faceIcon.SetActive(false);
			emptyFrame.SetActive(true);
			bg.spriteName = null;
			atbIcon.spriteName = null;
			atbIconSub.spriteName = null;
			infoLabel.gameObject.SetActive(false);
			odLabel.text = string.Empty;
			DiverID = 0;
			return;
		}

		DiversData.DiverData dd = null;
		int overlap_count = 0;

		switch (mode) {
			case 0:
				// Mode 0: index addresses the save inventory; if that diver's ID is missing from
				// the master table, the method returns without changing the icon.
				SaveData.DiverInfo dinfo = SaveData.GetDiverInfoIndex(index);
				if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(dinfo.DiverID))	return;
				dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
                infoLabelData.Level = dinfo.Level;
                infoLabelData.Rarity = dd.rarity;
                infoLabelData.Hp = dinfo.hp;
                infoLabelData.Atk = dinfo.atk;
                infoLabelData.Heal = dinfo.heal;
                infoLabelData.overDiveCount = dinfo.overlap_count;
                infoLabelData.exchangePoint = dd.exchange_point;

                overlap_count = dinfo.overlap_count;
                DiverID = dinfo.DiverID;
				break;
			case 1:
                // Mode 1: index is the diver ID itself and has to be a key of DiverSets; stats
                // come from base values at the given level, and overlap_count stays 0, so no
                // overdive is shown.
                dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[index];
                infoLabelData.Level = diver_level;
                infoLabelData.Rarity = dd.rarity;
                infoLabelData.Hp = dd.base_life;
                infoLabelData.Atk = dd.base_attack;
                infoLabelData.Heal = dd.base_heal;
                DiverID = index;
				break;
		}
		
		setDiverData(dd);
		setOverDive(overlap_count);
	}

	public void SetCSIcon(string str)
	{
		// Loads a texture by the given name; the callback shows it, hides the loading object and
		// main attribute icon, and sets a fixed custom caption.
		UnitySingleton<GameResourceManager>.Instance.LoadTexture(
            str,
            () => 
            {
				UnitySingleton<GameResourceManager>.Instance.Texture(faceIcon, null, str);

                faceIcon.SetActive(true);
                loading.SetActive(false);
                atbIcon.gameObject.SetActive(false);
                infoLabel.text = "カスタム";
            }
        );
	}
	
	private void setDiverData(DiversData.DiverData dd)
	{
		// The face stays hidden behind the loading object until the texture callback runs.
		emptyFrame.SetActive(false);
		infoLabel.gameObject.SetActive(true);
		faceIcon.SetActive(false);
		loading.SetActive(true);

		// Texture name comes from image_id padded to four digits; for example 12 gives "chF_0012".
		string textureFileName = "chF_"+ string.Format("{0:D4}", dd.image_id);
        UnitySingleton<GameResourceManager>.Instance.LoadTexture(
            textureFileName,
            () => 
            {
				UnitySingleton<GameResourceManager>.Instance.Texture(faceIcon, null, textureFileName);

                faceIcon.SetActive(true);
                loading.SetActive(false);
            }
        );

		setAttribute(dd.attribution, dd.attribution_sub);
		setRarity(dd.rarity);

		// Non-diver categories get a material caption; getCategoryName returns an empty string for
		// unknown ones, which still overrides the sort caption.
		if (dd.category != "diver") {
			infoLabelData.MaterialType = getCategoryName(dd.category);
		}

		// 妹は表示操作する
		if (dd.category == "grow_param"			// パラメータ強化素材
			|| dd.attribution < 0) {		// 無属性
			// Overrides the attribute set above with -1, which hides both attribute icons and
			// grays the background.
			setAttribute(-1, -1);
		}
	}
	
	private void setAttribute(int main, int sub = -1)
	{
		// The frame sprite is set from the suffix even when main is below 0.
		string element = ElementUtil.Suffix((ELEMENT)main);
		atbFrame.gameObject.SetActive(true);
		atbFrame.spriteName = "atb_frame_" + element;

		// 属性が設定されてなかったらグレーアウトしておこうぜ
		if (main < 0) {
			atbIcon.gameObject.SetActive(false);
			atbIconSub.gameObject.SetActive(false);
			bg.spriteName = "white_mat";
			bg.color = Color.gray;
			return;
		}

		bg.spriteName = "party_faceicon_frame_" + element;

		atbIcon.gameObject.SetActive(true);
		// Full fill when there is one attribute; a sub attribute below cuts the main icon's fill
		// to half.
		atbIcon.fillAmount = 1;
		atbIcon.spriteName = "atb_icon_48_" + element;

		// サブ属性が有れば設定する
		if (sub != -1) {
			atbIconSub.gameObject.SetActive(true);
			atbIconSub.spriteName = "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)sub);
			atbIcon.fillAmount = 0.5f;
		}
	}

	private void setRarity(int rarity)
	{
		rarityFrame.gameObject.SetActive(true);
		rarityFrame.spriteName = "party_faceicon_frame_" + GetFaceIconRareSuffix(rarity);
	}
	
	private void setOverDive(int overlap_count)
	{
		odMaxImg.SetActive(false);
		odLabel.gameObject.SetActive(false);

		// A count of 0 or less shows nothing, 1-98 shows the count, and 99 and up shows the max
		// image instead of a number.
		if (overlap_count > 0) {
			if (overlap_count >= 99) {
				odMaxImg.SetActive(true);
			}
			else {
				odLabel.gameObject.SetActive(true);
				odLabel.text = overlap_count.ToString();
			}
		}
	}

	private string getCategoryName(string category)
	{
		// Maps the grow_* material categories to translated captions from ClientTranslate.
		if (category == "grow_exp")		return ClientTranslate.UI_Text_TW.menu_faceicon_category_GROW_EXP;
		if (category == "grow_skill")		return ClientTranslate.UI_Text_TW.menu_faceicon_category_GROW_SKILL;
		if (category == "grow_evolve")			return ClientTranslate.UI_Text_TW.menu_faceicon_category_GROW_EVOLVE;
		if (category == "grow_param")		return ClientTranslate.UI_Text_TW.menu_faceicon_category_GROW_PARAM;
		return string.Format("");
	}

	//========================================
	/* 情報表示系を1つのクラスに纏める */
	//========================================
	public class InfoLabelData
	{
		public int Level;
		public int Rarity;
		public int Hp;
		public int Atk;
		public int Heal;
		public int overDiveCount;
		public int exchangePoint;
		public string MaterialType;
	}
}
