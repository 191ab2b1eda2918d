/*
 * Shows the diver's life, attack and heal as plain numbers, and setDefault blanks all three labels
 * for an empty slot.
 */
using UnityEngine;

namespace Enemy
{
    /// <summary>
    /// ダイバー情報 (MenuDiverInfo) のステータス 3 項目.
    /// </summary>
    public class DiverInfo_States : MonoBehaviour
    {
        [SerializeField]
        private UILabel _hp = null;     // 体力

        [SerializeField]
        private UILabel _atk = null;    // 攻撃

        [SerializeField]
        private UILabel _heal = null;   // 回復

        /// <summary>
        /// Shows or hides the whole stats block rather than the single labels.
        /// </summary>
        public void setActive(bool flag)
        {
            gameObject.SetActive(flag);
        }

        // 空き枠の表示
        public void setDefault()
        {
            _hp.text = string.Empty;
            _atk.text = string.Empty;
            _heal.text = string.Empty;
        }

        public void setHP(int value)
        {
            // Values are written with ToString and no formatting, so 12000 shows as 12000 with no
            // separators.
            _hp.text = value.ToString();
        }

        public void setAtk(int value)
        {
            _atk.text = value.ToString();
        }

        public void setHeal(int value)
        {
            _heal.text = value.ToString();
        }
    }
}
