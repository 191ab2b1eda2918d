// The start: does what Unity does when the game is launched. It starts the three server stand-ins
// on 127.0.0.1 and points the code's settings at them, builds each scene's root scripts when the
// code changes scene, runs the player loop (30 frames a second of game time), and takes what a
// player does as commands on standard input, one a line:
//   tap NAME       sends NGUI's OnClick to the active object of that name
//   wait N         runs N frames
//   press X Y / move X Y / release   touch input, read through UnityEngine.Input
//   scene          prints the scene and its objects with their label texts
//   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvtaFen.ClientSettings;
using Servers;
using UnityEngine;

static class Program
{
	// The host's only knowledge of the game: each scene's root objects and the scripts on them.
	// "Object/Child" (or a deeper path) puts the scripts on a child of the object.
	static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
	{
		{ "MpLogo", new[]
			{
				new[] { "ServerClient", "ServerClient", "ServerClientDB" },
				new[] { "GlobalParamObject", "GlobalParamObject" },
				new[] { "SoundManager", "SoundManager" },
				new[] { "RootViewController", "RootViewController" },
				new[] { "TimeScaleController", "TimeScaleController" },
				new[] { "EventManager", "EventManager" },
				new[] { "WebFileManager", "WebFileManager" },
				new[] { "AssetFileManager", "AssetFileManager" },
				new[] { "WELNORO.ObjectManager", "WELNORO.ObjectManager" },
				new[] { "AppsFlyerScript", "AppsFlyerScript" },
				new[] { "PartyTrackScript", "PartyTrackScript" },
				new[] { "MenuFacebookAPI", "MenuFacebookAPI" },
				new[] { "RootController/XmlLoader", "MapData", "DiversData", "SkillsData", "GoddessesData", "EnemiesData", "AttacksData", "GameSystemData", "MessageData", "GemStatusData" },
				new[] { "RootController/MenuDiverInventory", "MenuDiverInventory" },
				new[] { "RootController", "RootController" },
				new[] { "Logo", "Logo" },
			}
		},
		{ "MpTitle", new[] { new[] { "MenuSystem", "MenuSystem" }, new[] { "Title", "Title" } } },
		{ "MpLogin", new[] { new[] { "LoginBonusRoot", "LoginBonusRoot" } } },
		{ "MpEvent", new[] { new[] { "MenuEvent", "MenuEvent" } } },
		{ "MpMenu", new[]
			{
				new[] { "MenuSystem", "MenuSystem" },
				new[] { "Menu", "Menu" },
				new[] { "Menu/menu_sub_root", "MenuSubRoot" },
				new[] { "Menu/menu_sub_root/scroll_side", "DiverProfileScroller" },
				new[] { "Menu/header_root", "HeaderRoot" },
				new[] { "Menu/footer_root", "FooterRoot" },
			}
		},
		{ "MpStage", new[]
			{
				new[] { "GameSystem", "GameSystem" },
				new[] { "GameFieldManagers", "GameFieldParam", "GameFieldGemManager", "GameFieldInputManager", "GameFieldEffectManager",
					"GameFieldTreasureManager", "GameFieldGoddessManager", "GameFieldBackgroundManager", "GameFieldCutInManager", "GameFieldDiverManager",
					"GameFieldStageGimmickManager", "GameFieldUIManager", "GameFieldDebugManager", "GameFieldOverDiveSkillManager", "GameFieldPuzzleScoreManager" },
				new[] { "GameFieldObject", "GameFieldObject" },
				new[] { "GameFieldObject/EnemyManager", "EnemyManager" },
				new[] { "GameFieldObject/EnemyAttackManager", "EnemyAttackManager" },
				new[] { "MenuSystem", "MenuSystem" },
				new[] { "GameFieldObject/BgGrid", "BgGrid" },
				new[] { "GameFieldObject/BgMask", "BgMask" },
				new[] { "GameFieldObject/BgBloom", "BgBloom" },
				new[] { "GameFieldObject/BgRange", "BgRange" },
				new[] { "GameFieldObject/CameraCalc" },
				new[] { "GameFieldObject/NGUICamera" },
				new[] { "GameFieldObject/RootGameObject" },
				new[] { "GameFieldObject/Panel_Top" },
				new[] { "GameFieldObject/Panel_TopBottom" },
				new[] { "GameFieldObject/Panel_Center_Center" },
				new[] { "GameFieldObject/Panel_BottomLeft" },
				new[] { "GameFieldObject/Panel_Bottom" },
				new[] { "GameFieldObject/PanelGemTop" },
				new[] { "GameFieldObject/PanelGemBottom" },
				new[] { "GameFieldObject/Anchor_Top" },
				new[] { "GameFieldObject/Anchor_Center" },
				new[] { "GameFieldObject/Anchor_Bottom" },
				new[] { "GameFieldObject/GemLine/Mask" },
				new[] { "GameFieldObject/battle_txt_root" },
				new[] { "GameFieldObject/battle_num" },
				new[] { "GameFieldObject/diagram" },
				new[] { "GameFieldObject/count_connect" },
				new[] { "GameFieldObject/stageNum_mat" },
				new[] { "GameFieldObject/Effect_shuffle" },
				new[] { "GameFieldObject/FirstMask" },
				new[] { "GameFieldObject/puzzle_score_root", "PuzzleScoreRoot" },
				new[] { "GameFieldObject/score_root" },
				new[] { "GameFieldObject/score_value" },
				new[] { "GameFieldObject/Enemy_Connecters" },
				new[] { "GameFieldObject/Boss_Connecters/Boss_Connect_11/boss_atk_11" },
			}.Concat(Enumerable.Range(1, 18).SelectMany(i => new[]
			{
				// the link gauge: 18 slots of two widgets each
				new[] { string.Format("GameFieldObject/BG_Flame_Gauge/{0:D2}/0", i) },
				new[] { string.Format("GameFieldObject/BG_Flame_Gauge/{0:D2}/1", i) },
			})).ToArray()
		},
		{ "MpResult", new[] { new[] { "ResultRoot", "ResultRoot" } } },
		{ "MpDebugOption", new[] { new[] { "DebugOption", "DebugOption" } } },
	};

