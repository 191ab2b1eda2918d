/*
 * Shows a face icon: element-based sprites for the attribute icon, frame and background, a rarity
 * frame, and a face texture loaded asynchronously from the faceicon group. SetAttribute skips any
 * unassigned sprite, while the other setters assume every serialized reference is assigned.
 * MakeCSItem instead loads a skill icon found by id in a shared dictionary and hides all frames.
 */
using UnityEngine;

public class FaceIconSimpleObject : MonoBehaviour {
	[SerializeField] GameObject	m_attributeSubObject;
	[SerializeField] UISprite	m_attribute;
	[SerializeField] UISprite	m_attributeSub;
	[SerializeField] UISprite	m_frame;
	[SerializeField] UISprite	m_rareFrame;
	[SerializeField] UISprite	m_attributeBg;

	public void SetAttribute(ELEMENT attribution)
	{
		var suffix = ElementUtil.Suffix(attribution);

		if (m_attribute	!= null) m_attribute.spriteName		= "atb_icon_48_" + suffix;
		if (m_frame		!= null) m_frame.spriteName			= "atb_frame_" + suffix;
		if (m_attributeBg != null) m_attributeBg.spriteName	= "party_faceicon_frame_" + suffix;
	}

	public void SetSubAttribute(ELEMENT subAttribution)
	{
		// A real sub element halves the main icon's fill so the sub icon shows beside it; NONE
		// changes nothing, leaving any earlier sub state as it was.
		if (subAttribution != ELEMENT.NONE) {
			m_attributeSubObject.SetActive(true);
			m_attributeSub.spriteName = "atb_icon_48_" + ElementUtil.Suffix(subAttribution);
			m_attribute.fillAmount = 0.5f;
		}
	}

	public void SetRarity(int rarity)
	{
		m_rareFrame.spriteName = "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(rarity);
	}

	public void SetFaceIcon(int imageId)
	{
		// Ids are zero-padded to four digits, e.g. 7 gives chF_0007, while 12345 keeps all five
		// digits.
		var iconName = "chF_" + string.Format("{0:D4}", imageId);

		MenuUtil.TextureASync(gameObject, "faceicon", iconName, null, ".png");
	}

	public void SetFaceIcon(string iconName)
	{
		MenuUtil.TextureASync(gameObject, "faceicon", iconName, null, ".png");
	}

	public void HideFrames()
	{
		m_attribute.gameObject.SetActive(false);
		m_attributeSub.gameObject.SetActive(false);
		m_frame.gameObject.SetActive(false);
		m_rareFrame.gameObject.SetActive(false);
		m_attributeBg.gameObject.SetActive(false);
	}

    public void MakeCSItem(int sid)
    {
        var dict = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        // Unknown ids do nothing; a known id with an empty icon name still hides the frames.
        if (dict.ContainsKey(sid))
        {
            if (!string.IsNullOrEmpty(dict[sid].skill_icon))
            {
                MenuUtil.TextureASync(gameObject, "faceicon", dict[sid].skill_icon, null, ".png");
            }
            HideFrames();
        }
    }

}
