/*
 * Drives the same panel sequence as ResultRoot, but hosts everything under the child named
 * result_sub_root_ex and publishes itself through its own static Instance. Start builds the
 * background and title, triggers them in and opens panel 0. A later ChangeResult fades the current
 * panel out; Update replaces it after 30 frames and reports idle 30 frames later. IsMoveResult
 * stays true through the whole swap, so callers wait on it before asking for another panel.
 */
using UnityEngine;

/// <summary>
/// UI遷移するたびにまとめて子として生成してた UIの遷移クラス
/// </summary>
public class ResultRoot_Ex : MonoBehaviour
{
	public static ResultRoot_Ex Instance = null;

	/// <summary>
	/// Current panel id; set at the end of inResult whether or not the id matched a case.
	/// </summary>
	public int Tab;
	public int ChangeTab;
	void Awake(){
	}

	public GameObject ResultBG;
	public GameObject ResultTitle;

	public GameObject rootSub; 
	void Start(){
		Instance = this.gameObject.GetComponent<ResultRoot_Ex>();

		GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

		GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_bg") as GameObject);
		if (go != null) {
			ResultBG = go;
			// The 5:8 adjustment widens the blurred backdrop, e.g. to 1.12 horizontally when fr is
			// 1, and sizes both plain backgrounds to RootViewController.fw by fh.
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg_black_blar", 1.12f * RootViewController.fr, 1.0f );
				MenuUtil.WidgetSize(go, "bg_black", RootViewController.fw, RootViewController.fh);
				MenuUtil.WidgetSize(go, "bg_Texture", RootViewController.fw, RootViewController.fh);
			}
		}

		go = NGUITools.AddChild(rootSub, Resources.Load("result/result_title") as GameObject);
		if( go != null ){
			ResultTitle = go;
			if(RootViewController.aspect5x8){
				// The title is positioned with 0 and RootViewController.lx, then scaled by the
				// same factor on both axes.
				MenuUtil.Position(go, null, 0.0f , RootViewController.lx );
				MenuUtil.Scale(go, null , 1.12f * RootViewController.fr, 1.12f * RootViewController.fr );
			}
		}

		DispBG( true );
		DispTitle( true );

		inResult( 0 );
	}

	int moveWait;
	int moveTab;
	public void ChangeResult( int tabID )
	{
		outResult ( this.Tab );
		this.ChangeTab = tabID;
		// Starts step 1 with 30 frames queued; calling again mid-swap restarts the countdown from
		// step 1.
		moveWait = 30;
		moveTab = 1;
		bMove = true;
	}

	void Update(){
		switch( moveTab ){
		case 0:
			// Idle state runs every frame, so ChangeTab reads -1 except while a swap is in
			// progress.
			ChangeTab = -1;
			bMove = false;
			break;
		case 1:
			// After the 30th decrement the old panel is destroyed and the target panel is created,
			// so the two never coexist in ResultList.
			if( (--moveWait ) <= 0 ){
				deleteResult();
				inResult( ChangeTab );
				moveWait = 30;
				moveTab ++;
			}
			break;
		case 2:
			// Second 30-frame wait; only after it does IsMoveResult return false.
			if( (--moveWait) <= 0 ){
				moveWait = 0;
				moveTab = 0;
				bMove = false;
			}
			break;
		}
	}

	public void DispBG( bool sw)
	{
		MenuUtil.SetTrigger(ResultBG, null , sw ? "start" : "end" );
	}
	public void DispTitle( bool sw)
	{
		MenuUtil.SetTrigger(ResultTitle, null , sw ? "start" : "end" );
	}


	bool	bMove;
	public bool IsMoveResult()
	{
		return bMove ? true : false;
	}
	/// <summary>
	/// Only ever holds the panel currently on screen.
	/// </summary>
	public System.Collections.Generic.List<GameObject> ResultList = new System.Collections.Generic.List<GameObject>();
	void inResult( int tabID )
	{

		// Each case loads its prefab, fires its start trigger and records it. Under 5:8 the named
		// background child is widened by a per-panel factor between 1.02 and 1.12.
		switch( tabID ){
		case 0:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_report") as GameObject);

			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "report_bg", 1.12f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 1:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_diver_lv") as GameObject);
		
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.12f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 2:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;
			
			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_friend_demand") as GameObject);
			
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "deco_bg", 1.02f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 3:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject loadObject = Resources.Load("result/result_megami") as GameObject;
			GameObject go = NGUITools.AddChild( rootSub, loadObject );
			// Unlike the other panels, this one copies the prefab's layer and gets no start
			// trigger.
			MenuUtil.SetLayer( go, loadObject );
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.05f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 4:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go = NGUITools.AddChild( rootSub, Resources.Load("result/result_gift") as GameObject );

			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.1f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 5:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			// No 5:8 scaling is applied to this panel.
			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_get_diver_root") as GameObject);
			
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			break;
		}
		case 6:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_complete") as GameObject);

			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.1f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 7:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go;
			// The special stage type picks among three score prefabs; the two special ones are
			// renamed to the default panel's clone name.
			if (GlobalParamObject.Instance.SpecialStageType == (int)SCAPI_StageInfo.DATA._SPECIAL_BOSS_INFO.SSTYPE.TIME) {
				// タイムアタック
				go = NGUITools.AddChild(rootSub, Resources.Load("result/result_score_ranking") as GameObject);
				go.name = "result_score(Clone)";
			} else if (GlobalParamObject.Instance.SpecialStageType == (int)SCAPI_StageInfo.DATA._SPECIAL_BOSS_INFO.SSTYPE.SCORE){
				// スコア争い
				go = NGUITools.AddChild(rootSub, Resources.Load("result_ranking_reward") as GameObject);
				go.name = "result_score(Clone)";
			}
			else {
				go = NGUITools.AddChild(rootSub, Resources.Load("result/result_score") as GameObject);
			}

			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.1f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 8:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root_ex").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_luck_gift") as GameObject);
			
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.1f * RootViewController.fr, 1.0f );
			}
			break;
		}
		}
		this.Tab = tabID;
	}

	void outResult( int tabID )
	{
		// Every case falls through to an empty break, so the id has no effect.
		switch( tabID ){
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
			break;
		}

		if (ResultList.Count > 0) {
			MenuUtil.SetTrigger (ResultList [0], null, "end");
		}
	}
	void deleteResult()
	{
		// Destroying index 0 covers the single tracked panel; Clear then drops the reference.
		if( ResultList.Count>0 ) Destroy( ResultList[0] );
		ResultList.Clear();
	}
}
