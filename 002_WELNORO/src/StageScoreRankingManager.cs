/*
 * Tracks which map stages carry a score ranking or a stage-clear mission, and adds a marker prefab
 * under each stage's position object. A caller builds it with a map from stage id to position
 * object and then calls Update every frame. The state machine refreshes the ranking list from the
 * server if needed, builds the list, and clears the busy flag at its final state. IsBusy stays
 * true until then, and IsScoreRankingStage answers from the built list.
 */
using UnityEngine;
using System.Collections.Generic;
using static SCAPI_RankingList;


public class StageScoreRankingManager {

    /// <summary>
    /// One list entry. A ranking id of -1 marks a mission entry. obj is the added marker, or null
    /// when the stage has no position object.
    /// </summary>
    public class ScoreStageInfo {

        public long rankingID;
        public int stageId;
        public GameObject   obj;
    }
    public List<ScoreStageInfo> stage_lists = new List<ScoreStageInfo>();
     private int Seq = 0;
     /// <summary>
     /// Holds the caller's dictionary itself, so positions added to it later are seen when the list
     /// is built.
     /// </summary>
     private Dictionary<int, GameObject> posLists;
    GameObject  ranking_stage_mark;
    GameObject mission_todo_mark;

    private bool bBusy = true;

    public StageScoreRankingManager(Dictionary<int,GameObject> posList) {
        ranking_stage_mark = Resources.Load("map_root/national_rank_marker") as GameObject;
        mission_todo_mark = Resources.Load("map_root/mission_todo_marker") as GameObject;
        stage_lists.Clear();
        posLists = posList;

        bBusy = true;

    }


    /// <summary>
    /// States: 0 requests the ranking list if needed, 1 waits for the reply and builds the list,
    /// and 2 or later only clears the busy flag.
    /// </summary>
    public void Update() {

        switch( Seq ) {

        //---------------------------------------------------
        // サーバから、ランキング情報を取得
        //---------------------------------------------------
        case 0:
            {
                do {
                    // Without a server connection no list is built and the manager goes straight
                    // to its final state.
                    if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == false ) {
                        bBusy = false;
                        Seq = 2;
                        break;
                    }

                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true ) {
                        break;
                    }

                    long diff = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime( ServerClient.SEQ.RANKING_LIST );
                    // The list is fetched again only when the last ranking request is more than
                    // 180000 ServerTime units old; otherwise the held SCAPI_RankingList data is
                    // reused.
                    if( diff > 180000 ) {
                        SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.RANKING_LIST );
                    }

                    Seq ++;
                } while( false );
            }
            break;
        case 1:
            {
                do {
                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true ) {
                        break;
                    }

                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true ) {
                        Seq ++;
                    }

                    if( SCAPI_RankingList.Data == null ) {
                        break;
                    }
                    int STATUS = SCAPI_RankingList.Data.RESULT;
                    // A reply other than OK ends the sequence with no list built.
                    if( STATUS != (int)SCAPI.RESULT.OK ) {
                        Seq ++;
                        break;
                    }
                    setScoreStageList();
                    Seq ++;
                } while( false );
            }
            break;
        default:
                bBusy = false;
            break;
        }
    }

    /// <summary>
    /// Ranking entries are added first and mission entries after them, which IsScoreRankingStage
    /// relies on.
    /// </summary>
    private void setScoreStageList() {
        stage_lists.Clear();
        if (SCAPI_RankingList.Data != null) {
            foreach( _SCORE_RANKING_MASTER_DATA_LIST data in SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST ) {
                //---------------------------------------------------
                // 期間外チェック
                //---------------------------------------------------
                if( SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver( data.rankinStartAt ) == false )
                {
                    continue;
                }
                else if( SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver( data.rankinEndAt ) == false )
                {
                    ScoreStageInfo info = new ScoreStageInfo();
                    info.rankingID  = data.scoreRankingId;
                    info.stageId    = data.stageId;
                    if( posLists.ContainsKey( info.stageId ) ) {
                        GameObject obj_pos = posLists[info.stageId];
                        info.obj = NGUITools.AddChild( obj_pos, ranking_stage_mark );
                    }
                    stage_lists.Add( info );
                }
                else if( SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver( data.rankinEndAt ) == true )
                {
                    continue;
                }

            }
        }

        if( SCAPI_MissionList_Normal.Data.USER_MISSION_LIST != null ){
            foreach( MissionInfo data in SCAPI_MissionList_Normal.Data.USER_MISSION_LIST ) {
                if( data.missionKind == MissionInfo.Kind.StageCleared ) {
                    // Only missions on stages 2 to 998 get an entry. Stage 8 shows its own marker
                    // text and all others show the default one.
                    if( data.missionParam1 > 1 && data.missionParam1 < 999 ) {
                        ScoreStageInfo info = new ScoreStageInfo();
                        info.rankingID  = -1;
                        info.stageId    = data.missionParam1;
                        string name = "mission_todo_mark_01";
                        switch( info.stageId ) {
                        case 8:
                            name = "mission_todo_mark_stage8";
                            break;
                        }
                        if( posLists.ContainsKey( info.stageId ) ) {
                            GameObject obj_pos = posLists[info.stageId];
                            info.obj = NGUITools.AddChild( obj_pos, mission_todo_mark );
                            GameObject spr_obj = info.obj.transform.Find( "marker/open_txt" ).gameObject;
                            if( spr_obj != null ) {
                                UISprite spr = spr_obj.GetComponent<UISprite>();
                                spr.spriteName = name;
                            }
                        }
                        stage_lists.Add( info );
                     }
                }
            }

        }
    }

    public bool IsBusy() {
        return bBusy;
    }

    public bool IsScoreRankingStage( int stageId )
    {
        foreach(ScoreStageInfo info in stage_lists){
            // Ranking entries precede mission entries, so reaching the first id of -1 means no
            // ranking entry matched.
            if( info.rankingID < 0 ) {
                return false;
            }
            if( info.stageId == stageId ){
                return true;
            }
        }
        return false;
    }

}
