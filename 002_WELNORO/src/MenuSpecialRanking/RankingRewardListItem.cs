/*
 * List entry for a ranking reward that shows a stage name and switches between joined and
 * not-joined markers.
 */
using UnityEngine;
namespace MenuSpecialRanking
{
    public class RankingRewardListItem : MonoBehaviour
    {
        [SerializeField] private UILabel stageName = null;
        [SerializeField] private GameObject rankingTyepIcon;
        [SerializeField] private GameObject join = null;
        [SerializeField] private GameObject notJoin = null;

        public void SetStageName(string name) { this.stageName.text = name; }

        public void SetClearCount(int count)
        {
            // A positive count shows the joined marker, and zero or less shows the other.
            var flag = count > 0;
            this.join.SetActive(flag);
            this.notJoin.SetActive(!flag);
        }
    }
}
