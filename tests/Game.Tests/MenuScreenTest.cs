using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A returning player's menu, whose screens a test opens and goes through as the host does.</summary>
	public abstract class MenuScreenTest : LaunchTest
	{
		protected global::Servers.GameServer.Player Player;

		/// <summary>Starts on the home after the login bonus; before lets the test set the server's state first.</summary>
		protected void Start(Action<global::Servers.GameServer.Player> before = null)
		{
			Player = Servers.ReturningPlayer();
			if (before != null)
			{
				before(Player);
			}
			LaunchToMenu();
		}

		protected static void Until(Func<bool> done, int frames = 300)
		{
			Assert.True(Engine.RunUntil(done, frames), "still in " + Application.loadedLevelName);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>Runs until the object of that name or path is there and the menu stands still.</summary>
		protected static void UntilShown(string name)
		{
			Until(() => GameObject.Find(name) != null && !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy());
			Engine.Run(35);
		}

		protected static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>The label at child of each row of that name, in the list's order.</summary>
		protected static string[] Rows(string row, string child)
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == row).Select(t => t.Find(child).GetComponent<UILabel>().text).ToArray();
		}

		/// <summary>The header's menu button, then the entries of the options tree by their place in each list (from 1).</summary>
		protected static void OpenMenu(params int[] entries)
		{
			Assert.True(Scenes.Call("HeaderRoot.OnClickButtonMenu"));
			foreach (int entry in entries)
			{
				UntilShown("menu_option_select(Clone)");
				Tap("menu_option_list(Clone)#" + entry);
			}
		}

		protected static void Call(string method, string on = null)
		{
			Assert.True(Scenes.Call(method, on), "no " + method);
			Engine.Step();
		}

		/// <summary>Types text on the keyboard that a tap on the field opens.</summary>
		protected static void Type(string field, string text)
		{
			Tap(field);
			Engine.Keyboard.text = text;
			Engine.Keyboard.active = false;
			Engine.Step();
		}
	}
}
