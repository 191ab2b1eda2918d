/*
 * Drives one stage signboard on the rail map. Callers give it a stage id and a button callback,
 * then call either Enable or Disable. Enable shows the chosen signboard art, hides the shadow and
 * restores white text. It also crowns the sign with a laurel when the stage's friend high-score
 * rank from SCAPI_StageInfo is in the top three. Disable greys the stage number and may show a
 * substory mark; both paths look up the id from SetID, so SetID must come first.
 */
using UnityEngine;

namespace RailMap
{
	/// <summary>
	///RailMap看板用サムネイルクラス
	/// 各ステージ移動用オブジェクトにアタッチし使用する
	/// </summary>
	public class StageSymbol : MonoBehaviour
	{
		/// <summary>Y軸正方向に出っ張っているオブジェクト（ステージ移動済みの場合に表示する）</summary>
		[SerializeField]
		private GameObject m_staySignObject = null;
		/// <summary>影オブジェクト（解放時に非表示にする）</summary>
		[SerializeField]
		private GameObject m_shadowObject = null;
		/// <summary>看板オブジェクト</summary>
		[SerializeField]
		private GameObject[] m_attributionObjects = null;
		/// <summary>看板ボタン</summary>
		[SerializeField]
		private ButtonObject m_button = null;
		/// <summary>ステージNOラベル</summary>
		[SerializeField]
		private UILabel m_stageNo = null;
		/// <summary>ステージNOのWidget</summary>
		[SerializeField]
		private UIWidget m_stageNoWidget = null;
		/// <summary>ステージにかぶる月桂冠(LABO)</summary>
		[SerializeField]
		private UISprite m_laurelSprite = null;
		/// <summary>看板にプレイ可能ステージ出現があるかどうか示す印</summary>
		[SerializeField]
		private GameObject m_exclamationPoint = null;
		/// <summary>ステージNO</summary>
		private int m_id = 0;



		/// <summary>看板ID設定</summary>
		public void SetID(int stageNo)
		{
			m_id = stageNo;
		}

		/// <summary>看板ボタンにパラメータを設定</summary>
		public void SetButton(ButtonObject.callbackButton callback, int param)
		{
			m_button.callBack		= callback;
			m_button.callBackParam	= param;
		}

		/// <summary>看板をセピアフィルター状態に変更</summary>
		public void ToDisableColor()
		{
			// Only the stage-number widget is tinted to half grey; Enable sets it back to white.
			m_stageNoWidget.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}

		public void Enable(int attributonNo)
		{
			// An index at or beyond the array length shows no signboard art, but the rest of
			// Enable still runs.
			if (attributonNo < m_attributionObjects.Length)
			{
				// 看板オブジェクト表示
				m_attributionObjects[attributonNo].SetActive(true);
			}

			// 影オブジェクト非表示
			m_shadowObject.SetActive(false);

			// ステージ名フォントカラー変更
			m_stageNoWidget.color = new Color(1.0f,1.0f,1.0f, 1.0f);

			SetLaurel();
		}

		private void SetLaurel()
		{
			// ステージ情報受信が行われていない場合処理しない
			if( SCAPI_StageInfo.Data == null || SCAPI_StageInfo.Data.RESULT == -1 )
			{
				return;
			}
			var friendHighScoreRankingData = SCAPI_StageInfo.Data.FRIEND_HIGH_SCORE_RANKING_DATA;
			if ( 0 < friendHighScoreRankingData.Count)
			{
				var data =
					System.Linq.Enumerable.FirstOrDefault(friendHighScoreRankingData, _stage => _stage.stage_id == m_id);
				if (data != null)
				{
					// Only ranks 1 to 3 get a crown, e.g. rank 2 picks sprite Laurel_2; any other
					// rank leaves the sprite untouched.
					if (0 < data.ranking && data.ranking < 4)
					{
						m_laurelSprite.spriteName = string.Format("Laurel_{0}", data.ranking);
						m_laurelSprite.gameObject.SetActive(true);
					}
				}
			}


		}

		public void Disable()
		{
			// サブストーリー状態なら印を表示
			if(SaveData.Data.bTutorialEnd == true && SCAPI_StageInfo.HasSubstoryQuest(m_id) == true)
			{
				m_exclamationPoint.SetActive(true);
			}

			ToDisableColor();
		}

		public void SetStageText(string stageNo)
		{
			m_stageNo.text = stageNo;
		}

		public void SetTextColor(Color color)
		{
			m_stageNo.color = color;
		}

		public GameObject GetObject()
		{
			return m_staySignObject;
		}
	}
}
