/*
 * Drives the body of a diver slot. SetFaceIcon, SetAttributeMat and SetLevel fill an occupied
 * slot, while SetDefault turns it into an empty slot by showing the absence icon and the element
 * frame and hiding the level.
 */
using UnityEngine;

namespace Enemy
{
    /// <summary>
    /// ダイバー情報 (MenuDiverInfo) の本体. 顔アイコン, 属性の下敷き, レベル.
    /// </summary>
    public class DiverInfo_Body : MonoBehaviour
    {
        [SerializeField]
        private MenuFaceIcon _faceIcon = null;  // 顔アイコン

        [SerializeField]
        private UISprite _attributeMat = null;  // 属性の下敷き

        [SerializeField]
        private GameObject _levelObject = null; // レベル表示

        [SerializeField]
        private UILabel _levelLabel = null;

        public void SetFaceIcon(SaveData.DiverInfo info, DiversData.DiverData data)
        {
            _faceIcon.SetFaceIcon(info, data);
        }

        public void SetAttributeMat(int attribute)
        {
            // The sprite name is built from the element suffix, so each element needs a matching
            // atb_frame_ sprite; SetDefault also runs this with -1.
            _attributeMat.spriteName = "atb_frame_" + ElementUtil.Suffix((ELEMENT)attribute);
        }

        public void SetLevel(int level)
        {
            _levelObject.SetActive(true);
            _levelLabel.text = level.ToString();
        }

        public void HideLevel()
        {
            _levelObject.SetActive(false);
        }

        // 空き枠 (element が -1 なら属性なし)
        public void SetDefault(int element)
        {
            _faceIcon.SetFaceIconAbsence(element);
            SetAttributeMat(element);
            HideLevel();
        }

        // マスター (ランキング) の枠
        public void SetMaster(int frame)
        {
            _faceIcon.SetMasterImg(frame);
        }
    }
}
