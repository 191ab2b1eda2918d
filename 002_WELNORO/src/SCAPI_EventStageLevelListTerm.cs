/*
 * Requests term stage grade data for the value in sc.currentStringParam by POST, and relies on the
 * base class Done to parse the reply.
 */
using LitJson;

public class SCAPI_EventStageLevelListTerm : SCAPI_EventStageLevelList_Base
{
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/game/specialstage/list/get/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam,
            null);
        SCAPI_EventStageLevelList_Base.Data.RESULT = 0;
    }
}
