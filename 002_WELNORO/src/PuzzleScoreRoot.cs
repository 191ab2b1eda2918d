/*
 * Shows the running score total and queues score popups. One PuzzleScoreAddValue child is spawned
 * every 0.5 seconds in arrival order. Each Toast call starts ToastProc, but isRunning makes extra
 * starts exit at once, so one loop drains the queue, including toasts added while it waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleScoreRoot : MonoBehaviour
{
	[SerializeField] private UILabel value;
	[SerializeField] private GameObject addValuePrefab;
	[SerializeField] private Animator animator;


	/// <summary>
	/// A FIFO queue, so popups appear in the order Toast was called.
	/// </summary>
	Queue<PuzzleScoreToast> puzzleScoreToastList = new Queue<PuzzleScoreToast>();

    private class PuzzleScoreToast
	{
		public long score;
		public UnityEngine.Events.UnityAction callback;

		public PuzzleScoreToast(long score, UnityEngine.Events.UnityAction callback)
		{
			this.score = score;
			this.callback = callback;
		}

	}
	
	private bool isRunning;

	public void SetScore(long score)
	{
		value.text = score.ToString("#,0");
	}

	public void EnableSlipPosition()
	{
		animator.SetBool("move", true);
	}

	public void DisableSlipPosition()
	{
		animator.SetBool("move", false);
	}
	
	public void Toast(long score, UnityEngine.Events.UnityAction callback = null)
	{
		puzzleScoreToastList.Enqueue(new PuzzleScoreToast(score, callback));
		
		StartCoroutine("ToastProc");
	}
	
	private IEnumerator ToastProc()
	{
		// A loop is already draining the queue and will pick up the new entry, so this extra
		// coroutine ends here.
		if( isRunning )
		{
			yield break;
		}
		
		isRunning = true;


		while( puzzleScoreToastList.Count > 0 )
		{
			var toast = puzzleScoreToastList.Dequeue();

			var addValue = NGUITools.AddChild( gameObject, addValuePrefab ).GetComponent<PuzzleScoreAddValue>();
			addValue.Toast(toast.score, toast.callback);
			
			// Spaces the popups so they don't stack on top of each other.
			yield return new WaitForSeconds(0.5f);
		}

	

		// Cleared only after the queue is empty, so the next Toast starts a new loop.
		isRunning = false;
		yield break;
	}
}
