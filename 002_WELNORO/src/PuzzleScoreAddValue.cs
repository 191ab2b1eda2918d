/*
 * Shows one floating "+score" popup and tints a second "ghost" label by the size of the score. The
 * stored callback runs and the object is destroyed when OnAnimationEnd runs.
 */
using UnityEngine;

public class PuzzleScoreAddValue : MonoBehaviour
{
	[SerializeField] private UILabel value;
	[SerializeField] private UILabel ghost;
	[SerializeField] private Animator valueAnimator;

	private UnityEngine.Events.UnityAction callback;

	public void Toast(long score, UnityEngine.Events.UnityAction callback)
	{
		// Example: 1234567 becomes "+1,234,567" under a culture that groups digits with commas.
		string scoreString = "+" + score.ToString("#,0");

		// Below 100000 there is no ghost. Below 1000000 it is white, below 10000000 it is yellow,
		// and otherwise it is red.
		if (score < 100000)
		{
			ghost.gameObject.SetActive(false);
		}
		else
		{
			if (score < 1000000)
			{
				ghost.gameObject.SetActive(true);
				// Keeps the label's current alpha so that only the tint changes.
				ghost.color = new Color(1f, 1f, 1f, ghost.color.a);
			}
			else if (score < 10000000)
			{
				ghost.gameObject.SetActive(true);
				ghost.color = new Color(1f, 1f, 0f, ghost.color.a);
			}
			else
			{
				ghost.gameObject.SetActive(true);
				ghost.color = new Color(1f, 30f / 255f, 30f/ 255f, ghost.color.a);
			}
			
		}
		value.text = scoreString;
		if( ghost.gameObject.activeSelf )
		{
			ghost.text = scoreString;
		}

		// Stored so that OnAnimationEnd can call it after the animation, not now.
		this.callback = callback;

		StartAnimation();
	}

	private void StartAnimation()
	{
		valueAnimator.SetTrigger("start");
	}

	void OnAnimationEnd()
	{
		if(callback != null)
		{
			callback();
		}
		
		DestroyObject(gameObject);
	}
}
