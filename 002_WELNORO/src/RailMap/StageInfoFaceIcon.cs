/*
 * Draws a diver's face icon in the stage popup. The face texture is loaded asynchronously by image
 * id. The frame, attribute and rarity sprites are picked by name from the element suffix and the
 * rarity suffix.
 */
using UnityEngine;
using System;

namespace RailMap
{
    public class StageInfoFaceIcon : MonoBehaviour
    {
        [SerializeField] UISprite m_iconMaterial;
        [SerializeField] UISprite m_attributeIcon;
        [SerializeField] UISprite m_attributeFrame;
        [SerializeField] UISprite m_rareFrame;
        [SerializeField] UISprite m_attributeSubIcon;

        public void SetDiverImage(int imageId)
        {
            // Image id 12 becomes "chF_0012", loaded into the "faceicon" child.
            MenuUtil.TextureASync(this.gameObject, "faceicon", String.Format("chF_{0:D4}", imageId));
        }

        /// <summary>
        /// 属性をセット
        /// </summary>
        /// <param name="attribute">顔アイコンのモード</param>
        public void SetAttribute(ELEMENT attribute)
        {
            var suffix = attribute.Suffix();
            m_iconMaterial.spriteName = "party_faceicon_frame_" + suffix;
            m_attributeIcon.spriteName = "atb_icon_48_" + suffix;
            m_attributeFrame.spriteName = "atb_frame_" + suffix;
        }

        /// <summary>
        /// サブ属性をセット
        /// </summary>
        /// <param name="attributeSub">顔アイコンのモード</param>
        public void SetAttributeSub(ELEMENT attributeSub)
        {
            // For NONE the sub attribute icon is left untouched, so it keeps whatever active state
            // it already had.
            if (attributeSub != ELEMENT.NONE)
            {
                m_attributeSubIcon.gameObject.SetActive(true);
                m_attributeSubIcon.spriteName = "atb_icon_48_" + attributeSub.Suffix();
            }
        }

        /// <summary>
        /// レアリティをセット
        /// </summary>
        public void SetRarity(int rarity)
        {
            // The rarity suffix comes from MenuFaceIcon, so it shares the frame prefix used by
            // SetAttribute on another sprite.
            m_rareFrame.spriteName = "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(rarity);
        }
    }
}
