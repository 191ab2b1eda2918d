/*
 * Drives the ranking detail panel: its title, own-rank text, tips, group name, own diver icon and
 * a scrolling list of items. The overall and group tabs set a composite toggle bitmask, then call
 * SwitchRanking. When the requested list differs from the one the RankingDetail shows,
 * SwitchRanking swaps the depths of two panels and asks it to rebuild. SetDetail must have been
 * called before any tab click, and ScrollViewAreaReset relies on the size captured in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MenuSpecialRanking
{
	public class RankingDetailPanel : MonoBehaviour
	{

		/// <summary>
		/// Bit flags; several are OR-ed together into the toggle's bitMaskValue.
		/// </summary>
		public enum PanelKind
		{
			NONE         =0x00,
			WINDOW_LEFT  =0x01,
			PANEL_RIGHT  =0x02,
			FRAME_LEFT   =0x04,
			FRAME_RIGHT  =0x08,
			TAB_SYMBOL   =0x10,
		}

		[SerializeField]
		private UILabel title;
		[SerializeField]
		private UILabel myRank;
		[SerializeField]
		private UILabel tips;
		[SerializeField]
		private GameObject prefabDiverInfo;

		[SerializeField]
		private UIWidget listItemContainer;
		public UIScrollView ScrollView;
		public ButtonObject ButtonPastRanking;
		private ScrollViewController scrollViewController;
		public ScrollViewController ScrollViewController
		{
			// Looked up once on first access, then cached.
			get { return scrollViewController ?? (scrollViewController = ScrollView.gameObject.GetComponent<ScrollViewController>()); }
		}

		[SerializeField]
		private UICompositeToggle m_toggle;
		[SerializeField]
		private UICompositeToggle m_rightFrameToggle;
		[SerializeField]
		private UIWidget m_leftFrameWidget;
		[SerializeField]
		private UIPanel[] m_panels;
		[SerializeField]
		private UILabel m_tabLabel;
		[SerializeField]
		private UIWidget m_widget;

		[SerializeField]
		private GameObject m_groupName;
		[SerializeField]
		private UILabel m_groupLabel;
		[SerializeField]
		private GameObject m_groupEntryFinishedTxt;

		//Start時にリスト調整のためwidgetのサイズを取得
		private int m_width;
		private int m_height;

		/// <summary>
		/// Holds the items created by AddList in creation order, read back by the indexer.
		/// </summary>
		private List<GameObject> list = new List<GameObject>();

		private RankingDetail m_detail;


		public void Start()
		{
			// drawingDimensions holds left, bottom, right and top. The height is taken from
			// |bottom| and the width from twice |left|, e.g. left -300 and bottom -800 give 600 by
			// 800.
			Vector4 rect = m_widget.drawingDimensions;
			m_height = Math.Abs((int)rect.y);
			m_width = Math.Abs((int)rect.x*2);
		}

		public void SetTitle(string title)
		{
			this.title.text = title;
		}

		public void SetMyRank(int rank, bool isClear)
		{
			this.myRank.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "your_ranking");
			// A rank is shown only when it is positive and the stage is cleared; any other case
			// shows the not-joined text.
			if(rank > 0 && isClear)
			{
				this.myRank.text += string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), rank);
			}
			else
			{
				this.myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined");
			}
		}


		public void SetMyGroupRank(int rank, bool isEntry, bool isUnlocked)
		{
			this.myRank.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "your_ranking_group");
			// The order is: an unlocked positive rank first, then the still-calculating text for
			// an entry, otherwise not joined.
			if(isUnlocked  && 0<rank)
			{
				this.myRank.text += string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), rank);
			}
			else if(isEntry)
			{
				this.myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "group_ranking_calculate");
			}
			else
			{
				this.myRank.text += SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined");
			}
		}

		public void SetDiverID(int inventoryID)
		{
			// The inventory ID is mapped to a save index before reading the diver info. Each call
			// adds another icon under the fixed child path.
			int index = SaveData.DiverInventoryIDToIndex(inventoryID);
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
			GameObject pos = this.transform.Find("list/your_rank/faceicon_pos").gameObject;
			GameObject obj = NGUITools.AddChild(pos,prefabDiverInfo);
			// SendMessage invokes these methods by name on the new icon's components.
			obj.SendMessage("initWithDiverInfo",info);
			obj.SendMessage("setMiniMode");
		}

		public void SetTips(string tips)
		{
			this.tips.text = tips;
		}

		public GameObject AddList(GameObject prefab, int bias, Vector3 pos = new Vector3())
		{
			GameObject obj = NGUITools.AddChild(listItemContainer.gameObject, prefab);
			obj.transform.localPosition = pos;
			this.list.Add(obj);

			// The container is resized on every call to width 500 and height |pos.y| + bias. Items
			// are therefore expected to be added top to bottom; for example y -400 with bias 120
			// gives height 520.
			int lastY = Mathf.Abs((int)pos.y);
			listItemContainer.SetDimensions(500, lastY + bias);
			ScrollView.UpdateScrollbars(true);

			return obj;
		}


		public GameObject this[int index]
		{
			// The index follows AddList order; an index outside the list throws.
			get { return list[index]; }
		}


		public void SetDetail(RankingDetail detail)
		{
			m_detail = detail;
		}


		private void SwitchPanel()
		{
			// Swaps the depths of the first two panels, bringing the other list's panel to the
			// front.
			int tmp = m_panels[0].depth;
			m_panels[0].depth = m_panels[1].depth;
			m_panels[1].depth = tmp;
		}


		public void GroupRankingOff()
		{
			// The flags sum to 0x01 + 0x02 + 0x04 + 0x10 = 0x17. The left frame then takes the
			// colour of the second right-frame toggle entry.
			m_toggle.bitMaskValue = (int)(PanelKind.PANEL_RIGHT | PanelKind.TAB_SYMBOL | PanelKind.WINDOW_LEFT | PanelKind.FRAME_LEFT );
			m_leftFrameWidget.color = m_rightFrameToggle.toggleList[1].color;
		}

		//トグルボタンにて変更されているが、表示場所変更により手動で切り替え。
		public void SwitchRankingTabLabel(bool isOverall)
		{
			if(isOverall)
			{
				m_tabLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_overall");
			}
			else
			{
				m_tabLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_group");
			}
		}

		public void OnClick_Overall()
		{
			// Tab taps are ignored while the menu is moving; OnClick_Overall_Force skips this
			// check.
			if (Menu.MenuSubRoot.IsMoveMenu())
			{
				return;
			}

			// Assigning the bitmask replaces all other flags with FRAME_RIGHT alone.
			m_toggle.bitMaskValue = (int)(PanelKind.FRAME_RIGHT);
			SwitchRanking(true);
		}

		public void OnClick_Overall_Force()
		{
			m_toggle.bitMaskValue	= (int)(PanelKind.FRAME_RIGHT);
			SwitchRanking(true);
		}

		public void OnClick_Group()
		{
			if (Menu.MenuSubRoot.IsMoveMenu())
			{
				return;
			}

			m_toggle.bitMaskValue = (int)(PanelKind.FRAME_LEFT);
			SwitchRanking(false);
		}

		/// <summary>
		/// RebuildList toggles the detail between its two lists, so nothing changes when the tab of
		/// the list already shown is tapped.
		/// </summary>
		private void SwitchRanking(bool isOverall)
		{
			// The sound plays even when the tapped tab is already shown.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			if (m_detail.IsOverall == isOverall)
			{
				return;
			}
			// The panels are swapped before the rebuild so the new list is drawn on the front
			// panel.
			SwitchPanel();
			m_detail.RebuildList();
		}


		public void SetGroupNameEnable(bool isEnable)
		{
			m_groupName.SetActive(isEnable);
		}


		public void SetGroupName(string name)
		{
			m_groupLabel.text = name;
		}


		public void SetGroupEntryFinishedTxtEnable(bool isEnable)
		{
			m_groupEntryFinishedTxt.SetActive(isEnable);
		}

		public void ScrollViewAreaReset()
		{
			// Restores the widget to the size recorded in Start, so it must run after Start.
			m_widget.SetDimensions(m_width,m_height);
			ScrollView.ResetPosition();
		}
	}
}
