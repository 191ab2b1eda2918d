using UnityEngine;

/// <summary>
/// Types the text of the label on this object one character at a time.
/// </summary>
public class TypewriterEffectEx : MonoBehaviour
{
	public int charsPerSecond = 20;

	UILabel label;
	string fullText = string.Empty;
	int shown;
	float time;

	/// <summary>
	/// text を最初から打ち直す.
	/// </summary>
	public void Reset(string text)
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		fullText = text ?? string.Empty;
		shown = 0;
		time = 0f;
		if (label != null)
		{
			label.text = string.Empty;
		}
	}

	void Update()
	{
		if (label == null || shown >= fullText.Length)
		{
			return;
		}
		time += Time.deltaTime;
		int count = Mathf.Min(fullText.Length, (int)(time * charsPerSecond));
		if (count != shown)
		{
			shown = count;
			label.text = fullText.Substring(0, shown);
		}
	}
}
