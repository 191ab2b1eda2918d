/*
 * Shows an over dive skill's icon and description. Setup with null hides both widgets, and any
 * other value runs Apply to show them. The icon texture is loaded by name through
 * GameResourceManager and assigned in the load callback, so it appears only after loading. The
 * description text is data.ToString().
 */
using UnityEngine;


using LitJson;

public class UIViewOverDiveSkill : MonoBehaviour {

    [SerializeField]
    public UITexture icon;
    [SerializeField]
    public UILabel	description;

    public OverDiveSkillData data;

    public virtual void Setup( OverDiveSkillData data )
    {
        this.data = data;
        if (data == null)
        {
            if (icon)
            {
                icon.gameObject.SetActive(false);
            }
            if (description)
            {
                description.gameObject.SetActive(false);
            }
        }
        else
        {
            Apply();
        }
    }

    /// <summary>
    /// ContextMenu lets Apply be run from the inspector on the current data.
    /// </summary>
    [ContextMenu("Apply")]
    void Apply()
    {
        if (icon)
        {
            icon.gameObject.SetActive(true);
            var iconName = data.skill_icon;
            // An empty icon name leaves the widget's existing texture in place.
            if (!string.IsNullOrEmpty(iconName))
            {
                Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(iconName,
                    delegate()
                {
                    icon.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(iconName);
                });
            }
        }
        if (description)
        {
            description.gameObject.SetActive(true);
            description.text = data.ToString();
        }
    }

}
