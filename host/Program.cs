// The start: does what Unity does when the game is launched. It starts the three server stand-ins
// on 127.0.0.1 and sends the host names of the code's settings to them, builds each scene's root
// scripts when the code changes scene, runs the player loop (30 frames a second of game time), and
// takes what a player does as commands on standard input, one a line. Arguments: the data folder
// (a new empty one when none is given; the stand-ins keep their state in it too); --returning: the
// device's account exists on the game server, past the tutorial; --game-version-min V: the account
// service's minimum game version; --environment NAME: the build's server settings
// (ServerClient.serverEnvironment: Product, Staging or SandBox, whose debug option the home shows).
//   tap NAME       sends NGUI's OnClick to the active object of that name (NAME#N: the Nth of them)
//   call SCRIPT.METHOD [NAME]   a button of scene content that isn't written, bound to that public
//                  method (NAME: the button is that object, a row of a list)
//   wait N         runs N frames
//   type TEXT      types into the keyboard the code opened and closes it
//   press X Y / move X Y / release   touch input, read through UnityEngine.Input
//   link QUERY     a link of the game's URL scheme (from the page in the web view, or from
//                  outside): the device keeps its query and brings the app back to the front
//   scene          prints the scene and its objects with their label texts
//   quit
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Engine.ResourcesPath = Path.Combine(Scenes.Repo, "002_WELNORO", "Resources");
		// [DATA_FOLDER] [--returning] [--game-version-min VERSION] [--environment NAME]
		int min = Array.IndexOf(args, "--game-version-min"), env = Array.IndexOf(args, "--environment");
		string[] folder = args.Where((a, i) => !a.StartsWith("--") && (min < 0 || i != min + 1) && (env < 0 || i != env + 1)).ToArray();
		if (env >= 0)
		{
			ServerClient.serverEnvironment = args[env + 1];
		}
		// Without a folder the device and the stand-ins start empty: a new install. With one, the
		// stand-ins read their state back from it beside the device's files.
		Engine.PersistentDataPath = folder.Length > 0 ? Path.GetFullPath(folder[0]) : Path.Combine(Path.GetTempPath(), "game-host", Guid.NewGuid().ToString("N"));

		using (StandIns servers = new StandIns(folder.Length > 0 ? Engine.PersistentDataPath : null))
		{
			if (args.Contains("--returning"))
			{
				servers.ReturningPlayer();
			}
			if (min >= 0)
			{
				servers.Account.GameVersionMin = args[min + 1];
			}
			// Each scene starts its random numbers from one seed, so an input plays the same game.
			Engine.SceneLoader = scene =>
			{
				UnityEngine.Random.seed = 18;
				Scenes.Build(scene);
			};
			Engine.PrefabLoader = Scenes.Dress;
			Engine.LoadScene("MpLogo");
			Engine.Step();

			string line;
			while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
			{
				string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line.Trim());
				try
				{
					switch (w[0])
					{
						case "wait":
							Engine.Run(w.Length > 1 ? int.Parse(w[1]) : 1);
							break;
						case "tap":
							if (!Scenes.Tap(string.Join(" ", w.Skip(1))))
							{
								Console.WriteLine("no active object named " + string.Join(" ", w.Skip(1)));
							}
							Engine.Step();
							break;
						case "call":
							if (w.Length < 2 || !Scenes.Call(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null))
							{
								Console.WriteLine("no active script for " + (w.Length > 1 ? w[1] : ""));
							}
							Engine.Step();
							break;
						case "type":
							if (Engine.Keyboard == null || !Engine.Keyboard.active)
							{
								Console.WriteLine("no keyboard open");
							}
							else
							{
								Engine.Keyboard.text = string.Join(" ", w.Skip(1));
								Engine.Keyboard.active = false;
							}
							Engine.Step();
							break;
						case "press":
							Input.Press(float.Parse(w[1]), float.Parse(w[2]));
							Engine.Step();
							break;
						case "move":
							Input.Move(float.Parse(w[1]), float.Parse(w[2]));
							Engine.Step();
							break;
						case "release":
							Input.Release();
							Engine.Step();
							break;
						case "link":
							Scenes.Link(w.Length > 1 ? w[1] : "");
							Engine.Step();
							break;
						case "scene":
							Scenes.Print();
							break;
						case "quit":
							return Engine.Exceptions.Count == 0 ? 0 : 1;
						default:
							Console.WriteLine("unknown command: " + w[0]);
							break;
					}
				}
				catch (Exception e) when (w[0] == "tap" || w[0] == "call")
				{
					// Unity logs an exception of a button's handler and goes on.
					Engine.Exceptions.Add(e);
					Debug.LogException(e);
				}
			}
			return Engine.Exceptions.Count == 0 ? 0 : 1;
		}
	}
}
