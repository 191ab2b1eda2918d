/*
 * List entry for a past ranking. It shows the stage name, picks an attribute icon from the ranking
 * type, and switches between joined and not-joined markers from a clear count.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public class PastRankingListItem : MonoBehaviour
    {
        [SerializeField] private UILabel stageName = null;
        [SerializeField] private GameObject rankingTyepIcon;
        [SerializeField] private GameObject join = null;
        [SerializeField] private GameObject notJoin = null;

        public void SetCategory(int rankingType, int attribute)
        {
            var suffix = string.Empty;
            // Type 1 uses the fixed suffix "e" and type 2 takes the suffix from the attribute's
            // element. Any other type leaves the suffix empty.
            switch (rankingType) {
                case 1: suffix = "e"; break;
                case 2:
                    var element = ElementUtil.Element(attribute);
                    suffix = ElementUtil.Suffix(element);
                    break;
            }
            var spriteName = string.Format("atb_icon_128_{0}", suffix);
            MenuUtil.SpriteName(this.rankingTyepIcon, null, spriteName);
        }

        public void SetStageName(string name) { this.stageName.text = name; }

        public void SetClearCount(int count)
        {
            // A count of zero or less shows the not-joined marker.
            var flag = count > 0;
            this.join.SetActive(flag);
            this.notJoin.SetActive(!flag);
        }
    }
}
