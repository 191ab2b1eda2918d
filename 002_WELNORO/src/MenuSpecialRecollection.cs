/*
 * Builds the special-event recollection screen: a scroll list of replay buttons for an event's
 * opening and its stage scenarios, plus a character illustration chosen at random. SetEventData
 * must run before Start, because Start reads the stored event info. Without that info, Start only
 * wires the back button (if a root is set) and returns. Each button replays its stage through
 * EventManager only when the stage has been cleared. Before the replay it records the return
 * target and raises the static isBackRecollections flag, which Awake clears.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スペシャル回想メニュー.
/// </summary>
public class MenuSpecialRecollection : MonoBehaviour
{
	/// <summary>
	/// 回想でTOP画面まで戻るかどうか.
	/// </summary>
	public static bool isBackRecollections { get; set; }

	/// <summary>メニュー画面. </summary>
	[SerializeField]
	private GameObject	m_screen	= null;
	/// <summary>リソース画像格納先. </summary>
	[SerializeField]
	private GameObject	m_scrollObject	= null;
	/// <summary>スクロール. </summary>
	[SerializeField]
	private UIScrollView	m_scrollView	= null;
	/// <summary>キャラクター格納先. </summary>
	[SerializeField]
	private GameObject	m_character	= null;
	/// <summary>リソース画像. </summary>
	[SerializeField]
	private UIWidget	m_buttonWidget	= null;
	/// <summary>ストーリー再生用ボタン. </summary>
	[SerializeField]
	private GameObject	m_sroryButton	= null;
	/// <summary>オープニング再生用ボタン. </summary>
	[SerializeField]
	private GameObject	m_openingButton	= null;
	/// <summary>バックボタン. </summary>
	[SerializeField]
	private ButtonObject m_backButton	= null;
	/// <summary>スペシャルクエスト親クラス. </summary>
	private MenuSpecialRoot m_specialRoot	= null;

	/// <summary>イベント情報. </summary>
	private MenuSpecialRoot.EventInfo	m_info			= null;
	/// <summary>イベント難易度. </summary>
	private TermStageType				m_termStageType	= TermStageType.Normal;
	/// <summary>期間限定イベントステータス. </summary>
	private StageType					m_stageType		= StageType.Term;
	/// <summary>サブタイトル. </summary>
	[SerializeField]
	private UILabel m_subtitleLabel	= null;
	/// <summary>サブタイトル. </summary>
	[SerializeField]
	private UILabel m_subjectLabel	= null;

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// Static flag, reset each time this screen is created.
		isBackRecollections = false;
	}

	/// <summary>
	/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	/// </summary>
	void Start()
	{
		// Only set through SetEventData; the back button then hands control to the root's
		// RecollectionCallback.
		if(m_specialRoot != null)
		{
			m_backButton.callBack = (dummy1, dummy2)=>{ m_specialRoot.RecollectionCallback(); };
			m_backButton.enableBack();
		}

		// イベント情報が格納されていなければ無視
		if(m_info == null){ return; }

		// 対象のイベント情報を取得.
		m_subtitleLabel.text	= m_info.master.title;
		m_subjectLabel.text		= m_info.master.sub_title;

		List<int> haveItems	= new List<int>();
		// Gathers scenario diver IDs from every level; levels with null or empty lists add
		// nothing.
		foreach(MenuSpecialRoot.EventStageLevelData levelData in m_info.levels)
		{
			if(levelData.scenario_divers != null && 0 < levelData.scenario_divers.Count)
			{
				haveItems.AddRange(levelData.scenario_divers);
			}
		}

		// Duplicates are removed so each diver has an equal chance in the pick.
		int[] removedItems	= haveItems.Distinct().ToArray();
		// ダイバーIDが入っていれば、ランダムで取得
		int diverId	= (0 < removedItems.Length)? removedItems[Random.Range(0, removedItems.Length)] : 1;
		// Four-digit padded name, e.g. ID 25 loads "chB_0025".
		MenuUtil.TextureASync(m_character, "character_image", string.Format("chB_{0:D4}", diverId), null);

		int pos				= 0;
		// 現時点でオープニングがあったら表示
		if(m_info.master.opening_flag == true)
		{
			// The opening button uses the event id as its stage ID, always counts as cleared, and
			// takes its labels from levels[0].
			CreateButton(m_openingButton, m_info.master.id, pos, true);
			pos++;
		}
		// Levels are added last to first, so the final level sits at the top, just under the
		// opening.
		for(int i = m_info.levels.Count - 1; 0 <= i; --i)
		{
			CreateButton(m_sroryButton, m_info.levels[i].stage_id, pos, 0 < m_info.levels[i].clearCount, i);
			pos++;
		}
		// Called after every button is added so the scroll starts at the top.
		m_scrollView.ResetPosition();
	}

	/// <summary>
	/// イベントデータを設定.
	/// </summary>
	public void SetEventData(MenuSpecialRoot specialRoot, MenuSpecialRoot.EventInfo info, StageType type,
							 TermStageType termType = TermStageType.Normal)
	{
		m_specialRoot	= specialRoot;
		m_info			= info;
		m_stageType		= type;
		m_termStageType	= termType;
	}

	/// <summary>
	/// ボタンの生成.
	/// </summary>
	private void CreateButton(GameObject buttonMaterial, int stageId, int count, bool isClear, int index = 0)
	{
		GameObject button = NGUITools.AddChild(m_scrollObject, buttonMaterial);
		// Rows are spaced by widget height plus 30, e.g. height 100 puts row 2 at y = -260, x 115.
		button.transform.localPosition	= new Vector3(115.0f, count * -(m_buttonWidget.localSize.y + 30.0f), 0.0f);
		RecollectionParts parts = button.GetComponent<RecollectionParts>();
		// Without RecollectionParts the button stays but gets no callback or text.
		if(parts == null){ return; }
		if(parts.m_button != null)
		{
			parts.m_button.callBack = (dummy1, dummy2)
			=>{
				// Captures isClear and stageId for this button; an uncleared stage only plays the
				// NG sound.
				if(isClear == true)
				{
					GlobalParamObject	globalParam	= SingletonMonoBehaviour<GlobalParamObject>.Instance;
					EventManager		eventManager= SingletonMonoBehaviour<EventManager>.Instance;

					// クリア条件収集処理
					globalParam.SetReturnTargetQuest(m_info.master.id, stageId, m_stageType, m_termStageType);
					globalParam.isEventRecollectionFlag	= true;
					isBackRecollections					= true;

					// Reserves the clear trigger, then starts the "dive_special" event for this
					// stage.
					eventManager.reserveClearTrigger = "clear_special_stg";
					eventManager.Start("dive_special", stageId);

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			};
		}
		if(parts.m_title != null)
		{
			// Title and description come from the level at index, not from stageId.
			parts.m_title.text	= m_info.levels[index].scenario_title;
		}
		if(parts.m_description != null)
		{
			parts.m_description.text = m_info.levels[index].scenario_description;
		}
	}
} // MenuSpecialRecollection.
