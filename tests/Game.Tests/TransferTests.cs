/*
 * Moves a player between data folders, each acting as a device, by transfer code and by URL-scheme
 * account link, and redeems a serial code passed by URL scheme. A move is proven by RunToPlayer:
 * the profile's user id becomes the player's and the session file on disk holds the client's
 * session id.
 */
using System.IO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The title's transfer, the account link and the serial code by URL scheme, from the launch as the host runs it.</summary>
	public class TransferTests : LaunchTest
	{
		static void Type(string field, string text)
		{
			Tap(field);
			Engine.Keyboard.text = text;
			Engine.Keyboard.active = false;
			Engine.Step();
		}

		/// <summary>Another device: its own data folder (device id, session file, prefs, save data), so a new account at launch.</summary>
		void NewDevice()
		{
			// A new folder holds no saved account, so the next launch registers another user, as
			// the check after it confirms.
			Engine.PersistentDataPath = Path.Combine(DataPath, "device2");
			Directory.CreateDirectory(Engine.PersistentDataPath);
		}

		/// <summary>The app sent to the background and brought back by a link with these parameters.</summary>
		static void OpenLink(string query)
		{
			// The query goes into prefs first; the pause and resume that follow are when the game
			// reads it.
			PlayerPrefs.SetString(UrlSchemeManager.PrefsKeyScheme, query);
			Engine.ApplicationPause(true);
			Engine.ApplicationPause(false);
			Engine.Step();
		}

		void RunToPlayer(GameServer.Player player)
		{
			Assert.True(Engine.RunUntil(() => !Client.IsBusy() && SCAPI_UserProfile.Data.USER_PROFILE.user_id == player.UserId, 900));
			// The session on disk must match the one in memory, so the next start keeps this
			// player.
			Assert.Equal(Client.SESSION_ID, File.ReadAllText(Client.SessionDataPath).Trim());
			// タイトルが開始を待つまで (移行のフラグを消すまで)
			Engine.Run(90);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ATransferCodeIssuedAtOneTitleMovesThatPlayerToANewDevice()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			LaunchToTitle();
			Tap("btn_support");
			Tap("btn_05");
			Type("input_txt", "pass1234");
			Tap("btn_yes");
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 300));
			string code = GameObject.Find("code/input_txt").GetComponent<UILabel>().text;
			// The code shown after setting a password is the server's transfer code for the
			// player.
			Assert.Equal(player.TransferCode, code);

			NewDevice();
			LaunchToTitle();
			Assert.NotEqual(player.UserId, SCAPI_UserProfile.Data.USER_PROFILE.user_id);
			Tap("btn_support");
			Tap("btn_01");
			Type("id_input/input_txt", code);
			Type("pass_input/input_txt", "wrong");
			Tap("btn_yes");
			Assert.True(Engine.RunUntil(() => GameObject.Find("errorPopupRc(Clone)") != null, 300));
			// A wrong password gives an error popup and this result instead of a move.
			Assert.Equal(-1304, SCAPI_Transfer.Data.RESULT);

			Tap("btn_ok");
			Engine.Run(30);
			// Only the password is retyped; the code stays in its field.
			Type("pass_input/input_txt", "pass1234");
			Tap("btn_yes");
			RunToPlayer(player);
		}

		[Fact]
		public void AnAccountLinkedByAUrlSchemeAtTheTitleIsTakenOverByTheTransferLink()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			LaunchToTitle();
			OpenLink("mp=response_param:link-7f3a");
			Tap("btn_support");
			Assert.True(Engine.RunUntil(() => GameObject.Find("errorPopupRc(Clone)") != null, 300));
			// The mp link registers the account link at the title.
			Assert.Equal(1, SCAPI_GallerexConnectRegister.Data.RESULT);

			NewDevice();
			LaunchToTitle();
			// The same link token as tr on the new device moves the linked player there.
			OpenLink("tr=response_param:link-7f3a");
			Tap("btn_support");
			RunToPlayer(player);
		}

		[Fact]
		public void ALinkThatAlsoCarriesAFailingTransferEndsAtTheTitlesMenuAfterItsTwoPopups()
		{
			Servers.ReturningPlayer();
			LaunchToTitle();
			OpenLink("mp=response_param:link-7f3a&tr=response_param:none");
			Tap("btn_support");
			for (int i = 0; i < 2; i++)
			{
				// Each of the two popups must appear and be dismissed in turn.
				Assert.True(Engine.RunUntil(() => GameObject.Find("errorPopupRc(Clone)") != null, 300));
				Tap("errorPopupRc(Clone)/pos/btn_ok");
				Engine.Run(30);
			}
			Engine.Run(60);
			// After both, no error popup is left at the title.
			Assert.Null(GameObject.Find("errorPopupRc(Clone)"));
		}

		[Fact]
		public void ASerialCodeFromAUrlSchemeIsRedeemedAtTheStart()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			// Stored before launch, so the start itself reads the scheme and redeems the code.
			PlayerPrefs.SetString(UrlSchemeManager.PrefsKeyScheme, "si=1&sc=serial0002");
			LaunchToLoginBonus();
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 300));
			Assert.Equal(1, SCAPI_EventRegist.Data.RESULT);
			// Exactly one serial code present reaches the player.
			Assert.Single(player.Presents, x => x.Subject == "Serial code");
		}
	}
}
