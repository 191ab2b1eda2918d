/*
 * Drives the marker at the end of the rail map. It sizes itself for the screen and decides from
 * save and profile data whether the end counts as cleared. It places itself relative to the stages
 * below and plays an opening animation whose end hands control back through a stored callback.
 * LastStageRelease must run before the animation event reaches AnimationEndCallback, because the
 * callback is stored there.
 */
using UnityEngine;

namespace RailMap {
	public class RailMapEnd : MonoBehaviour {
		[SerializeField] Transform m_transform;
		[SerializeField] UIWidget m_widget;
		[SerializeField] BoxCollider m_collider;


		[SerializeField] Animator m_animator;
		System.Action m_callback;
		[SerializeField] UICompositeToggle m_toggle;
		[SerializeField] TweenScale[] m_tweens;
		[SerializeField] GameObject m_tapText;

		public void SetAreaData() {
			// On the 5x8 aspect the width becomes fw and the height is scaled by br. The collider
			// gets the same size so taps match the drawn area.
			if (RootViewController.aspect5x8) {
				var h = (int)(m_widget.height * RootViewController.br);
				m_widget.SetDimensions(RootViewController.fw, h);
				m_collider.size = new Vector2(RootViewController.fw, h);
			}

			var isClear = false;
            var _as = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
            // When area 13 exists, clearing the last entry of its stage list decides the result;
            // otherwise the whole-map check decides. Each case starts a different tween.
            if (_as.ContainsKey(13) ) {
                var area = _as[13];
                var lastStage = area.stageList[area.stageList.Count - 1].StageNo;

                if (SaveData.IsClearStage(lastStage )) {
                    isClear = true;
                    m_toggle.booleanValue = false;
                    m_tweens[1].enabled = true;
                }
			}else{
				isClear = IsStageAllClear();
				if (isClear) m_tweens[0].enabled = true;
			}

			m_tapText.SetActive(isClear);
		}

		/// <summary>
		/// Puts the centre half a widget above baseY + height; e.g. baseY 100, height 40 and widget
		/// height 60 give y 170, where SetLastPosition gives 110.
		/// </summary>
		public void SetPosition(float baseY,int height, float scale) {
			m_transform.localPosition = new Vector2(0,baseY+height+m_widget.height/2);
		}

		public void SetLastPosition(float baseY, int height, float scale) {
			m_transform.localPosition = new Vector2(0, baseY + height - m_widget.height / 2);
		}

		public void LastStageRelease(System.Action callback)
		{
			m_animator.Play("map_root_end_open");
			m_callback = callback;
		}

		//アニメーションの最後にイベントでよんでいます
		public void AnimationEndCallback(){
			m_callback();
		}
		
        private bool IsStageAllClear()
        {
            int num = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count;
			// True when the profile's cleared count reaches the number of stages, or when the
			// global all-clear flag is set.
			return SCAPI_UserProfile.Data.USER_PROFILE.stage_clear >= num || SingletonMonoBehaviour<GlobalParamObject>.Instance.IsAllStageClear;
        }

		public void WebViewOpen(){
			Menu.MenuSubRoot.OpenPopup(12,SCAPI_Config.Data.GAME_CONFIG.webview_url_comming_soon, true);
		}
	}
}
