using System.Collections.Generic;
using UnityEngine;

namespace Gallerex.Sdk.Manager
{
	/// <summary>
	/// Tabs at the bottom of the diver profile window: one page and one "selected" look per tab, in
	/// Diver_Tabs order. Only the chosen tab's page is shown.
	/// </summary>
	public class BottomTabManager : MonoBehaviour
	{
		[SerializeField]
		List<GameObject> _pages = null;
		[SerializeField]
		List<GameObject> _selected = null;

		public void setTab(Diver_Tabs tab)
		{
			for (int i = 0; i < _pages.Count; ++i)
			{
				_pages[i].SetActive(i == (int)tab);
			}
			for (int i = 0; i < _selected.Count; ++i)
			{
				_selected[i].SetActive(i == (int)tab);
			}
		}
	}
}
