/*
 * Starts a special stage: it sets specialStage and posts the shared EBP body to the special stage
 * start path, with reply handling inherited from the plain start.
 */
using LitJson;
using UnityEngine;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class SCAPI_GameStartTerm : SCAPI_GameStart
{
    public override void Open()
    {
        specialStage = true;
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID_EBP("/game/specialstage/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
    }
}