	static readonly System.Reflection.Assembly Game = typeof(Env_Global).Assembly;

	static int Main(string[] args)
	{
		string repo = FindRepo();
		Engine.ResourcesPath = Path.Combine(repo, "002_WELNORO", "Resources");
		Engine.PersistentDataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Directory.GetCurrentDirectory(), "data");

		using (BillingServer billing = new BillingServer())
		using (AccountServer account = new AccountServer())
		using (GameServer game = new GameServer())
		{
			billing.Start();
			account.Start();
			game.Start();
			string patch = Path.Combine(repo, "tools", "PatchBuilder", "bin", "patch", "patch_001.zip");
			if (File.Exists(patch))
			{
				game.PatchZip = File.ReadAllBytes(patch);
			}
			Env_Product.base_url = Env_Product.maintenance_url = Env_Product.zero_url = game.BaseUrl;
			Env_Staging.base_url = Env_Staging.maintenance_url = Env_Staging.zero_url = game.BaseUrl;
			Env_SandBox.base_url = Env_SandBox.maintenance_url = Env_SandBox.zero_url = game.BaseUrl;
			WWW.HostMap["api.example"] = WWW.HostMap["sandbox-api.example"] = "127.0.0.1:" + billing.Port;
			WWW.HostMap[AccountServer.HostName] = "127.0.0.1:" + account.Port;

			Engine.SceneLoader = BuildScene;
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
				switch (w[0])
				{
					case "wait":
						Engine.Run(w.Length > 1 ? int.Parse(w[1]) : 1);
						break;
					case "tap":
						Tap(string.Join(" ", w.Skip(1)));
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
					case "scene":
						PrintScene();
						break;
					case "quit":
						return Engine.Exceptions.Count == 0 ? 0 : 1;
					default:
						Console.WriteLine("unknown command: " + w[0]);
						break;
				}
			}
			return Engine.Exceptions.Count == 0 ? 0 : 1;
		}
	}

	static string FindRepo()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
			{
				return d.FullName;
			}
		}
		return Directory.GetCurrentDirectory();
	}

	/// <summary>Builds the scene's root objects inactive, then wakes them in the table's order.</summary>
	static void BuildScene(string scene)
	{
		Console.WriteLine("[scene] " + scene);
		string[][] roots;
		if (!Scenes.TryGetValue(scene, out roots))
		{
			Console.WriteLine("[scene] no root scripts known for " + scene);
			return;
		}
		Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
		List<Component> added = new List<Component>();
		foreach (string[] root in roots)
		{
			string[] path = root[0].Split('/');
			GameObject go;
			if (!built.TryGetValue(path[0], out go))
			{
				go = Engine.CreateSceneObject(path[0]);
				go.SetActive(false);
				built[path[0]] = go;
			}
			if (path.Length > 1)
			{
				go = go.transform.Find(string.Join("/", path.Skip(1))).gameObject;
			}
			foreach (string typeName in root.Skip(1))
			{
				Type t = Game.GetType(typeName);
				if (t == null)
				{
					Console.WriteLine("[scene] script not in the build: " + typeName);
					continue;
				}
				added.Add(go.AddComponent(t));
			}
		}
		LinkSceneReferences(added);
		foreach (GameObject go in built.Values)
		{
			go.SetActive(true);
		}
	}

	/// <summary>
	/// A scene links its own objects: a serialized reference to one of the game's components that is
	/// still empty is set to the scene's component of that type.
	/// </summary>
	static void LinkSceneReferences(List<Component> added)
	{
		foreach (Component c in added)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.Assembly != Game || !typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(c) != null
						|| !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
					{
						continue;
					}
					Component target = added.FirstOrDefault(a => f.FieldType.IsInstanceOfType(a));
					if (target != null)
					{
						f.SetValue(c, target);
					}
				}
			}
		}
	}

	static void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("no active object named " + name);
			return;
		}
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	static void PrintScene()
	{
		Console.WriteLine("[scene] " + Application.loadedLevelName);
		foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct())
		{
			Print(root.transform, 1);
		}
	}

	static void Print(Transform t, int depth)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		UILabel label = t.GetComponents<UILabel>().FirstOrDefault();
		string scripts = string.Join(",", t.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name));
		Console.WriteLine(new string(' ', depth * 2) + t.name + (scripts.Length > 0 ? " [" + scripts + "]" : "") + (label != null ? " \"" + label.text + "\"" : ""));
		foreach (Transform c in t)
		{
			Print(c, depth + 1);
		}
	}
}
