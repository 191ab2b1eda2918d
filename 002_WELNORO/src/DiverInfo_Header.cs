using System.Collections.Generic;
using UnityEngine;

namespace Enemy
{
    /// <summary>
    /// ダイバー情報 (MenuDiverInfo) のヘッダー. 枠の種類の印とレア度の星.
    /// </summary>
    public class DiverInfo_Header : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _mats = null;  // 種類ごとの印 (MenuDiverInfo.Type の順, 0 は印なし)

        [SerializeField]
        private List<GameObject> _stars = null; // 星 (左から)

        public void setActive(bool flag)
        {
            gameObject.SetActive(flag);
        }

        // 空き枠の表示
        public void setDefault()
        {
            setMatType(0);
            setStars(0);
        }

        // 種類 (1:メンバー外 2:リーダー 3:ヘルプ) の印だけを出す
        public void setMatType(int type)
        {
            for (int i = 0; i < _mats.Count; i++)
            {
                _mats[i].SetActive(i == type);
            }
        }

        // 星を num 個出す
        public void setStars(int num)
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                _stars[i].SetActive(i < num);
            }
        }
    }
}
