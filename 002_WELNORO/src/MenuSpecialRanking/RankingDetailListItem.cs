/*
 * One row of a ranking detail list. Its setters fill labels and sprites from a player's entry, and
 * a tap on the row's button invokes the assignable OnClick action. SetScore and SetClearDateTime
 * write to the same score label, so the later call wins.
 */
using System;
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingDetailListItem : MonoBehaviour
    {
        //## inspector ##########################
        [SerializeField] private UILabel userName = null;
        [SerializeField] private UILabel score = null;
        [SerializeField] private UILabel userRank = null;

        [SerializeField] private UISprite rankingFrame = null;
        [SerializeField] private UILabel ranking = null;
        [SerializeField] private UITexture faceIcon = null;
        [SerializeField] private UISprite emblem = null;
        [SerializeField] private ButtonObject button;
        [SerializeField] private GameObject noContinue = null;

        /// <summary>
        /// OnClick is assigned by the list owner and read only at tap time, so it can be set after
        /// Start.
        /// </summary>
        public Action OnClick;

        //## MonoBehaviours ##########################
        public void Start()
        {
            //タップのイベント
            this.button.callBack = (_, __) => {
                OnClick.Exec();
            };
        }

        public void SetUserName(string name)        { this.userName.text = name; }
        /// <summary>
        /// The score gets group separators and no decimals, so 1234567 gives "1,234,567" under a
        /// culture that groups with commas.
        /// </summary>
        public void SetScore(long score)            { this.score.text = string.Format("{0:#,0}", score); }
        public void SetClearDateTime(long dateTime) {
            var unixBeginning = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The value is taken as milliseconds since the Unix epoch in UTC. For example,
            // 86400000 becomes 1970/01/02 00:00:00 UTC, which is then converted to device local
            // time and shown as date and time on two lines.
            var timeSpanMillisec = new TimeSpan(dateTime * TimeSpan.TicksPerMillisecond);
            var serverNow = unixBeginning.Add(timeSpanMillisec);
            this.score.text = serverNow.ToLocalTime().ToString("yyyy/MM/dd\nHH:mm:ss");
        }

        public void SetUserRank(int rank)           { this.userRank.text = string.Format("Rank {0}", rank); }


        public void SetRanking(int ranking)
        {
            // Ranks 1 to 3 use their own plates, such as "ranking_plate_s_02", and hide the number
            // label. Every other rank, including 0 or a negative one, gets plate 04 with the rank
            // formatted into the "rank_rank" message.
            switch (ranking) {
                case 1: case 2: case 3:
                    this.rankingFrame.spriteName = string.Format("ranking_plate_s_{0:D2}", ranking);
                    this.ranking.gameObject.SetActive(false);
                    break;
                default :
                    this.rankingFrame.spriteName = "ranking_plate_s_04";
                    this.ranking.gameObject.SetActive(true);
                    var message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank");
                    this.ranking.text = string.Format(message, ranking);
                    break;
            }
        }

        public void SetFaceIcon(int diverID)
        {
            // ID 0 means no face, and the previous texture is left as it is.
            if(diverID == 0) return;
            var diverSet = RootController.Instance.diverData.DiverSets[diverID];
            // image_id is padded to four digits, so 37 requests "chF_0037" with the ".png"
            // extension argument.
            MenuUtil.TextureASync(this.faceIcon.gameObject, null, string.Format("chF_{0:D4}", diverSet.image_id), null, ".png");
        }

        public void SetEmblem(int gradeRank)
        {
            // The grade is padded to two digits, so grade 5 gives "grade_05".
            var spriteName = string.Format("grade_{0:D2}", gradeRank);
            MenuUtil.SpriteName(this.emblem.gameObject, null, spriteName);
        }
    }
}
