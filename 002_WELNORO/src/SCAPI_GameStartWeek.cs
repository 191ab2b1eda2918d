/*
 * Starts a week stage: it sets specialStage and posts the shared EBP body to the week stage start
 * path, with reply handling inherited from the plain start.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GameStartWeek : SCAPI_GameStart
{
    public override void Open()
    {
        specialStage = true;
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID_EBP("/game/weekstage/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
    }
}
