/*
 * A test screen that sets up the Gallerex SDK and checks the app version once in Start, then draws
 * a Facebook menu on each OnGUI call as a state machine over the state field. Button presses and
 * Facebook or Gallerex callbacks both change state, and OnGUI draws the screen the current state
 * selects on its next call. Fetched friend lists, the logged-in profile, downloaded picture
 * textures and a map from Facebook ids to app user ids live in fields shared by OnGUI, the
 * callbacks and the requestFBPicture coroutine. Invites go through CallAppRequestAsFriendSelector,
 * which drops overlong messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Gallerex;
using Gallerex.GALLANO;
using Facebook.Unity;
using LitJson;
using facebook;

public class FacebookScene : MonoBehaviour {


	//--------------------------------------------------------
	//	caller
	//--------------------------------------------------------
	void Start () {
		var client = ServerClient.Instance;

		// gallerex
		var versionCode = 7;
		var gameId      = client.MPZ_GALLEREX_GAME_ID;
		// Gallerex user id is the environment prefix plus the saved id, so the same save gets a
		// different id in each environment.
		var userId      = client.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		
		var envType     = client.gallerexEnvType;
		var runtime 	= client.sdkPlatform;
		// Initialize runs before the app version and market type are assigned and before
		// Version.CheckUpdate is called.
		Settings.Initialize(gameId,userId,runtime,envType);
		Settings.CurrentAppVersion = versionCode;
		Settings.marketType = client.marketType;
	
		// Only result 2 acts, by opening the market URL; result 1, any unlisted value and the
		// empty error callback all leave the scene running as it is.
		Version.CheckUpdate(
			 (result) =>
			{
				var url = Version.GetMarketURL();
				switch( result )
				{ 
					case 0: { break; } // 最新
					case 1: { break; } // すすめる
					case 2: { Application.OpenURL(url); break; } // 強制アップデート
				}
			}
			,(errorCode) =>
			{
			}
		);
	}
	
	//--------------------------------------------------------
	//	update
	//--------------------------------------------------------
	void Update () {
	
	}


	//--------------------------------------------------------
	//--------------------------------------------------------
	private const int FONT_SIZE = 30;
    /// <summary>
    /// Downloaded pictures keyed by Facebook user id; requestFBPicture fills it and logout clears
    /// it.
    /// </summary>
    Dictionary<string, Texture> fbTextureMap = new Dictionary<string, Texture>();
	private FBFriendApiResult myFriendListApiResult = null;             // フレンド一覧
	private FBFriendApiResult myInvitableFriendListApiResult = null;	// 招待可能フレンド一覧
	enum State {												// サンプルの状態
		Main,
		LoginConfirm,
		LoginExecute,
        GetMyProfile,
        GetMyProfileWait,
		LoginResult,
		LogoutResult,
		PlayingFriendList,
		InvitableFriendList,
		InviteConfirm,
		InviteResult,
		InviteCancel,
        Error,
    }
	/// <summary>
	/// Starts at Main; both OnGUI buttons and asynchronous SDK callbacks write this field.
	/// </summary>
	private State state = State.Main;

	// FaceBookログインしているアカウントのユーザー名とアイコン
	FBUserData myFBProfile = null;
    /// <summary>
    /// Ids whose picture download has started; OnGUI calls requestFBPicture on every pass until a
    /// texture arrives, and this map stops the repeats from starting new downloads.
    /// </summary>
    Dictionary<string, bool> fbTextureRequestFlgMap = new Dictionary<string, bool>();

	/// <summary>
	/// Default invite text, short enough for the 60-character limit in
	/// CallAppRequestAsFriendSelector.
	/// </summary>
	string sendMessage = "あなたを招待します！";

    //  fbUserId, e3UserId の辞書
	Dictionary<string, string> fbUserIdMap = new Dictionary<string, string>();


    //--------------------------------------------------------
    //	Facebook連携テスト画面の描画
    //--------------------------------------------------------
    void OnGUI () {


		//
		var buttonStyle = new UnityEngine.GUIStyle( UnityEngine.GUI.skin.button );
		// A new style is built on each call because GUI.skin can only be read inside OnGUI.
		buttonStyle.fontSize = FONT_SIZE;

		GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));

		GUILayout.BeginVertical();

		if(GUILayout.Button("課金テスト", buttonStyle)) {
            Application.LoadLevel("MpPurchaseTest");
		}

		// Shows the profile name and starts its picture download if it is not yet cached; nothing
		// on this screen draws that picture.
		if (myFBProfile != null) {
			GUILayout.TextField(myFBProfile.name);
            if (!fbTextureMap.ContainsKey(myFBProfile.id)) {
                StartCoroutine(requestFBPicture(myFBProfile.id, myFBProfile.picture.data.url));
            }
        }


		//	Facebook連携シーンの状態操作
		switch (state) {
		case State.Main:		// メインメニュー

			if( GUILayout.Button("FB友達にフレンド申請",buttonStyle ) )
            {
				if ( FB.IsLoggedIn) {
					// The state changes before the request returns, so the list screen shows
					// 通信中... until myFriendListApiResult is set.
					state = State.PlayingFriendList;		// 友達一覧シーンへ

					FB.API( "/me/friends?redirect=true&fields=id,name,picture", HttpMethod.GET, (IGraphResult result) => 
                    {
                        if (result.Error != null) {
							state = State.Error;		// エラーへ
						} else {
                            myFriendListApiResult = JsonMapper.ToObject<FBFriendApiResult>(result.RawResult);

						    // まずFacebookのUIDからmPZのPFUIDを取得。次にmPZのPFUIDからAPPUIDを逆引きする
						    if (myFriendListApiResult.data.Count > 0) {
							    List<string> fbIdList = new List<string>();
                                foreach (var data in myFriendListApiResult.data) {
                                    fbIdList.Add(data.id);
                                }

							    // Two-step lookup: Facebook ids give pfuid and fbappuid pairs,
							    // then the pfuids give app user ids, and each result is stored in
							    // fbUserIdMap as fbappuid to app user id. Errors at either step
							    // are ignored and leave the map as it was.
							    Auth.FacebookIdToPlatformUserIds(
								     Facebook.Unity.FB.AppId			// Facebook アプリID
								    ,fbIdList							// Facebookユーザ一覧
								    ,fbUsersList => 						
                                    {
									    // mPZ1.8からの移行処理で、PlatformID = 2(Facebook)で pfuid に Facebook UIDを 
									    // プラットフォームユーザテーブルで登録している事が前提なのでStatusが１になっている

									    var IdList = new List<string>();
									    // Dictionary.Add throws if the same pfuid comes back
									    // twice.
									    var pfuidMap = new Dictionary<string,string>();
									    foreach (var users in fbUsersList) {
										    pfuidMap.Add(users.pfuid, users.fbappuid);
										    IdList.Add(users.pfuid);
									    }
									    // With no matched pfuids, the second call is skipped.
									    if (IdList.Count > 0)
                                        {
										    Auth.PlatformUidToAppUid(
										         PlatformID.FACEBOOK	// PlatformID
										        ,IdList					// pfuid一覧
										        ,platformUsersList => 			
                                                {
											        foreach (var users in platformUsersList) {
												        // mPZのPF仕様により同一IdListの並びで適合するためループを実装
												        var platformUid = users.pfuids[(int)PlatformID.FACEBOOK];
												        // Maps the returned pfuid back to the fbappuid
												        // recorded in the first step; a pfuid not in
												        // pfuidMap makes the indexer throw.
												        var fbAppUid = pfuidMap[platformUid];
												        // Repeated fetches keep the first app user id found
												        // for each Facebook id instead of throwing on Add.
												        if (!fbUserIdMap.ContainsKey(fbAppUid)) {
													        fbUserIdMap.Add(fbAppUid, users.appuid);
												        }
											        }
										        }
										        ,errorCode => {
										        }
									        );
									    }
								    }
								    ,errorCode => {
								    }
							    );
						    
						    }
						    
                        }
					}); 
				} else {
					state = State.LoginConfirm;			// ログインしてねへ
				}
            }
            
			if( GUILayout.Button("FB友達を招待 (Canvasアプリなし)",buttonStyle ) )
            {
				if ( FB.IsLoggedIn) {

					try {

                        // No ids are passed, so no recipient is preset for this request.
                        CallAppRequestAsFriendSelector(sendMessage, (IAppRequestResult result) =>
						{
							// After the error check, cancellation is detected only by the text
							// "cancelled" appearing anywhere in the raw result.
							if (result.Error != null) {
								state = State.Error;		
							} else if (result.RawResult.Contains("cancelled")) {
								state = State.InviteCancel;
							} else {
								state = State.InviteResult;
							}
						});
					} catch (System.Exception e) {
						// 型とかいろいろ変換でこけるので発生時点では何も書かない
					}
                    
				} else {
					state = State.LoginConfirm;			// ログインしてねへ
				}
            }

			if( GUILayout.Button("FB友達を招待 (Canvasアプリあり)",buttonStyle ) )
            {
				if ( FB.IsLoggedIn) {
					state = State.InvitableFriendList;		// 招待可能な友達一覧へ

					// InviteTestは招待のCanvasアプリが有ることを前提にしている
					FB.API( "/me/invitable_friends", HttpMethod.GET, (IGraphResult apiRequest) => 
                    {
                        if (apiRequest.Error !=  null ) {
							state = State.Error;		
						} else {
							myInvitableFriendListApiResult = JsonMapper.ToObject<FBFriendApiResult>(apiRequest.RawResult);
						}
					}); 
				} else {
					state = State.LoginConfirm;			// ログインしてねへ
				}
            }

			// Because && short-circuits, the logout button is drawn only while logged in.
			if( FB.IsLoggedIn && GUILayout.Button("FaceBookログアウト",buttonStyle ) )
            {
				FB.LogOut();
                // Clears the cached textures and their request flags, so those pictures are
                // requested again later.
                fbTextureMap.Clear();
                fbTextureRequestFlgMap.Clear();
				// Dropping the lists makes both list screens show 通信中... until a new fetch
				// completes.
				myFriendListApiResult = null;
				myInvitableFriendListApiResult = null;
				state = State.LogoutResult;											// ログアウト結果シーンへ
			}
			break;

		// ログイン実行
		case State.LoginConfirm:
			if( GUILayout.Button("FaceBookログイン",buttonStyle ) ){

				// Only the user_friends read permission is requested.
				var perms = new List<string>(){ "user_friends" };
				FB.LogInWithReadPermissions(perms, (ILoginResult loginResult) => 
				{

					if(loginResult.Error != null ){													// エラー発生
						state = State.Error;
					}
					else if(!FB.IsLoggedIn )														// 未ログイン
					{
						state = State.InviteCancel;				// キャンセル扱いを流用
					}
					else{																			// ログイン成功
						// Moves to GetMyProfile at once; the Authenticate callbacks are empty, so
						// a failed Gallerex registration does not change the screen.
						state = State.GetMyProfile;				// 　自分のプロフィールへ
                        // ログインに成功したらmPZにFBのauthを登録する
						Gallerex.GALLANO.Auth.Authenticate(
							 PlatformID.FACEBOOK	// Facebook
							,Facebook.Unity.AccessToken.CurrentAccessToken.TokenString,
							 (string result) => {
							}
							,(long errorCode) => {
							}
						);


                    }

				});
			}

			// キャンセル
			if( GUILayout.Button("キャンセル",buttonStyle ) ){
				state = State.Main;						// メインメニューへ
			}
			break;
			
		// 自分のプロフィール取得
		case State.GetMyProfile:

			// このperiodicalは、何度もAPI通信を行うのでなく、1カウントで1回通信が実行され、
			// 通信完了までの間にperiodicalが複数回実行されない事を利用し、通信待ちを行っている
			{

				FB.API( "me?fields=id,name,picture", HttpMethod.GET, 
					(IGraphResult getMyProfileResult) => 
				{

					// On error the state moves to the Error screen, which has a button to leave it.
					if(getMyProfileResult.Error != null) {
						state = State.Error;		// エラーへ
					} else {
						myFBProfile = JsonMapper.ToObject<FBUserData>(getMyProfileResult.RawResult);
						state = State.LoginResult;		// ログイン結果へ

					}
				});

				// Set right after the request is issued, so the next OnGUI pass finds
				// GetMyProfileWait and does not send the request again; the callback later
				// replaces it with LoginResult or Error.
				state = State.GetMyProfileWait;

			}
			break;

		case State.GetMyProfileWait:
            // Draws nothing; only the profile callback leaves this state.
            break;


		// ログイン成功
		case State.LoginResult:
			// TextField serves as a label here; any edit is discarded because the return value is
			// ignored.
			GUILayout.TextField("ログインしました。");
			if( GUILayout.Button("OK",buttonStyle ) ){
				state = State.Main;
			}
			break;

		// ログアウト成功
		case State.LogoutResult:
			GUILayout.TextField("ログアウトしました。");
			if( GUILayout.Button("OK",buttonStyle ) ){
				state = State.Main;
			}
			break;

		// 友達一覧
		case State.PlayingFriendList:

			if (myFriendListApiResult != null) {

				if( GUILayout.Button("戻る" ,buttonStyle)){
					state = State.Main;
				}

				foreach (FBUserData userData in myFriendListApiResult.data) {

					GUILayout.BeginHorizontal();
					
					var name = userData.name + "\n" + userData.id;
					if (fbUserIdMap.ContainsKey(userData.id)) {
						// The app user id line appears once the two-step lookup has stored an
						// entry under this id.
						name += "\n" + fbUserIdMap[userData.id];
					}
					GUILayout.TextField(name);


					// This only fetches the picture; this list never draws it, unlike the
					// invitable list.
					if (!fbTextureMap.ContainsKey(userData.id)) {
                        StartCoroutine(requestFBPicture(userData.id, userData.picture.data.url));
                    }
					GUILayout.EndHorizontal();

                    // draw invitebutton
					if(GUILayout.Button("招待する" )){
						// A one-element array targets just this friend.
						string[] fbId = new string[]{ userData.id };
						CallAppRequestAsFriendSelector("リクエストテスト", (IAppRequestResult result) => {
								if (result.Error != null) {
									state = State.Error;		
								} else if (result.RawResult.Contains("cancelled")) {
									state = State.InviteCancel;
								} else {
									state = State.InviteResult;
								}},
							fbId);
					}
				}

			} else {
				GUILayout.TextField("通信中...");
			}
			
			break;

        // 招待可能友達一覧
        case State.InvitableFriendList:
			if (myInvitableFriendListApiResult != null) {
				
				if( GUILayout.Button("戻る"  ,buttonStyle)){
					state = State.Main;
				}

				// Lays out two entries per row: a row opens on each even-position entry and closes
				// on each odd one. With 3 entries, entry 0 opens a row, 1 closes it, 2 opens
				// another, and the check after the loop closes that last row.
				bool toggleHorizontal = true;
				foreach (FBUserData userData in myInvitableFriendListApiResult.data) {

					if (toggleHorizontal) {
						GUILayout.BeginHorizontal();
					}

					GUILayout.BeginVertical();
					GUILayout.TextField(userData.name);

					//画像を取得して表示
					if (fbTextureMap.ContainsKey(userData.id)) {
						// Reached only once requestFBPicture has cached the texture; until then
						// the else branch starts the download.
						var texture = fbTextureMap[userData.id];
						GUILayout.Box(texture);								
					} else {
						StartCoroutine(requestFBPicture(userData.id, userData.picture.data.url));
					}

					//ボタンを表示
					if(GUILayout.Button("招待する" )){
						string[] toId = new string[]{ userData.id };
						CallAppRequestAsFriendSelector(sendMessage, (IAppRequestResult result) => {
								if (result.Error != null) {
									state = State.Error;		
								} else if (result.RawResult.Contains("cancelled")) {
									state = State.InviteCancel;
								} else {
									state = State.InviteResult;
								}	
							}
							,toId);
					}

					GUILayout.EndVertical();

					if (!toggleHorizontal) {
						GUILayout.EndHorizontal();
					}

					toggleHorizontal = !toggleHorizontal;
				}
				if (!toggleHorizontal) {
					GUILayout.EndHorizontal();
				}
			} else {
				GUILayout.TextField("通信中...");
			}
			break;

		// 招待を送った結果
		case State.InviteResult:
			GUILayout.TextField("招待リクエストを送りました。");
			if( GUILayout.Button("OK",buttonStyle )){
				state = State.Main;
			}
			break;

		// 招待をキャンセルした
		case State.InviteCancel:
			GUILayout.TextField("キャンセルしました。");
			if( GUILayout.Button("OK" ,buttonStyle)){
				state = State.Main;
			}
			break;

		// エラー
		case State.Error:
			GUILayout.TextField("エラーが発生しました。");
			if( GUILayout.Button("OK" ,buttonStyle)){
				state = State.Main;
			}
			break;
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}


    //--------------------------------------------------------
    //	友達一人一人に画像のURLを指定して
    //--------------------------------------------------------
    IEnumerator requestFBPicture ( string fbUserId, string pictureUrl )
    {
        // The flag is added before the download yields, so further calls for the same id skip it.
        // A failed download leaves the flag set with no texture, so that picture is not tried
        // again until logout clears both maps.
        if(!fbTextureRequestFlgMap.ContainsKey(fbUserId) || !fbTextureRequestFlgMap[fbUserId])
        {
            fbTextureRequestFlgMap.Add(fbUserId, true);
            WWW www = new WWW(pictureUrl);
            // Yielding the WWW object suspends the coroutine until the download finishes.
            yield return www;

            if (string.IsNullOrEmpty(www.error)) {
                Texture texture = www.texture;
                fbTextureMap.Add(fbUserId, texture);
            }
        }
    }

    //--------------------------------------------------------
    //
    //--------------------------------------------------------
    private void CallAppRequestAsFriendSelector (string message, FacebookDelegate<IAppRequestResult> callback, string[] ids=null)
	{
		// Messages that are empty or longer than 60 characters are dropped without calling
		// callback, so the state stays as it was.
		if(string.IsNullOrEmpty(message) || message.Length > 60 ){ 
			return; 
		}	

		// The ids argument may be null, as in the button that passes none.
		FB.AppRequest(
			 message														// Message Text
			,Facebook.Unity.OGActionType.SEND								// OGアクション名
			,"YOUR_FACEBOOK_APP_ID"			                                // キーID
			,ids                                                            // 送信先UserID一覧
			,string.Empty													// OG値(param)
			,"Titel"														// Title
			,callback														// コールバック
		);
	}
	
}
