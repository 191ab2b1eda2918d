/*
 * Keeps one instance alive across scenes that asks the server's version-check API whether the app
 * must update. When the result is -1, it shows a popup whose OK button returns to the title scene;
 * otherwise it runs the caller's callback. The API object is fetched from ServerClient on first
 * use and cached.
 */
using UnityEngine;

public class ForceUpdateCheck : SingletonMonoBehaviour<ForceUpdateCheck>
{
    [SerializeField]
    private GameObject prefabPopup;

    private SCAPI_Base versionCheckAPI;

    private SCAPI_Base VersionCheckAPI
    {
        get
        {
            return versionCheckAPI ?? (versionCheckAPI = ServerClient.Instance.APIs[ServerClient.SEQ.VERSION_CHECK]);
        }
    }

    private void Awake()
    {
        // A second copy destroys its own GameObject, so Instance stays the first one.
        if (this != ForceUpdateCheck.Instance)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
        else
        {
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        }
    }

    public void Request(System.Action callback = null)
    {
        this.VersionCheckAPI.Open();
        // Assigning OnSuccess replaces any earlier handler, so only the latest request's callback
        // runs; on -1 it is never called.
        this.VersionCheckAPI.OnSuccess = () =>
        {
            if (SCAPI_VersionCheck.RESULT == -1)
                this.OpenPopup();
            else if (callback != null)
                callback();
        };
    }

    public void OpenPopup()
    {
        GameObject gameObject = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), this.prefabPopup);
        if (gameObject == null)
            return;
        MessageData instance = SingletonMonoBehaviour<MessageData>.Instance;
        MenuUtil.LabelText(gameObject, "pos/txt", instance.Get("menu", "sc_update_f"), false);
        MenuUtil.LabelText(gameObject, "pos/title_txt", instance.Get("menu", "sc_patch_update"), false);
        MenuUtil.SetBool(gameObject, null, "switch", true);
        ButtonObject component = gameObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        component.callBack = (_1, _2) =>
        {
            // Hides the popup through its switch flag, destroys it after a delay of 10, and loads
            // MpTitle.
            MenuUtil.SetBool(gameObject, null, "switch", false);
            MenuUtil.DestroyObject(gameObject, 10);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", true);
        };
    }
}
