/*
 * Shows a combo rate on its label with one decimal, so 2.46 reads 2.5.
 */
using UnityEngine;

public class prd_combo : MonoBehaviour
{
	[SerializeField]
	private UILabel rateTextUILabel;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetComboRate(float comboValue)
	{
		this.rateTextUILabel.text = comboValue.ToString("f1");
	}
}
