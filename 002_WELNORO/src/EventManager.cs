using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// イベントメニューマネージャー
/// Runs the story and tutorial events. An event is found by its trigger ("op", "dive",
/// "wave_start", ...) and id, and is a list of steps read from the event list file:
///   message step: shows a text (category "default" of MessageData) and waits for a touch;
///   select step:  waits for the touch of one index (a button, an icon, an enemy);
///   window step:  opens a window (a prefab, e.g. the first naming) and waits for its EventObject
///                 to report that it is done;
///   end step:     waits for the game to report End(kind).
/// While a message shows, the event is active and buttons wait; during the other steps the
/// player plays on. Events of a tutorial battle (game="1") keep the battle in event mode until
/// ResetGameEvent.
/// </summary>
public class EventManager : SingletonMonoBehaviour<EventManager>
{
	private class Step
	{
		public string	msg;
		public string	windowPrefab;
		public int		select = NO_SELECT;
		public int		end = NO_END;
		public bool		tap;
	}

	private class EventDef
	{
		public string		name;
		public string		trigger;
		public int			id;
		public bool			game;
		public string		scene;
		public List<Step>	steps = new List<Step>();
	}

	private const int NO_SELECT = -1;
	private const int NO_END = -1;
	// 敵の選択パネルを消す時のタッチ
	private const int TOUCH_SELECT_CLEAR = -3;

	private const string EVENT_FILE = "event_list";

	// イベントウィンドウ
	[SerializeField] private GameObject window;
	[SerializeField] private UILabel messageLabel;

	// チュートリアル中にフッターを押せるか
	public bool canTapTutorialButtons = false;

	// 回想で、この再生の後に続けて再生するトリガー(同じID)
	public string reserveClearTrigger = string.Empty;

	// イベントシーンで再生するトリガー
	public string reserveEventTrigger = string.Empty;

	private List<EventDef> events = new List<EventDef>();

	private EventDef current;
	private int stepIndex;
	private int param1;
	private int param2;
	private bool gameEvent;

	private string requestTrigger = string.Empty;
	private int requestId;
	private int requestParam;

