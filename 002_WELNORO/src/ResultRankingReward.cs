/*
 * Holds inspector-assigned labels for score, points and reward points, plus item and face icon
 * objects, for a ranking result view.
 */
using UnityEngine;

public class ResultRankingReward : MonoBehaviour
{
    public UILabel lblScore;
    public UILabel lblPoint;
    public UILabel lblRewardPoint;
    public GameObject itemIcon;
    public GameObject _faceIconObject;
}
