/*
 * Holds inspector references for one recollection entry: button, symbol, title, description, frame
 * and a five-slot widget array. It has no behaviour of its own.
 */
using UnityEngine;
namespace MenuSpecialRanking
{
    public class RankingRecollectionParts : MonoBehaviour
    {
        public const int BOTTOM_WIDGET_INDEX = 2;

        public ButtonObject m_button;
        public UISprite     m_symbol;
        public UILabel      m_title;
        public UILabel      m_description;
        public GameObject   m_frame;
        public UIWidget[]   m_sprites = new UIWidget[5];
    }
}
