/*
 * Works like the term request but sends a GET on the week stage path; both write to the base
 * class's shared static Data.
 */
using LitJson;

public class SCAPI_EventStageLevelListWeek : SCAPI_EventStageLevelList_Base
{
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet("/game/weekstage/list/get/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
        SCAPI_EventStageLevelList_Base.Data.RESULT = 0;
    }
}
