/*
 * Splits a party's over-dive skills for display. Skills that do not implement
 * IOverDiveSkillForDiver go, sorted by prog_id, to one shared list. The rest are grouped by
 * targetDiverIndex 0 to 4 into five child lists cloned from the prefab. A "none" label is shown
 * for each section that ends up empty. Layout flows upward: a child table's reposition triggers
 * the diver table's reposition, which then triggers the shared table's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

public class UIViewOverDiveSkillListForParty : MonoBehaviour
{
    [SerializeField, FormerlySerializedAs("forWhole"), Header("Entire Skills - 全体スキル")]
    protected UIViewOverDiveSkillList entireSkillList;
    [SerializeField, FormerlySerializedAs("tableForWhole")]
    protected UITable tableForEntireSkills;
    [SerializeField]
    protected GameObject noneLabelForEntireSkills;


    [SerializeField, FormerlySerializedAs("prefab"), Header("Every Diver Skills - ダイバー別スキル")]
    protected UIViewOverDiveSkillList prefabForDiverSkills;
    [SerializeField, FormerlySerializedAs("table")]
    protected UITable tableForDiverSkills;
    [SerializeField]
    protected GameObject noneLabelForDiverSkills;

    public List<OverDiveSkillData> data;
    /// <summary>
    /// Built at run time by Apply, so it is kept out of serialization.
    /// </summary>
    [NonSerialized]
    public List<UIViewOverDiveSkillList> list;

    public UIViewOverDiveSkillListForParty()
    {
        this.list = new List<UIViewOverDiveSkillList>();
    }

    void Awake()
    {
        prefabForDiverSkills.gameObject.SetActive(false);
        // Assigns with = rather than +=, replacing any handler already on this table.
        tableForDiverSkills.onReposition = () =>
        {
            tableForEntireSkills.repositionNow = true;
        };
    }

    public void Setup(List<OverDiveSkillData> data)
    {
        this.data = data;
        Apply();
    }
    [ContextMenu("Apply")]
    public void Apply()
    {

        //ダイバーIDの無い物はそのまま全体
        var wholeSkillList = data.Where(x => !(x is IOverDiveSkillForDiver)).OrderBy(x => x.prog_id).ToList();
        entireSkillList.Setup(wholeSkillList);
        noneLabelForEntireSkills.SetActive(wholeSkillList.Count == 0);

        //5人分のリスト作成
        for (var i = list.Count; i < 5; i++)
        {

            var o = NGUITools.AddChild(tableForDiverSkills.gameObject, prefabForDiverSkills.gameObject);

            var view = o.GetComponent<UIViewOverDiveSkillList>();
            view.table.onReposition += () =>
            {
                tableForDiverSkills.repositionNow = true;
            };
            list.Add(view);
        }


        // Shown by default, then hidden as soon as any of the five slots has a skill.
        noneLabelForDiverSkills.SetActive(true);
        //全てを設定
        for (var i = 0; i < 5; i++)
        {
            // This local shadows the field, hence this.list below. Skills whose targetDiverIndex
            // is outside 0 to 4 appear in no slot.
            var list = 
                data.Where(x => x is IOverDiveSkillForDiver && (x as IOverDiveSkillForDiver).targetDiverIndex == i ).ToList();
            //表示フラグを更新
            this.list[i].gameObject.SetActive(0 < list.Count);
            // The slot's face icon uses the first skill's diverId; an empty slot passes 0 and is
            // hidden anyway.
            this.list[i].Setup(list, 0 < list.Count ? list[0].diverId : 0);
            if (0 < list.Count)
            {
                noneLabelForDiverSkills.SetActive(false);
            }
        }

        tableForDiverSkills.repositionNow = true;
    }

}
