/*
 * Drives a footer item's numeric badge, animated text label and exclamation marker, hiding each
 * label when it has nothing to show.
 */
using UnityEngine;

public class FooterParts : MonoBehaviour
{
	[SerializeField] UILabel badgeLabel;
	[SerializeField] UILabel animLabel;
	[SerializeField] GameObject exclamationObj;
		
	public void SetBadge(int value)
	{
		// Counts above 99 are capped, so 150 shows 99; zero or negative hides the badge.
		var limitValue = (value > 99) ? 99 : value;

		if(limitValue > 0){
			badgeLabel.gameObject.SetActive (true);
			badgeLabel.text = limitValue.ToString ();
		} else {
			badgeLabel.gameObject.SetActive (false);
		}
	}

	public void SetAnimLabel(string str)
	{
		if(string.IsNullOrEmpty(str)) {
			animLabel.gameObject.SetActive (false);
		} else {
			animLabel.gameObject.SetActive (true);
			animLabel.text =str;
		}
	}

	public void ActiveExclamation(bool flag)
	{
		exclamationObj.SetActive(flag);
	}
}