	void Awake()
	{
		if (this != SingletonMonoBehaviour<EventManager>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		ShowWindow(false);
	}

	/// <summary>
	/// Reads the event list.
	/// </summary>
	public void Load()
	{
		events.Clear();
		TextAsset asset = Resources.Load(EVENT_FILE, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("EventManager: no file " + EVENT_FILE);
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		foreach (XmlElement e in doc.GetElementsByTagName("event"))
		{
			EventDef def = new EventDef();
			def.name = e.GetAttribute("name");
			def.trigger = e.GetAttribute("trigger");
			def.id = int.Parse(e.GetAttribute("id"));
			def.game = e.GetAttribute("game") == "1";
			def.scene = e.GetAttribute("scene");
			foreach (XmlElement s in e.GetElementsByTagName("step"))
			{
				Step step = new Step();
				step.msg = s.GetAttribute("msg");
				step.windowPrefab = s.GetAttribute("window");
				if (s.HasAttribute("select"))
				{
					step.select = int.Parse(s.GetAttribute("select"));
				}
				if (s.HasAttribute("end"))
				{
					step.end = int.Parse(s.GetAttribute("end"));
				}
				step.tap = s.GetAttribute("tap") == "1";
				def.steps.Add(step);
			}
			events.Add(def);
		}
	}

	private EventDef Find(string trigger, int id)
	{
		return events.Find(e => e.trigger == trigger && e.id == id);
	}

	/// <summary>
	/// Starts the event of trigger and id; with bStart false only tells whether there is one.
	/// False when there is none, or another event is running.
	/// </summary>
	public bool Start(string trigger, int id, int param1 = 0, int param2 = 0, bool bStart = true)
	{
		EventDef def = Find(trigger, id);
		if (def == null)
		{
			return false;
		}
		if (!bStart)
		{
			return true;
		}
		if (current != null)
		{
			return false;
		}
		Begin(def, param1, param2);
		return true;
	}

	/// <summary>
	/// Starts an event again by name, e.g. the one that was running when the app was stopped.
	/// </summary>
	public bool Start(string name, string trigger, bool bStart)
	{
		EventDef def = events.Find(e => e.name == name && e.trigger == trigger);
		if (def == null)
		{
			return false;
		}
		if (!bStart)
		{
			return true;
		}
		if (current != null)
		{
			return false;
		}
		Begin(def, 0, 0);
		return true;
	}

	private void Begin(EventDef def, int p1, int p2)
	{
		current = def;
		stepIndex = 0;
		param1 = p1;
		param2 = p2;
		if (def.game)
		{
			gameEvent = true;
		}
		// ダイブ前のイベントは強制終了からの再開に備えて記録する
		if (def.trigger == "dive" || def.trigger == "dive_special")
		{
			SaveData.Data.resumeEvent = def.name;
			SaveData.Save();
		}
		ShowStep();
	}

	private Step CurrentStep()
	{
		return current != null && stepIndex < current.steps.Count ? current.steps[stepIndex] : null;
	}

	private void ShowStep()
	{
		Step step = CurrentStep();
		if (step == null)
		{
			Finish();
			return;
		}
		canTapTutorialButtons = step.tap;
		if (!string.IsNullOrEmpty(step.windowPrefab))
		{
			ShowWindow(false);
			OpenStepWindow(step.windowPrefab);
			return;
		}
		if (string.IsNullOrEmpty(step.msg))
		{
			ShowWindow(false);
			return;
		}
		string text = SingletonMonoBehaviour<MessageData>.Instance.Get("default", step.msg);
		if (messageLabel != null)
		{
			messageLabel.text = string.Format(text, param1, param2);
		}
		ShowWindow(true);
	}

	// ステップの画面を開き, その EventObject が終わりを知らせたら閉じて次へ
	private void OpenStepWindow(string prefab)
	{
		GameObject obj = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load(prefab) as GameObject);
		EventObject ev = obj.GetComponent<EventObject>();
		ev.callBack = param =>
		{
			ev.callBack = null;
			Destroy(obj);
			Next();
		};
	}

	private void ShowWindow(bool show)
	{
		if (window != null)
		{
			window.SetActive(show);
		}
	}

	private void Next()
	{
		stepIndex++;
		ShowStep();
	}

	private void Finish()
	{
		EventDef def = current;
		current = null;
		stepIndex = 0;
		ShowWindow(false);

		// 回想: クリア後のイベントを続けて再生する
		if (!string.IsNullOrEmpty(reserveClearTrigger) && (def.trigger == "dive" || def.trigger == "dive_special"))
		{
			string trigger = reserveClearTrigger;
			reserveClearTrigger = string.Empty;
			if (Start(trigger, def.id))
			{
				return;
			}
		}

		// イベントシーンから次のシーンへ
		if (Application.loadedLevelName == "MpEvent")
		{
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(string.IsNullOrEmpty(def.scene) ? "MpMenu" : def.scene);
		}
	}

	/// <summary>
	/// A touch of the player: index of the button, icon or enemy touched. A message goes on with
	/// any touch; a select step only with its own index (TOUCH_SELECT_CLEAR for an enemy).
	/// </summary>
	public void Touch(int idx)
	{
		Step step = CurrentStep();
		if (step == null || step.end != NO_END)
		{
			return;
		}
		if (step.select != NO_SELECT && idx != step.select && idx != TOUCH_SELECT_CLEAR)
		{
			return;
		}
		Next();
	}

	// イベントウィンドウのタップ
	void OnClick()
	{
		if (IsActive())
		{
			Touch(NO_SELECT);
		}
	}

	/// <summary>
	/// The game reports that something of kind has ended; an end step waiting for it goes on.
	/// </summary>
	public void End(int kind)
	{
		Step step = CurrentStep();
		if (step != null && step.end == kind)
		{
			Next();
		}
	}

	// メッセージ表示中か
	public bool IsActive()
	{
		Step step = CurrentStep();
		return step != null && step.select == NO_SELECT && step.end == NO_END && !string.IsNullOrEmpty(step.msg);
	}

	public bool IsSelectEvent()
	{
		Step step = CurrentStep();
		return step != null && step.select != NO_SELECT;
	}

	// 選択ステップで押すべきインデックス
	public int SelectIndex
	{
		get
		{
			Step step = CurrentStep();
			return step != null ? step.select : NO_SELECT;
		}
	}

	public bool IsGameEvent()
	{
		return gameEvent;
	}

	public void ResetGameEvent()
	{
		gameEvent = false;
	}

	/// <summary>
	/// Stops the running event without what follows it.
	/// </summary>
	public void Reset()
	{
		current = null;
		stepIndex = 0;
		reserveClearTrigger = string.Empty;
		ShowWindow(false);
	}

	/// <summary>
	/// Asks for an event to be played by the event scene (MpEvent).
	/// </summary>
	public void Request(string trigger, int id, int param = 0)
	{
		requestTrigger = trigger;
		requestId = id;
		requestParam = param;
	}

	public void RequestReject()
	{
		requestTrigger = string.Empty;
		reserveEventTrigger = string.Empty;
	}

	public string GetRequestEventTrigger()
	{
		return string.IsNullOrEmpty(reserveEventTrigger) ? requestTrigger : reserveEventTrigger;
	}

	/// <summary>
	/// Starts the requested event when it has this trigger; true when it started.
	/// </summary>
	public bool RequestUpdate(string trigger)
	{
		if (string.IsNullOrEmpty(trigger) || trigger != requestTrigger)
		{
			return false;
		}
		string t = requestTrigger;
		RequestReject();
		return Start(t, requestId, requestParam);
	}
}
