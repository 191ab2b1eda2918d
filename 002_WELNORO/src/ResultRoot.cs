/*
 * Runs the result screen as a sequence of full-screen panels loaded from Resources under the child
 * named result_sub_root. Start creates the shared background and title, plays their start triggers
 * and shows panel 0. ChangeResult then plays the end trigger on the current panel and hands
 * control to Update. Update waits 30 frames, swaps in the requested panel, and waits 30 more
 * before clearing the busy flag that IsMoveResult reports. Instance is only set in Start, so it is
 * null before that runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultRoot : MonoBehaviour
{
	public static ResultRoot Instance = null;

	/// <summary>
	/// Index of the panel currently shown; inResult sets it even for ids that create no panel.
	/// </summary>
	public int Tab;
	public int ChangeTab;
	void Awake(){
	}

	public GameObject ResultBG;
	public GameObject ResultTitle;

	public GameObject rootSub; 
	void Start(){
		Instance = this.gameObject.GetComponent<ResultRoot>();

		GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

		GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_bg") as GameObject);
		if (go != null) {
			ResultBG = go;
			// On 5:8 screens the backdrop is stretched horizontally by a factor times
			// RootViewController.fr, e.g. 1.12 when fr is 1, while its vertical scale stays 1.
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
		// Counted in Update calls, not seconds, so each half of the swap takes 30 frames whatever
		// the frame rate.
		moveWait = 30;
		moveTab = 1;
		bMove = true;
	}

	void Update(){
		// moveTab is the transition step: 1 waits out the end animation, 2 waits after the new
		// panel is created, and 0 is idle and resets ChangeTab to -1 and bMove to false on every
		// frame.
		switch( moveTab ){
		case 0:
			ChangeTab = -1;
			bMove = false;
			break;
		case 1:
			// Pre-decrement means a wait of 30 reaches zero on the 30th frame; the old panel is
			// destroyed before the new one is created, so ResultList never holds more than one
			// entry.
			if( (--moveWait ) <= 0 ){
				deleteResult();
				inResult( ChangeTab );
				moveWait = 30;
				moveTab ++;
			}
			break;
		case 2:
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
	/// <summary>
	/// True from ChangeResult until the step 2 countdown ends.
	/// </summary>
	public bool IsMoveResult()
	{
		return bMove ? true : false;
	}
	/// <summary>
	/// Holds the live panel; only index 0 is ever triggered or destroyed.
	/// </summary>
	public List<GameObject> ResultList = new List<GameObject>();
	void inResult( int tabID )
	{

		switch( tabID ){
		case 0:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;
			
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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

			GameObject loadObject = Resources.Load("result/result_megami") as GameObject;
			GameObject go = NGUITools.AddChild( rootSub, loadObject );
			// The megami panel gets no start trigger; its layer is copied from the prefab instead.
			MenuUtil.SetLayer( go, loadObject );
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.05f * RootViewController.fr, 1.0f );
			}
			break;
		}
		case 4:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_get_diver_root") as GameObject);
			
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			break;
		}
		case 6:
		{
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

			GameObject go;
			// Special time-attack and score stages load different prefabs but rename the instance
			// to the default score panel's clone name.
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
			GameObject rootSub = this.gameObject.transform.Find("result_sub_root").gameObject;

			GameObject go = NGUITools.AddChild(rootSub, Resources.Load("result/result_luck_gift") as GameObject);
			
			MenuUtil.SetTrigger(go, null , "start");
			ResultList.Add(go);
			if(RootViewController.aspect5x8){
				MenuUtil.Scale(go, "bg", 1.1f * RootViewController.fr, 1.0f );
			}
			break;
		}
		}
		// Ids outside 0 to 8 create nothing but still become the current Tab.
		this.Tab = tabID;
	}

	void outResult( int tabID )
	{
		// The switch takes no action for any id; only the first panel's end trigger is fired.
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
		// Only one panel is tracked at a time, so destroying the first entry and clearing the list
		// removes it completely.
		if( ResultList.Count>0 ) Destroy( ResultList[0] );
		ResultList.Clear();
	}
}
