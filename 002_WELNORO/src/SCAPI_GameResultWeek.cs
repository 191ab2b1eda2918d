/*
 * Sends a week-stage result with a hash value attached. Open serializes the inner score and strips
 * its spaces and line breaks. It then hashes that text with the server time string and md5Key
 * through MD5Hash with 5, stores the hash in cs2, and posts the re-serialized score with the time
 * string.
 */
using System.Security.Cryptography;
using LitJson;
using UnityEngine;

public class SCAPI_GameResultWeek : SCAPI_GameResult
{
    public override void Open()
    {
        specialStage = true;
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        string time = sc.ServerTime.ToString();
        string raw = JsonMapper.ToJson(SCAPI_GameResult.STAGE_SCORE.STAGE_SCORE);
        raw = raw.Replace(" ", string.Empty);
        raw = raw.Replace("\n", string.Empty);
        raw = raw.Replace("\r", string.Empty);
        SCAPI_GameResult.STAGE_SCORE.cs2 =
            SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(raw + time + md5Key, 5);
        // cs2 is set before this second serialization, so the hash travels inside EBP without
        // covering itself.
        SCAPI_GameResult.EBP = JsonMapper.ToJson(SCAPI_GameResult.STAGE_SCORE);
        sc.createConnectPost_SID_EBP(
            "/game/weekstage/result/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, 
            SCAPI_GameResult.EBP, time, null);
    }
}
