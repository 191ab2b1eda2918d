/*
 * Draws one prize row inside a rank band, choosing the icon by reward category. A diver reward
 * gets a face icon built from the player's diver data, and the other diver category gets a face
 * icon filled through FaceIconSimpleObject. Any other category gets an item icon set on the row
 * object passed in.
 */
using ServerClientAPI.ResponseData;
using UnityEngine;

public class RankingRewardSubItem : MonoBehaviour
{
    public UILabel Desc;

    public GameObject Icon;
    
    public GameObject _prefabFaceIconSimple;

    public void makeSubItem(GameObject obj, SpecialRankingRewardData list)
    {
        var spriteName = SaveData.GetIconSpriteName(list.reward_item_icon);

        if (list.reward_category == (int)MISSON_REWARD_CATEGORY.MISSION_DIVER)
        {
            // The reward item id indexes the diver set data to get the image id, attribute and
            // rarity.
            var diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[list.reward_item_id];
            GameObject obj2 = NGUITools.AddChild(Icon, _prefabFaceIconSimple);
            if (obj2 != null)
            {
                // The texture name pads the image id to four digits, so image id 12 gives
                // "chF_0012".
                MenuUtil.TextureASync(obj2, "faceicon", "chF_"+string.Format("{0:D4}", diver.image_id), null, ".png");
                // The attribute icon and frame share the element suffix, and the rarity frame uses
                // MenuFaceIcon's rarity suffix.
                MenuUtil.SpriteName(obj2, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT) diver.attribution));
                MenuUtil.SpriteName(obj2, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT) diver.attribution));
                MenuUtil.SpriteName(obj2, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
            }
            
            Desc.text = list.subject;
        }
        else if (list.reward_category == (int)MISSON_REWARD_CATEGORY.MISSION_DIVER_CS)
        {
            var simpleObj = NGUITools.AddChild(Icon, _prefabFaceIconSimple);
            if (simpleObj != null)
            {
                var simpleFaceIcon = simpleObj.GetComponent<FaceIconSimpleObject>();
                simpleFaceIcon.MakeCSItem(list.reward_item_id);
            }
            
            Desc.text = list.subject;
        }
        else
        {
            // The item icon is drawn on the row object itself with the "pos" key, using the
            // sprite, frame, background and color looked up from reward_item_icon at 64 pixels.
            MenuUtil.SetItemIcon(obj, "pos",
                SaveData.GetIconSpriteName(list.reward_item_icon),
                SaveData.GetIconFrameSpriteName(list.reward_item_icon),
                SaveData.GetIconBGSpriteName(list.reward_item_icon),
                SaveData.GetIconSpriteColor(list.reward_item_icon),
                -1, 64);

            // The description is set only when item_info is present; otherwise Desc keeps the
            // prefab's text.
            if (list.item_info != null)
            {
                Desc.text = list.subject;
            }
        }
    }
}
