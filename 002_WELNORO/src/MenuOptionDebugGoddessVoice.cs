/*
 * Provides a debug screen for auditioning goddess voice clips. Start copies the goddess IDs from
 * the RootController data into a list, selects the first one and builds one button per entry of
 * dicGoddessVoice. The add and subtract buttons step currentIndex through that list with
 * wrap-around and refresh the name and ID labels. Each voice button calls PlayVoice, which gets
 * the clip name for that key from the current goddess's data and plays it through SoundManager
 * voice slot 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuOptionDebugGoddessVoice : MonoBehaviour
{
	[SerializeField]
	UILabel labelGoddessName;
	[SerializeField]
	UILabel labelGoddessId;
	[SerializeField]
	UILabel labelCurrentPlaying;
	[SerializeField]
	UITable tableButtons;
	[SerializeField]
	GameObject originalButton;
	GoddessesData.GoddessData currentGoddessData;
	Dictionary<int, GoddessesData.GoddessData> masterGoddessDataSets;
	int currentIndex = 0;
	List<int> masterGoddessIdList;
	/// <summary>
	/// Maps each button label to an accessor on GoddessData. The numbered keys read elements 0 to 2
	/// of the voice_18_battle, voice_18 and voice_result arrays. Buttons are created in this
	/// dictionary's enumeration order.
	/// </summary>
	Dictionary<string, System.Func<GoddessesData.GoddessData, string>> dicGoddessVoice = new Dictionary<string, System.Func<GoddessesData.GoddessData, string>>()
	{
		{ "voice_home", x => x.voice_home },
		{ "voice_select", x => x.voice_select },
		{ "voice_18_extend", x => x.voice_18_extend },
		{ "voice_18_bye", x => x.voice_18_bye },
		{ "voice_18_battle_01", x => x.voice_18_battle[0] },
		{ "voice_18_battle_02", x => x.voice_18_battle[1] },
		{ "voice_18_battle_03", x => x.voice_18_battle[2] },
		{ "voice_18_01", x => x.voice_18[0] },
		{ "voice_18_02", x => x.voice_18[1] },
		{ "voice_18_03", x => x.voice_18[2] },
		{ "voice_result_01", x => x.voice_result[0] },
		{ "voice_result_02", x => x.voice_result[1] },
		{ "voice_result_03", x => x.voice_result[2] },
	};
	
	// Use this for initialization
	void Start ()
	{
		// もろもろ
		masterGoddessDataSets = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
		// The list fixes an order for the dictionary keys, so goddesses can be addressed by index.
		masterGoddessIdList = new List<int>(masterGoddessDataSets.Keys);
		OnCurrentIndexChanged(0);
		
		// ボタン群を生成
		foreach (var voice in dicGoddessVoice)
		{
			// Copied into a local so each click delegate keeps its own key.
			var voiceID = voice.Key;
			GameObject obj = NGUITools.AddChild(tableButtons.gameObject, originalButton);
			obj.SetActive(true);
			obj.GetComponentInChildren<UILabel>().text = voiceID;
			obj.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(delegate() { this.PlayVoice(voiceID); }));
		}
		tableButtons.repositionNow = true;
	}

	public void OnClick_AddGoddessIndex()
	{
		OnCurrentIndexChanged(currentIndex + 1);
	}

	public void OnClick_SubGoddessIndex()
	{
		OnCurrentIndexChanged(currentIndex - 1);
	}

	public void OnClick_BuckButton()
	{
		Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SELECT, false, 20 );
	}

	public void OnCurrentIndexChanged(int index)
	{
		int goddessCount = masterGoddessIdList.Count;
		// With no goddesses, the index, the labels and currentGoddessData are all left as they
		// were.
		if (goddessCount == 0)
		{
			return;
		}
		// Any negative index selects the last goddess, and larger indexes wrap by modulo. For
		// example, with 5 goddesses, -1 and -3 both give 4, and 5 gives 0.
		currentIndex = index < 0 ? goddessCount - 1 : index % goddessCount;
		int goddessId = masterGoddessIdList[currentIndex];
		
		if (masterGoddessDataSets.ContainsKey (goddessId))
		{
			currentGoddessData = masterGoddessDataSets [goddessId];
			if(labelGoddessName)
			{
				labelGoddessName.text = currentGoddessData.god_name;
			}
			if(labelGoddessId)
			{
				labelGoddessId.text = goddessId.ToString();
			}
		}
	}

	public void PlayVoice(string voiceId)
	{
		// Runs before the key check, so it also runs when voiceId is not a known key.
		SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
		if(dicGoddessVoice.ContainsKey(voiceId))
		{
			var func = dicGoddessVoice[voiceId];
			var soundName = func(currentGoddessData);
			if (labelCurrentPlaying)
			{
				labelCurrentPlaying.text = soundName;
			}
			
			// The clip is loaded into slot 0 under voiceId, then played from that slot under the
			// same key.
			SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, voiceId, soundName);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, voiceId);
		}
	}
}
