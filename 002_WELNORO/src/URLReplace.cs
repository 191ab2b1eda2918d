/*
 * Fills "{name}" placeholders in URLs, either inside the fragment or query only, or anywhere in
 * the string.
 */
using System;
using System.Collections.Generic;

public static class URLReplace
{
	public enum ReplaceTarget
	{
		Fragment,
		Query
	}

	public static string TargetChange(string url, ReplaceTarget target_place, string old, string @new)
	{
		UriBuilder uriBuilder = new UriBuilder(url);
		System.Reflection.PropertyInfo propertyInfo = uriBuilder.GetType().GetProperty(Enum.GetName(typeof(ReplaceTarget), target_place));
		string text = (string)propertyInfo.GetValue(uriBuilder, null);
		text = Uri.UnescapeDataString(text.Remove(0, 1));
		propertyInfo.SetValue(uriBuilder, text.Replace("{" + old + "}", @new), null);
		return Uri.UnescapeDataString(uriBuilder.Uri.AbsoluteUri);
	}

	/// <summary>
	/// Plain text replacement of each "{key}" across the whole URL, in dictionary order.
	/// </summary>
	public static string ForceChange(string url, Dictionary<string, string> changes)
	{
		foreach (KeyValuePair<string, string> change in changes)
		{
			url = url.Replace("{" + change.Key + "}", change.Value);
		}
		return url;
	}
}
