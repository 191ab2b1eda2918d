/*
 * Keeps the game's downloaded asset data: it picks a storage directory, downloads the patch zip
 * archives that ServerClient lists, extracts them, records each finished patch name in SaveData,
 * and loads sprites, textures, audio and encrypted text from the bundles stored there. The public
 * download methods only fill downloadFileList. Update sees the queue on a later frame and starts
 * the DownloadZip coroutine, which handles one archive at a time. Progress and IsLoading read the
 * state that coroutine shares: curWWW, zipExtract, DownloadNum and DownloadedNum. Update also acts
 * on the retry and I/O-error flags, and the I/O-error flag sends the player back to the title
 * scene.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;

public class AssetFileManager : SingletonMonoBehaviour<AssetFileManager> {
	/// <summary>
	/// A request to load one asset from the bundle file at url and put it on the UITexture of
	/// replaceObject, or on its child at path replaceTag; Load applies only type "texture".
	/// </summary>
	public class FileInfo {
		public string				type	 		= null;
		public string				url				= null;
		public string				name			= null;
		public string				replaceTag		= null;
		public GameObject			replaceObject	= null;
	}
	
	[System.Serializable]
	public class DownFileInfo {
		public string				url				= null;
		public string				name			= null;
		public bool					tutorialFlag	= false;
	}
	
	[SerializeField]
	[HideInInspector]
	public List<FileInfo>			loadFileList = new List<FileInfo> ();
	/// <summary>
	/// Filled by the DownloadFile overloads, drained by DownloadZip and emptied by
	/// popup_file_error.
	/// </summary>
	public List<DownFileInfo> downloadFileList = new List<DownFileInfo> ();
	
	/// <summary>
	/// CheckTimeout restarts its clock whenever progress grows, so this is ten seconds without
	/// progress, not ten seconds in total.
	/// </summary>
	readonly float Timeout = 10f;	//サーバからの返答が来るまでにかかるタイムアウトの時間
	
	public bool UseAssetBundle = true;					// アセットバンドルを使用する場合は必ずtrueをセットしてください
	bool		loadASync		= true;
	FileInfo	currentFile		= null;
	DownFileInfo currentDownFile= null;
	WWW			curWWW			= null;
	/// <summary>
	/// Set by CheckTimeout, and in DownloadZip it also means "error popup still open" until the OK
	/// button clears it.
	/// </summary>
	bool		curWWW_timeout 	= false;
	bool		zipExtract		= false;
	float		zipProgress		= 0f;
	/// <summary>
	/// When set, Update deletes retryDownloadFile and rebuilds the whole download queue from the
	/// server list.
	/// </summary>
	bool		retryDownload	= false;
	string		retryDownloadFile	= null;
	/// <summary>
	/// Set by the OK button of the file error popup; Update then clears FirstConnected and returns
	/// to "MpTitle".
	/// </summary>
	bool		fileIO_Error	= false;
	/// <summary>
	/// While true, network errors are retried silently instead of showing a popup.
	/// </summary>
	bool		backGroundDownload = false;
	string		targetSuffix	= null;
	
	[SerializeField] private UnZipThreadManager UnZipThreadMan = null;
	
	[SerializeField]
	[HideInInspector]
	public bool AssetBundleReady = false;
	
	[SerializeField]
	[HideInInspector]
	public int DownloadNum = 0;
	
	[SerializeField]
	[HideInInspector]
	public int DownloadedNum = 0;
	
	
	/// <summary>
	/// Override set by UseInternal or UseExternal; while null or empty, GetStoragePath() resolves
	/// the path again on every call.
	/// </summary>
	static string _storagePath = null;
	
	public static string assetBundlePath{
		get {
			return "/dldata";
		}
	}

	public static string tutorialPath{
		get {
			return "/Tutorial";
		}
	}

	public static string oldAssetBundlePath{
		get {
			return "/AssetBundles";
		}
	}

	public static string GetStoragePath() {
		return string.IsNullOrEmpty(_storagePath) ? GetStoragePath(assetBundlePath) : _storagePath;
	}

	/// <summary>
	/// Resolves the internal path, and if a copy at a different external location also exists,
	/// keeps one and deletes the other. The external copy wins if it has more top-level files or a
	/// later write time, and then the internal one is deleted. For example, internal 3 files and
	/// external 5 files returns the external path. Otherwise the external copy is deleted.
	/// </summary>
	public static string GetStoragePath(string dlPath) {
		string storagePath = ApplicationPath.PersistentPathPreferInternal(dlPath);
		var externalFilesDir = ApplicationPath.externalFilesDir;
		var externalAssetBundlePath = new DirectoryInfo(externalFilesDir + "/" + dlPath);
		var internalAssetBundlePath = new DirectoryInfo(storagePath);
		if(externalAssetBundlePath.FullName != internalAssetBundlePath.FullName && externalAssetBundlePath.Exists) {
			if(internalAssetBundlePath.GetFiles().Length < externalAssetBundlePath.GetFiles().Length
				|| internalAssetBundlePath.LastWriteTime < externalAssetBundlePath.LastWriteTime) {
				storagePath = externalAssetBundlePath.FullName;
				Directory.Delete(internalAssetBundlePath.FullName, true);
			}
			else {
				Directory.Delete(externalAssetBundlePath.FullName, true);
			}
		}
		return storagePath;
	}
	
	// インスタンスの生成
	void	Awake() {
		// Any second instance is destroyed, so one manager survives scene loads.
		if (this != SingletonMonoBehaviour<AssetFileManager>.Instance) {
			Destroy (this.gameObject);
			return;
		}
		
		DontDestroyOnLoad(this.gameObject);

		targetSuffix = "android" ;

		// Forced to true whatever the inspector says, so AssetBundleReady starts false until
		// DownloadZip finishes a queue.
		UseAssetBundle = true;
		
		if(UseAssetBundle){
			AssetBundleReady = false;
		}else{
			AssetBundleReady = true;
		}
		
	}

	// Use this for initialization
	void Start () {
		if(!UseAssetBundle) return;

		// If the legacy AssetBundles or Tutorial directories existed, they are removed and the
		// patch list is cleared so every patch is downloaded again.
		bool foundOldData = false;
		if(Directory.Exists(GetStoragePath(oldAssetBundlePath))) {
			Directory.Delete(GetStoragePath(oldAssetBundlePath), true);
			foundOldData = true;
		}
		if(Directory.Exists(GetStoragePath(tutorialPath))) {
			Directory.Delete(GetStoragePath(tutorialPath), true);
			foundOldData = true;
		}
		if(foundOldData) {
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}
		// A newly created dldata directory holds nothing, so the recorded patch list is cleared to
		// match it.
		if(!Directory.Exists(GetStoragePath(assetBundlePath))) {
			Directory.CreateDirectory(GetStoragePath(assetBundlePath));
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}
		// With no patches recorded, any scene other than title, logo or debug option sends the
		// player to the title, where downloading can start.
		if(Application.loadedLevelName != "MpTitle"
			&& Application.loadedLevelName != "MpLogo"
			&& Application.loadedLevelName != "MpDebugOption"
			&& SaveData.Data.patchFileList.Count <= 0) {
			Application.LoadLevel ("MpTitle");
		}
	}

	/// <summary>
	/// Removes dldata under both the internal and the external directory, recreates it empty and
	/// clears the patch list.
	/// </summary>
	public void DeleteData() {
		string filesDir = ApplicationPath.filesDir;
		if(!string.IsNullOrEmpty(filesDir)
			&& Directory.Exists(filesDir + assetBundlePath)) {
			Directory.Delete(filesDir + assetBundlePath, true);
		}
		string externalFilesDir = ApplicationPath.externalFilesDir;
		if(!string.IsNullOrEmpty(externalFilesDir)
			&& Directory.Exists(externalFilesDir + assetBundlePath)) {
			Directory.Delete(externalFilesDir + assetBundlePath, true);
		}
		// Empty makes GetStoragePath() fall back to resolving the default dldata path.
		_storagePath = string.Empty;

		if(Directory.Exists(GetStoragePath())) {
			Directory.Delete(GetStoragePath(), true);
		}
		Directory.CreateDirectory(GetStoragePath());
		
		SaveData.Data.patchFileList.Clear();
		SaveData.Save();
		UseAssetBundle = true;
		
		if(UseAssetBundle){
			AssetBundleReady = false;
		}else{
			AssetBundleReady = true;
		}
	}
	
	public bool NeedDownloadFile() {
		if(!UseAssetBundle) return false;
		return SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0 ? true : false;
	}
	
	/// <summary>
	/// Resets all download state and queues every foreground server patch; it returns true if any
	/// were queued, and the transfer starts on a later Update.
	/// </summary>
	public bool DownloadFile() {
		if(!UseAssetBundle) return false;
		
		if (SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0) {
			//ファイル群DL開始
			zipExtract = false;
			zipProgress = 0f;
			retryDownload = false;
			retryDownloadFile = null;
			DownloadNum = 0;
			DownloadedNum = 0;
			backGroundDownload = false;
			
			downloadFileList.Clear();
			foreach (DownloadPatchFile dlFile in SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles) {
				var name = dlFile.name;
				var address = dlFile.url;
				DownloadFile (address, name, dlFile.tutorialFlag);
				// Two steps per archive; see DownloadNum.
				DownloadNum += 2;
			}
			return true;
		}
		return false;
	}
	
	public bool CheckDownloadFile() {
		if(!UseAssetBundle) return false;
		
		if (SingletonMonoBehaviour<ServerClient>.Instance.DownloadPatchFiles.Count > 0) {
			return true;
		}
		return false;
	}	
	
	/// <summary>
	/// Same as DownloadFile but reads BackGroundDownloadPatchFiles and sets backGroundDownload, so
	/// network failures do not show popups.
	/// </summary>
	public bool BackGroundDownloadFile() {
		if(!UseAssetBundle) return false;
		
		if (SingletonMonoBehaviour<ServerClient>.Instance.BackGroundDownloadPatchFiles.Count > 0) {
			//ファイル群DL開始
			zipExtract = false;
			zipProgress = 0f;
			retryDownload = false;
			retryDownloadFile = null;
			DownloadNum = 0;
			DownloadedNum = 0;
			backGroundDownload = true;
			
			downloadFileList.Clear();
			foreach (DownloadPatchFile dlFile in SingletonMonoBehaviour<ServerClient>.Instance.BackGroundDownloadPatchFiles) {
				var name = dlFile.name;
				var address = dlFile.url;
				DownloadFile (address, name, dlFile.tutorialFlag);
				DownloadNum += 2;
			}
			return true;
		}
		return false;
	}	
	
	/// <summary>
	/// Only appends to the queue; nothing is fetched here.
	/// </summary>
	void DownloadFile(string url, string name, bool flag) {
		if(!UseAssetBundle) return;
		
		DownFileInfo info = new DownFileInfo();
		info.name = name;
		info.url = url;
		info.tutorialFlag = flag;
		downloadFileList.Add (info);
	}
	
	// Update is called once per frame
	void Update () {
		// A retry deletes the bad file and calls DownloadFile(), which rebuilds from the
		// foreground list and resets backGroundDownload to false. If the delete fails, an error
		// popup is shown instead.
		if (retryDownload) {
			retryDownload = false;
			currentDownFile = null;
			if (retryDownloadFile != null) {
				try {
					File.Delete (retryDownloadFile);
				}
				catch (System.Exception e) {
					Debug.LogError("Exception:" + e);
					popup_file_error();
					return;
				}
			}
			DownloadFile ();
		}
		// currentDownFile stops a second DownloadZip from starting; DownloadZip sets it before its
		// first yield, so the next frame already sees it.
		if (downloadFileList.Count > 0 && currentDownFile == null && !retryDownload) {
			StartCoroutine (DownloadZip ());
		}
		
		if (currentFile == null && loadFileList.Count > 0) {
			StartCoroutine (Load());
		}
		if (fileIO_Error) {
			fileIO_Error = false;
			SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpTitle", false);
		}
	}
	
	/// <summary>
	/// DownloadZip removes each archive from the queue before fetching it, so the counter check is
	/// what keeps this true while the last archive is still in progress.
	/// </summary>
	public bool IsLoading() {
		if (retryDownload) {
			return true;
		}
		if (loadFileList.Count > 0 || currentFile != null) {
			return true;
		}
		if (downloadFileList.Count > 0) {
			return true;
		}
		if (DownloadNum > 0 && DownloadedNum < DownloadNum) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the progress of the current file only, from 0 to 1, during extraction or transfer;
	/// overall progress comes from DownloadedNum and DownloadNum.
	/// </summary>
	public float Progress() {
		if (zipExtract) {
			return zipProgress;
		}
		if (curWWW == null) {
			return 0f;
		}
		return curWWW.progress;
	}
	
	/// <summary>
	/// Counts the archive's entries plus one; for example, 4 entries return 5. If the file cannot
	/// be opened or read, it flags a retry for zipPath and rethrows.
	/// </summary>
	int ZipFileTest(string zipPath) {
		int num = 1;
		FileStream fileStream = null;
		try {
			fileStream = new FileStream (zipPath, FileMode.Open, FileAccess.Read);
			}
		catch (System.Exception e) {
			Debug.LogError("Exception:" + e);
			if (fileStream != null) {
				fileStream.Close ();
			}
			retryDownload = true;
			retryDownloadFile = zipPath;
			throw;
		}
		try {
			ZipInputStream zipInputStream = new ZipInputStream (fileStream);
			while (zipInputStream.GetNextEntry () != null) {
				num++;
			}
			fileStream.Close ();
		}
		catch (System.Exception e) {
			Debug.LogError("Exception:" + e);
			fileStream.Close ();
			retryDownload = true;
			retryDownloadFile = zipPath;
			throw;
		}
		return num;
	}
	
	/// <summary>
	/// Yields each frame until the request is done or makes no progress for Timeout seconds. For
	/// example, progress that rises at 3s and then stalls times out at 13s.
	/// </summary>
	IEnumerator CheckTimeout() {
		float startTime = Time.time;
		float progress = 0f;
		curWWW_timeout = false;
		while (!curWWW_timeout && !curWWW.isDone) {			
			if (Timeout > 0 && Time.time - startTime >= Timeout) {
				curWWW_timeout = true;
				break;
			}

			if (progress < curWWW.progress) {
				startTime = Time.time;
				progress = curWWW.progress;
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Shows a one-button I/O error popup whose OK sets fileIO_Error, and abandons the whole
	/// download by clearing the queue and currentDownFile.
	/// </summary>
	void popup_file_error() {
		GameObject popup_error = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), Resources.Load ("menu/menu_common/common_popup_1btn_small") as GameObject);
		MenuUtil.SetLayer (popup_error, gameObject.layer);
		ButtonObject btn = popup_error.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
		btn.LockEnable = false;
		btn.callBack = (int idx, int param) => {
			fileIO_Error = true;
		};

		MenuUtil.LabelText(popup_error, "pos/title_txt", string.Empty, false);
		MenuUtil.LabelText(popup_error, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "af_error_io"), false);

		currentDownFile = null;
		retryDownload = false;
		downloadFileList.Clear ();
	}
	
	/// <summary>
	/// Handles archives in queue order, downloading and then extracting each before taking the
	/// next.
	/// </summary>
	IEnumerator DownloadZip () {
		bool isError;
		
		while (downloadFileList.Count > 0) {
			currentDownFile = downloadFileList [0];
			downloadFileList.Remove (currentDownFile);
			
			if (currentDownFile == null) {
				continue;
			}
			
			string outFolder = GetStoragePath ();
			curWWW = new WWW(currentDownFile.url);
			// Repeats until the request finishes without an error; a failed request is disposed
			// and recreated with the same URL, and a timeout without an error keeps waiting on the
			// same request.
			while (curWWW != null) {
				yield return StartCoroutine (CheckTimeout ());
				bool bError = string.IsNullOrEmpty (curWWW.error) ? false : true;
				if (curWWW_timeout || bError) {
					if (backGroundDownload) {
						curWWW_timeout = false;
					}
					else {
						GameObject popup_error = NGUITools.AddChild (GameObject.Find ("Panel_Center_Center"), Resources.Load ("menu/menu_common/common_popup_1btn_small") as GameObject);
						MenuUtil.SetLayer (popup_error, gameObject.layer);
						ButtonObject btn = popup_error.transform.Find ("pos/btn_ok").GetComponent<ButtonObject>();
						btn.LockEnable = false;
						btn.callBack = (int idx, int param) => {
							curWWW_timeout = false;
						};
						
						MenuUtil.LabelText(popup_error, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "sc_error_tt"), false);
						MenuUtil.LabelText(popup_error, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "sc_error_c"), false);
						MenuUtil.LabelText(popup_error, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "sc_error_r"), false);
						curWWW_timeout = true;
						// Without an error, this exits by itself if the transfer completes while
						// the popup is open; with an error, only the OK button ends it.
						while ((bError == false && !curWWW.isDone) || bError == true) {
							//Okボタン押下でcurWWW_timeoutがfalseになる
							if (curWWW_timeout == false) {
								break;
							}
							yield return new WaitForEndOfFrame ();
						}
						MenuUtil.SetBool(popup_error, null, "switch", false);
						MenuUtil.DestroyObject (popup_error, 10);
					}
				}
				if (curWWW.isDone == true && bError == false) {
					break;
				}
				if (bError == true) {
					curWWW.Dispose ();
					curWWW = new WWW (currentDownFile.url);
				}
			}
			// First of the two steps for this archive: the transfer is done.
			DownloadedNum++;

			if (!string.IsNullOrEmpty (curWWW.error)) {
				popup_file_error ();
				yield break;
			}
			zipExtract = true;
			zipProgress = 0f;
			isError = false;
			
			// The callback clears zipExtract and records whether extraction failed; the loop below
			// copies the progress into zipProgress each frame until then.
			UnZipThreadMan.Initialize(curWWW.bytes, outFolder, (bool bError) => {
				zipExtract = false;
				isError = bError;
			});
			while (zipExtract) {
				zipProgress = UnZipThreadMan.Progress;
				yield return null;
			}
			if (isError) {
				popup_file_error ();
				yield break;
			}
			// Records each patch name only once, and saves only when it is new.
			if (!SaveData.Data.patchFileList.Contains (currentDownFile.name)) {
				SaveData.Data.patchFileList.Add (currentDownFile.name);
				SaveData.Save ();
			}
			
			DownloadedNum++;
			
			curWWW.Dispose ();
			curWWW = null;
		}
		
		// With the queue empty, zeroing the counters lets IsLoading return false.
		AssetBundleReady = true;
		retryDownload = false;
		DownloadedNum = 0;
		DownloadNum = 0;
		currentDownFile = null;
		UnZipThreadMan.Clear ();
		backGroundDownload = false;
	}
	
	/// <summary>
	/// Handles one request per iteration, waiting a frame before each so the loading display can
	/// draw; unloading with false keeps the loaded texture alive after the bundle is released.
	/// </summary>
	IEnumerator Load () {
		while (loadFileList.Count > 0) {
			currentFile = loadFileList [0];
			loadFileList.Remove (currentFile);
			
			if (currentFile.replaceObject == null) {
				continue;
			}
			
			//ローディングを表示させるためにここでも1フレ待つ
			yield return new WaitForEndOfFrame();

			AssetBundle bundle = AssetBundle.LoadFromFile(currentFile.url);
			
			if (currentFile.type == "texture") {

				Texture texture = (Texture)bundle.LoadAsset(currentFile.name);
				bundle.Unload(false);
				
				if (currentFile.replaceObject != null) {
					UITexture tex = null;
					// replaceTag is a child path under replaceObject, not a GameObject tag.
					if (currentFile.replaceTag != null) {
						tex = currentFile.replaceObject.transform.Find(currentFile.replaceTag).GetComponent<UITexture>();
					}
					else {
						tex = currentFile.replaceObject.GetComponent<UITexture>();
					}
					if (tex != null) {
						tex.mainTexture = texture;
					}
				}
				
			}
			currentFile = null;
		}
		
		currentFile = null;
	}
	
	/// <summary>
	/// Opens "&lt;storage&gt;/&lt;filename&gt;.android.unity3d" and loads the asset named filename;
	/// rcPath and ext are not read, and it returns null if the bundle cannot be opened.
	/// </summary>
	public Sprite Sprite(string filename, string rcPath = null, string ext = ".png") {
		if(UseAssetBundle){
			
			string path = (GetStoragePath()) + "/" + filename + "." +targetSuffix+".unity3d" ;
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if(bundle == null){
				return null;
			}
			
			Sprite tex = (Sprite)bundle.LoadAsset(filename);
			bundle.Unload(false);
			return tex;
		}else{
			return null;
		}
		
	}	
	
	/// <summary>
	/// Uses an underscore instead: "bg" opens "&lt;storage&gt;/bg_android.unity3d".
	/// </summary>
	public Texture Texture(string filename, string rcPath = null, string ext = ".png") {
		if(UseAssetBundle){
			
			string path = (GetStoragePath()) + "/" + filename + "_" + targetSuffix + ".unity3d" ;
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if(bundle == null){
				return null;
			}
			
			Texture tex = (Texture)bundle.LoadAsset(filename);
			bundle.Unload(false);

			return tex;
			
		}else{
			return null;
		}
		
	}
	
	/// <summary>
	/// Same bundle naming as Texture; if the child at tag is missing, nothing is assigned.
	/// </summary>
	public void Texture(GameObject obj, string tag, string filename, string rcPath = null) {
		
		if(UseAssetBundle){
			
			string path =  (GetStoragePath()) + "/" + filename + "_" + targetSuffix + ".unity3d" ;
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if(bundle == null){
				return;
			}
			
			Texture texture = (Texture)bundle.LoadAsset(filename);
			bundle.Unload(false);
			
			if (obj != null) {
				UITexture  tex = null ;
				if (tag != null) {
					Transform texTransform = obj.transform.Find (tag);
					if (texTransform != null) {
						tex = texTransform.GetComponent<UITexture>();
					}
				}
				else {
					tex = obj.GetComponent<UITexture>();
				}
				
				if (tex != null) {
					tex.mainTexture = texture;
				}
			}
		}
	} 
	
	/// <summary>
	/// Uses the dot naming like Sprite; the path and ext parameters are not read.
	/// </summary>
	public AudioClip LoadAudio(string filename, string path, string ext) {
		if(UseAssetBundle){
			
			string path_ = (GetStoragePath()) + "/" + filename + "." +targetSuffix+".unity3d" ;
			AssetBundle bundle = AssetBundle.LoadFromFile(path_);
			if(bundle == null){
				return null;
			}
			
			AudioClip sound = (AudioClip)bundle.LoadAsset(filename);
			bundle.Unload(false);
			return sound;
		}else{
			return null;
		}
	}
	
	
	//バイナリテキストの読み込み.
	public string LoadXML(string filename, string path = null) {
		// Reads "<storage>/xml_<filename>.dat" as text and returns it after DCrypt.Decrypt;
		// File.ReadAllText throws if the file is absent.
		if(UseAssetBundle){
			string str ;
			string path_ = GetStoragePath() + "/xml_" + filename + ".dat" ;
			
			str = File.ReadAllText(path_);	
			str = DCrypt.Decrypt(str) ;
			
			return str ;
		}else{
			return null;
		}
	}

	/// <summary>
	/// Pins storage to the internal files directory, or to persistentDataPath when that directory
	/// is empty.
	/// </summary>
	public void UseInternal() {
		var filesDir = ApplicationPath.filesDir;
		if(string.IsNullOrEmpty(filesDir)) {
			filesDir = ApplicationPath.persistentDataPath;
		}
		_storagePath = filesDir + assetBundlePath;
		CheckStoragePath(_storagePath);
	}

	/// <summary>
	/// Pins storage to the external files directory if it exists, or otherwise to
	/// persistentDataPath.
	/// </summary>
	public void UseExternal() {
		var externalFilesDir = ApplicationPath.externalFilesDir;
		if(string.IsNullOrEmpty(externalFilesDir) || !Directory.Exists(externalFilesDir)) {
			externalFilesDir = ApplicationPath.persistentDataPath;
		}
		_storagePath = externalFilesDir + assetBundlePath;
		CheckStoragePath(_storagePath);
	}

	/// <summary>
	/// Creates the directory if needed; with no top-level files in it, the patch list is cleared so
	/// every patch is downloaded again.
	/// </summary>
	void CheckStoragePath(string path) {
		if(!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}
		
		if(Directory.GetFiles(path).Length == 0) {
			SaveData.Data.patchFileList.Clear();
			SaveData.Save();
		}
	}
}
