/// <summary>
/// Starts a substory stage: it sets specialStage and posts the shared EBP to the substory start
/// path, reusing the inherited reply handling.
/// </summary>
public class SCAPI_GameStartSubstory : SCAPI_GameStart
{
    public override void Open()
    {
        specialStage = true;
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID_EBP("/game/substory/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" +
                                     sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
    }
}
