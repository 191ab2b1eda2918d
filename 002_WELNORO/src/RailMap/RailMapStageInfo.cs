/*
 * Fills the stage information popup. Callers wire its buttons to their own handlers with an int
 * parameter, then push title, AP cost, attribute, gems, crowns, drop items and an optional
 * substory into the child widgets. Stage data comes from the map data on RootController. SetGems
 * also writes the selected stage into GlobalParamObject and reloads map data for its set. Item
 * slots are indexed by reward kind, with one extra trailing slot for the bonus item, which is why
 * both item arrays have Num + 1 entries.
 */
using UnityEngine;
using System;
using System.Runtime;
using ValraLix;
using static Menu;
using Category = SaveData.ITEM_CATEGORY;

namespace RailMap {
    public class RailMapStageInfo : MonoBehaviour {
        [SerializeField] ButtonObject m_closeButton;
        [SerializeField] ButtonObject m_okButton;
        [SerializeField] ButtonObject m_crownButton;
        [SerializeField] ButtonObject m_nationalButton;
        [SerializeField] ButtonObject m_recollectionButton;
        [SerializeField] GameObject m_friendRanking;
        [SerializeField] GameObject m_bonusText;
        [SerializeField] UILabel m_areaTitle;
        [SerializeField] UILabel m_stageTitle;
        [SerializeField] UILabel m_stageValue;
        [SerializeField] UILabel m_apValue;
        [SerializeField] UISprite m_attributeIcon;
        [SerializeField] UIPanel m_panel;
        [SerializeField] UICompositeToggle m_gemToggle;
        [SerializeField] UICompositeToggle m_crownToggle;
        [SerializeField] PrefabInstantiateHelper[] m_itemHelpers = new PrefabInstantiateHelper[1 + (int)TreasureBoxReward.Kind.Num];
        [SerializeField] GameObject[] m_getItems = new GameObject[1 + (int)TreasureBoxReward.Kind.Num];
        [SerializeField] GameObject m_faceIcon;
        [SerializeField] UISprite m_bonusItem;
        [SerializeField] StageInfoSubstory m_substory;
        [SerializeField] StageInfoFriendRanking m_ranking;


        #region CloseButton
        /// <summary>
        /// SetSubstory later hands this same button to the substory panel, which calls its handler
        /// to close the popup.
        /// </summary>
        public void SetCloseButton(ButtonObject.callbackButton callback, int param)
        {
            m_closeButton.callBackParam = param;
            m_closeButton.callBack = callback;
            m_closeButton.enableBack();
        }
        #endregion

        #region OkButton
        public void SetOkButton(ButtonObject.callbackButton callback, int param)
        {
            m_okButton.callBackParam = param;
            m_okButton.callBack = callback;

        }
        #endregion

        #region CrownButton
        public void SetCrownButton(ButtonObject.callbackButton callback, int param)
        {
            m_crownButton.callBackParam = param;
            m_crownButton.callBack = callback;
        }
        #endregion

        #region NationalButton
        public void SetNationalButton(ButtonObject.callbackButton callback, int param)
        {
            // Setting a handler also makes the national button visible.
            m_nationalButton.gameObject.SetActive(true);
            m_nationalButton.callBackParam = param;
            m_nationalButton.callBack = callback;
        }
        #endregion

        #region RecollectionButton
        public void SetRecollectionButton(ButtonObject.callbackButton callback, int param)
        {
            m_recollectionButton.callBackParam = param;
            m_recollectionButton.callBack = callback;
        }

        public void RecollectionButtonOff()
        {
            m_recollectionButton.gameObject.SetActive(false);
        }
        #endregion

        public void FriendRankingOff()
        {
            m_friendRanking.SetActive(false);
        }

        /// <summary>
        /// ステージレイティング設定
        /// </summary>
        /// <param name="info">Info.</param>
        public void SetStageData(MapData.StageInfo info)
        {
            m_areaTitle.text = info.chapter_title;
            m_stageTitle.text = info.stage_name;
            m_stageValue.text = info.id.ToString();
            m_apValue.text = info.use_ap.ToString();
            ELEMENT el = info.stage_attribution;
            // Element values above 4 fall back to the "a" suffix, so e.g. an attribute with value
            // 6 shows "atb_icon_128_a".
            m_attributeIcon.spriteName = "atb_icon_128_" + ((int)el <= 4 ? el.Suffix() : "a");
        }

        /// <summary>
        /// ステージジェム設定
        /// </summary>
        /// <param name="stageNo">Stage no.</param>
        public void SetGems(int stageNo)
        {
            var root = SingletonMonoBehaviour<RootController>.Instance;
            var gl = SingletonMonoBehaviour<GlobalParamObject>.Instance;
            // The stage is selected and its set's map data is loaded first, because Gems is read
            // from that loaded data.
            gl.stageInfo = root.mapData.AreaStageInfoSets[stageNo];
            root.mapData.LoadFromName(gl.stageInfo.set);
     
            int gemBitMaskValue = 0;
            // Each gem value sets bit (value & 31); e.g. gems 0 and 3 give 0b1001 = 9, and a
            // duplicate value sets the same bit again.
            root.mapData.Gems.ForEach((e) => {
                //CountableToggleは31bitをトグル数に割り当ててあるようなので
                gemBitMaskValue |= 1 << ((int)e & 31);
            });
            m_gemToggle.bitMaskValue = gemBitMaskValue;
        }

