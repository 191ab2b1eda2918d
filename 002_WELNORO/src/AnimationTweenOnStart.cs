/*
 * On each enable, restarts UI tweens from their beginning by walking this object's hierarchy.
 */
using UnityEngine;

public class AnimationTweenOnStart : MonoBehaviour
{
	public AnimationTweenOnStart()
	{
	}

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	/// <summary>
	/// Every call resets and replays each active UITweener found in the scene, not only those under
	/// obj, then recurses into each child.
	/// </summary>
	private void traverseReset(GameObject obj)
	{
		UITweener[] list = FindObjectsOfType(typeof(UITweener)) as UITweener[];
		foreach(UITweener t in list)
		{
			t.ResetToBeginning();
			t.PlayForward();
		}

		int childCount = obj.transform.childCount;
		for (int i = 0; i != childCount; ++i) {
			traverseReset(obj.transform.GetChild(i).gameObject);
		}
	}

	private void OnEnable()
	{
		traverseReset(gameObject);
	}
}
