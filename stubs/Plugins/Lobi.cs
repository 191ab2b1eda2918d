// Stands in for the Lobi REC SDK's Unity bridge (Beltelio.Lobi.SDK.LobiRecBridge), the gameplay
// video recorder and sharing service. A plain stand-in, not the real SDK: the service is not
// rebuilt. Recording is not supported here, so IsSupported answers false and nothing is captured;
// each call is logged.
using UnityEngine;

namespace Beltelio.Lobi.SDK
{
	public static class LobiRecBridge
	{
		public static bool IsSupported()
		{
			return false;
		}

		public static bool IsCapturing()
		{
			return false;
		}

		public static void StartCapturing()
		{
			Debug.Log("LobiRecBridge.StartCapturing: recording is not supported here");
		}

		public static void StopCapturing()
		{
			Debug.Log("LobiRecBridge.StopCapturing");
		}

		public static void SetCapturePerFrame(int capturePerFrame)
		{
			Debug.Log("LobiRecBridge.SetCapturePerFrame(" + capturePerFrame + ")");
		}

		public static void SetGameSoundVolume(float volume)
		{
			Debug.Log("LobiRecBridge.SetGameSoundVolume(" + volume + ")");
		}

		public static void SetPreventSpoiler(bool preventSpoiler)
		{
			Debug.Log("LobiRecBridge.SetPreventSpoiler(" + preventSpoiler + ")");
		}

		public static void PresentLobiPost(string title, string postDescription, long score, string category, string metaJson)
		{
			Debug.Log("LobiRecBridge.PresentLobiPost(" + title + ", " + score + ", " + category + "): not available here");
		}

		public static void PresentLobiPlay()
		{
			Debug.Log("LobiRecBridge.PresentLobiPlay(): not available here");
		}

		public static void PresentLobiPlay(string userExid, string category, bool letsPlay, string metaJson)
		{
			Debug.Log("LobiRecBridge.PresentLobiPlay(" + category + "): not available here");
		}
	}
}