        /// <summary>
        /// ステージクラウン設定
        /// </summary>
        /// <param name="count">Count.</param>
        public void SetCrown(int count)
        {
            m_crownToggle.countValue = count;
        }

		public void SetDropItems(int stageNo){
			var reward = SingletonMonoBehaviour<RootController>.Instance.mapData.StageRewardSet[stageNo];
			// Each regular reward kind shows its reward icon when TestDropBox reports that box for
			// the stage and index, and icon 0 otherwise.
			for (var i = 0; i < (int)TreasureBoxReward.Kind.Num; i++)
			{
				if (SaveData.TestDropBox(stageNo, i))
				{
					SetItem(i, reward.treasureCategory(i), reward.treasureItemID(i));
				}
				else
				{
					SetItemIcon(m_itemHelpers[i], 0);
				}
			}

		}

		//それぞれのitem入手しているかどうかを表示する
		public void SetBonusItem(int stageNo)
		{
			var info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
			//BonusItemは5つ目0から数えて見たindex=4
			var i = (int)TreasureBoxReward.Kind.Num;


			//スペシャルボックス判定
			if (SaveData.TestDropBox(stageNo, i))
			{
				SetItem(i, info.treasure_box_comp_item_category, info.treasure_box_comp_item_id);
				m_bonusText.SetActive(false);
			}
			else
			{
				// Without the bonus, the box sprite uses icon + 1 clamped to 1..4, zero-padded to
				// two digits; icon 0 gives "map_box_icon_01" and 5 or more gives
				// "map_box_icon_04".
				m_bonusItem.spriteName = String.Format("map_box_icon_{0:D2}", Mathf.Clamp(info.treasure_box_comp_box_icon + 1, 1, 4));
			}

		}

		/// <summary>
		/// 獲得アイテム設定
		
		/// </summary>
		/// <param name="itemHelper">Item helper.</param>
		/// <param name="iconNo">Icon no.</param>
		public void SetItemIcon(PrefabInstantiateHelper itemHelper, int iconNo)
        {
            // Each call instantiates the helper's prefab, then sets all sprites and the color from
            // the same icon number.
            itemHelper.Instantiate();
            var icon = itemHelper.PrefabInstance.GetComponent<ItemIcon>();
            icon.SetIcon(SaveData.GetIconSpriteName(iconNo), SaveData.GetIconFrameSpriteName(iconNo), SaveData.GetIconBGSpriteName(iconNo), SaveData.GetIconSpriteColor(iconNo));
            // Depths descend from the panel's depth so the four icon layers stack beneath one
            // another inside the popup.
            icon.SetDepth(m_panel.depth, m_panel.depth - 1, m_panel.depth - 2, m_panel.depth - 3);
            icon.SetDimensions(64, 64);
        }

		//アイテム入手しているかどうかを表示する
		/// <summary>
		/// 獲得アイテム設定
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="category">Category.</param>
		/// <param name="diverId">Diver identifier.</param>
		void SetItem(int index,int category, int diverId) {
			// Coin, item and gem rewards use the category value itself as the icon number. Diver
			// rewards hide the item icon slot and add a face icon instead. Other categories leave
			// the slot untouched.
			switch(category) {

				case (int)Category.COIN://コイン
				case (int)Category.ITEM:
				case (int)Category.GEM:
					SetItemIcon (m_itemHelpers [index], category);
					break;
				case (int)Category.DIVER:
					m_itemHelpers[index].gameObject.SetActive(false );
					SetItemDiver (index, SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId]);
					break;                
			}
		}
        void SetItemDiver(int index, DiversData.DiverData diver)
        {
            // The face icon prefab is added as a new child of the slot's get-item object and
            // filled from the diver's image, attribute, rarity and sub attribute.
            var icon = NGUITools.AddChild(m_getItems[index], m_faceIcon);
            var icon2 = icon.GetComponent<StageInfoFaceIcon>();
            icon2.SetDiverImage(diver.image_id );
            icon2.SetAttribute((ELEMENT)diver.attribution);
            icon2.SetRarity(diver.rarity);
            icon2.SetAttributeSub((ELEMENT)diver.attribution_sub);
        }

        public void SubstoryOff()
        {
            m_substory.SubstoryOff();
        }

        public void SetSubstory(int stageNo)
        {
            // The close button is passed along so the substory panel can close this popup through
            // the same handler.
            m_substory.SetStory(stageNo);
            m_substory.SetCloseButton(m_closeButton);
        }

        public StageInfoFriendRanking GetFriendRanking()
        {
            return m_ranking;
        }
    }
}
