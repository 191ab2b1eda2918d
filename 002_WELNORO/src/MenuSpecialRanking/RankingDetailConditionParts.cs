/*
 * Fills one condition row: SetText writes the title, condition and element labels. SetDiver and
 * SetElement each add one icon to their own table and reposition it, so they can be called
 * repeatedly per row. Diver icons take face, attributes and rarity from the shared diver data and
 * open that diver's profile when tapped.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
	public class RankingDetailConditionParts : MonoBehaviour
	{
		[SerializeField]
		UILabel m_LabelTitle;
		[SerializeField]
		UILabel m_LabelCondition;
		[SerializeField]
		UITable m_TableDiverIcons;
		[SerializeField]
		UITable m_TableElementIcons;
		[SerializeField]
		UILabel m_LabelElement;

		public void SetText(string Title, string Body, string Element = "")
		{
			m_LabelTitle.text = Title;
			m_LabelCondition.text = Body;
			m_LabelElement.text = Element;
		}

		public void SetDiver(int DiverId)
		{
			// DiverId is used directly as the key into DiverSets.
			DiversData.DiverData divData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[DiverId];
			// ダイバー
			GameObject iconObject = NGUITools.AddChild(m_TableDiverIcons.gameObject, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
			if (iconObject != null)
			{
				FaceIconSimpleObject data = iconObject.GetComponent<FaceIconSimpleObject>();
				data.SetFaceIcon(divData.image_id);
				data.SetAttribute((ELEMENT)divData.attribution);
				data.SetSubAttribute((ELEMENT)divData.attribution_sub);
				data.SetRarity(divData.rarity);
				// The lambda captures this call's DiverId, so each icon opens its own diver's
				// profile.
				EventDelegate.Add(iconObject.GetComponent<UIButton>().onClick, new EventDelegate(() => {OnClick_Icon(DiverId);}));
				// Without this component, dragging on an icon would not scroll the surrounding
				// list.
				iconObject.AddComponent<UIDragScrollView>(); //親から継承しないみたい
			}
			m_TableDiverIcons.Reposition();
		}

		public void OnClick_Icon(int DiverId)
		{
			Menu.MenuSubRoot.OpenProfileDiverID(DiverId, false, null, true);
		}

		public void SetElement(ELEMENT elementID)
		{
			// The element table is switched on only when the first element arrives, so rows
			// without elements keep it as the prefab left it.
			m_TableElementIcons.gameObject.SetActive(true);
			GameObject elementObj = NGUITools.AddChild(m_TableElementIcons.gameObject, Resources.Load("ElementObject") as GameObject);
			if(elementObj != null)
			{
				ElementObject elementObjScript = elementObj.GetComponent<ElementObject>();
				elementObjScript.ElementIDSmall = elementID;
				elementObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);	//それっぽくしとく
				elementObj.AddComponent<UIDragScrollView>(); //親から継承しないみたい
			}
			m_TableElementIcons.Reposition();
		}

	}
}
