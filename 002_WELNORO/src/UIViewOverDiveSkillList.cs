/*
 * Shows over-dive skill rows in an NGUI table, optionally with a diver face icon and a separator
 * placed next to the table. Setup stores the data and diver id, then calls Apply, which grows a
 * pool of rows cloned from the prefab. Apply fills one row per data entry and hides and clears the
 * surplus rows, so the pool never shrinks. Each table reposition moves the icon anchor to the
 * table's vertical centre and the separator to its bottom. The tooltip copies a row's data to the
 * row's position and fades in and out with its TweenAlpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class UIViewOverDiveSkillList : MonoBehaviour
{
    [SerializeField]
    protected UIViewOverDiveSkill prefab;
    [SerializeField, FormerlySerializedAs("description")]
    protected UIViewOverDiveSkill tooltip;
    public UITable table;
    [SerializeField]
    protected GameObject faceIconAnchor;
    [SerializeField]
    protected Transform separator;
    protected FaceIconSimpleObject faceIcon;
    /// <summary>
    /// Static, so the face icon prefab is loaded from Resources once and shared by all instances.
    /// </summary>
    static GameObject faceIconPrefab;

    public int diverId;

    public List<OverDiveSkillData> data;
    public List<UIViewOverDiveSkill> list;

    public UIViewOverDiveSkillList()
    {
        // Created here so Apply can index and append to it without a null check.
        this.list = new List<UIViewOverDiveSkill>();
    }

    void Awake()
    {
        // The template is hidden, and AddChild clones it inactive, so Apply's SetActive decides
        // which rows are visible.
        prefab.gameObject.SetActive(false);
        table.onReposition += () =>
        {
            //tableのサイズを使って位置補正
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(table.transform, false);
            if (faceIconAnchor)
            {
                var pos = faceIconAnchor.transform.localPosition;
                // The bounds are relative to the table, so the table's local y is added. For
                // example, a centre at 40 with the table at -100 puts the anchor at -60.
                pos.y = bounds.center.y + table.transform.localPosition.y;
                faceIconAnchor.transform.localPosition = pos;
            }
            if (separator)
            {
                var pos = separator.localPosition;
                pos.y = bounds.min.y + table.transform.localPosition.y;
                separator.localPosition = pos;
            }
        };
        // The icon starts hidden; Apply shows it only when diverId is found in the diver master
        // data.
        if (faceIconAnchor ? true : false)
        {
            if (faceIconPrefab == null)
            {
                faceIconPrefab = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
            }
            var o = NGUITools.AddChild(faceIconAnchor, faceIconPrefab);
            faceIcon = o.GetComponent<FaceIconSimpleObject>();
            o.SetActive(false);
        }
    }

    public void Setup(List<OverDiveSkillData> data, int diverId = 0)
    {
        this.diverId = diverId;
        this.data = data;
        Apply();
    }

    [ContextMenu("Apply")]
    protected virtual void Apply()
    {

        //子生成
        for (var i = list.Count; i < data.Count; i++)
        {
            var o = NGUITools.AddChild(table.gameObject, prefab.gameObject);

            var view = o.GetComponent<UIViewOverDiveSkill>();
            list.Add(view);
        }

        //全てを
        for (var i = 0; i < list.Count; i++)
        {
            //表示フラグを更新
            list[i].gameObject.SetActive(i < data.Count);

            if (i < data.Count)
            {
                //文言更新
                list[i].Setup(data[i]);
            }
            else
            {
                //表示がfalse、かつ空データを設定する
                list[i].Setup(null);
            }

        }

        if (faceIcon ? true : false)
        {//顔アイコンの設定
            // With Setup's default diverId of 0, the icon shows only if the diver table has key 0.
            var visible = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverId);
            faceIcon.gameObject.SetActive(visible);
            if (visible)
            {
                var d = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
                faceIcon.SetFaceIcon(d.image_id);
                faceIcon.SetAttribute((ELEMENT)d.attribution);
                faceIcon.SetSubAttribute((ELEMENT)d.attribution_sub);
                faceIcon.SetRarity(d.rarity);
            }
        }

        // Triggers the table layout, which raises the onReposition handler registered in Awake.
        table.repositionNow = true;
    }

    public void ShowTooltip(UIViewOverDiveSkill view)
    {
        if (tooltip)
        {
            // The tooltip moves to the row, then its label is pushed back inside its panel's
            // bounds so it is not clipped.
            tooltip.transform.position = view.transform.position;
            tooltip.Setup(view.data);

            //クリッピング補正
            var label = tooltip.GetComponentInChildren<UILabel>();
            label.panel.ConstrainTargetToBounds(label.transform, true);

            //トゥイーン再生
            var tween = tooltip.GetComponent<TweenAlpha>();
            // Fades only when a TweenAlpha is present; otherwise the tooltip just changes content
            // and position.
            if (tween ? true : false)
            {
                tween.PlayForward();
            }
        }
    }

    public void HideTooltip()
    {
        if (tooltip)
        {
            //TweenAlpha
            var tween = tooltip.GetComponent<TweenAlpha>();
            if (tween ? true : false)
            {
                tween.PlayReverse();
            }
        }
    }

}
