/*
 * Keeps one persistent object that bridges to Android Java plugins. On start it creates a utility
 * object and asks a registrar plugin for a stored registration id, or requests one in the
 * background if none exists. OnRegister stores an id that arrives later.
 */
using UnityEngine;
using System.Security.Cryptography;


public class AndroidUtilManager : SingletonMonoBehaviour<AndroidUtilManager>
{
	private AndroidJavaObject unityUtil;
	public static bool bRegist = false;
	public static string regID = string.Empty;

    void Awake()
    {
		// Any later duplicate destroys itself, so only the first instance survives scene loads.
		if ( this != AndroidUtilManager.Instance ) {
			Destroy (this.gameObject);
			return;
		} else {
			DontDestroyOnLoad(this.gameObject);
		}
    }

	// Use this for initialization
	void Start () {
		unityUtil = new AndroidJavaObject("com.meldalia.unityutil.UnityUtil");

		using (AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject currentActivity = javaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.meldalia.unityutil.GcmRegistrar"))
		{
			pluginClass.CallStatic("Init", name);//name : obj name
			pluginClass.CallStatic("clearCache", context);
			
			string reg_id       = pluginClass.CallStatic<string>("getRegistrationId", context);
			// A null or empty id counts as unregistered.
			if( !string.IsNullOrEmpty(reg_id) ){
				regID = reg_id;
				bRegist = true;
			}else{
				pluginClass.CallStatic("registerInBackground", context);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnRegister(string registerId)
	{
		regID = registerId;
		bRegist = true;
	}

	public string getReisterID()
	{
		// Returns empty until bRegist is set, even if regID holds a value.
		if (bRegist)
			return regID;
		else
			return string.Empty;
	}

	public bool isReisterID()
	{
		return bRegist;
	}

	public long InfoAvailable()
	{
		// Returns 0 before Start has created the Java object.
		if (unityUtil == null)
			return 0;
		long l = unityUtil.Call<long>("InfoAvailable");
		return l;
	}

}
