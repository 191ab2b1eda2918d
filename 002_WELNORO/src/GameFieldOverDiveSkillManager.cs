/*
 * Gathers every diver's released over-dive skills into one list and merges entries that share a
 * hashCode. Typed queries then sum or take the maximum of each match's Invoke result, or pick the
 * first match that passes a random roll. A second list queues effect coroutines tagged with a
 * timing. InvokeEffect runs the ones for a given timing in sort order and then drops them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameFieldOverDiveSkillManager : GameFieldManager<GameFieldOverDiveSkillManager>
{
    public List<OverDiveSkillData> overDiveSkillList = new List<OverDiveSkillData>();
    public List<OverDiveSkillEffectData> overDiveSkillEffectList = new List<OverDiveSkillEffectData>();
    
    public void Initialize(List<DiverObject> diverList)
    {
        // Only the skill list is cleared, so queued effects remain. A diver's regular skills and
        // its custom skill each register only when skill_released is true.
        this.overDiveSkillList.Clear();

        foreach (var diver in diverList)
        {
            if (diver.OverdiveSkill != null)
            {
                foreach (var x in diver.OverdiveSkill.Where(x => x.skill_released))
                {
                    RegisterOverDiveSkill(x.skill_id, diver.Index, diver);
                }
            }

            if (diver.CustomOverdiveSkill != null && diver.CustomOverdiveSkill.skill_released)
            {
                RegisterOverDiveSkill(diver.CustomOverdiveSkill.skill_id, diver.Index, diver);
            }
        }
    }

    private void RegisterOverDiveSkill(int skillId, int diverIndex, DiverObject diverObj)
    {
        // A missing id logs an error and is skipped. The template is cloned for each diver index
        // and stamped with the diver's id and expand value. A clone whose hashCode matches an
        // existing entry is merged into it through Overlap, so the list holds one entry per
        // hashCode.
        var dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;

        if (!dic.ContainsKey(skillId))
        {
            Debug.LogErrorFormat(this, "MenuPartyListCommon: no diver skill found. id = {0}", skillId);
            return;
        }

        var odSkillForReg = dic[skillId].Clone(diverIndex);
        odSkillForReg.diverId = diverObj.DiverID;
        odSkillForReg.skill_expand = ODSkillExpandTool.GetExpandValueByDiverObject(diverObj, odSkillForReg);

        var cur = overDiveSkillList.Find(x => x.hashCode == odSkillForReg.hashCode);

        if (cur != null)
        {
            cur.Overlap(odSkillForReg);
        }
        else
        {
            overDiveSkillList.Add(odSkillForReg);
        }
    }

    public int InvokeMaxValue<T>(int param = 0) where T : OverDiveSkillData
    {
        // These overloads filter by type T, then by timing or a caller predicate, and hand off to
        // the private enumerable versions.
        return InvokeMaxValue<T>(_ => true, param);
    }
    public int InvokeMaxValue<T>(OverDiveSkillTiming timing, int param = 0) where T : OverDiveSkillData
    {
        return InvokeMaxValue<T>(x => x.skill_action == timing, param);
    }
    public int InvokeMaxValue<T>(Func<T, bool> predicate, int param = 0) where T : OverDiveSkillData
    {
        return InvokeMaxValue<T>(overDiveSkillList.OfType<T>().Where(predicate),param);
    }
 
    /// <summary>
    /// Returns the largest result among the matching skills; 0 when nothing matches.
    /// </summary>
    int InvokeMaxValue<T>(IEnumerable<T> skills, int param = 0) where T : OverDiveSkillData
    {
        var retVal = 0;
        // The result starts at 0, so results 3, 7 and 5 give 7, and results that are all negative
        // give 0. Each skill's parameterless Invoke runs before Invoke(param).
        foreach (var skill in skills)
        {
            skill.Invoke();
            retVal = Math.Max(retVal, skill.Invoke(param));
        }

        return retVal;
    }

    public int Invoke<T>(int param = 0) where T : OverDiveSkillData
    {
        return Invoke<T>(_ => true, param);
    }
    public int Invoke<T>(OverDiveSkillTiming timing, int param = 0) where T : OverDiveSkillData
    {
        return Invoke<T>(x => x.skill_action == timing, param);
    }
    public int Invoke<T>(Func<T, bool> predicate, int param = 0) where T : OverDiveSkillData
    {
        return Invoke<T>(overDiveSkillList.OfType<T>().Where(predicate),param);
    }

    int Invoke<T>(IEnumerable<T> skills, int param = 0) where T : OverDiveSkillData
    {
        // Sums the results: 3, 7 and 5 give 15, and no match gives 0.
        var retVal = 0;
        foreach (var skill in skills)
        {
            skill.Invoke();
            retVal += skill.Invoke(param);
        }

        return retVal;
    }

    public T FirstOrDefaultWithProbability<T>(Func<T, bool> predicate) where T : OverDiveSkillData
    {
        // randomValue draws a new roll on each read, so every candidate gets its own roll and the
        // first one that passes wins. A skill_rate of 100 always passes and 0 never does.
        return SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList
            .OfType<T>()
            .Where(predicate)
            .FirstOrDefault(x => randomValue < x.skill_rate);
    }
    public T FirstOrDefaultWithNoProbability<T>(Func<T, bool> predicate) where T : OverDiveSkillData
    {
        return SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList
            .OfType<T>()
            .Where(predicate)
            .FirstOrDefault();
    }

    public int randomValue
    {
        // The int overload of Random.Range excludes the upper bound, so the roll is 0 to 99.
        get { return UnityEngine.Random.Range(0, 100); }
    }

    public void RegisterOverDiveSkillEffect(OverDiveSkillEffectData data)
    {
        // With sameSortNumberUnregister, the entry is dropped if a queued entry already has the
        // same sort. After each call the list is rebuilt sorted by sort, and because OrderBy is
        // stable, equal sorts keep their insertion order.
        if (data.sameSortNumberUnregister)
        {
            if (overDiveSkillEffectList.Where(d => d.sort == data.sort).Count() == 0)
            {
                overDiveSkillEffectList.Add(data);
            }
        }
        else
        {
            overDiveSkillEffectList.Add(data);
        }

        overDiveSkillEffectList = overDiveSkillEffectList.OrderBy(d => d.sort).ToList();
    }

    public void InvokeEffect(OverDiveSkillTiming timing)
    {
        // The coroutine is started by name, so StartInvokeEffect must keep that name and its
        // single parameter.
        StartCoroutine("StartInvokeEffect", timing);
    }

    IEnumerator StartInvokeEffect(OverDiveSkillTiming timing)
    {
        var filterList = overDiveSkillEffectList.Where(x => x.timing == timing).ToList();

        foreach (var list in filterList)
        {
            var coroutine = StartCoroutine(list.action);
            // Wait effects block the next effect until their coroutine ends, while other effects
            // start and run alongside. RemoveAll acts on the list as it stands at the end, so
            // effects with the same timing queued during the run are dropped without running.
            if (list.type == OverDiveSkillEffectType.Wait)
            {
                yield return coroutine;
            }
        }

        overDiveSkillEffectList.RemoveAll(x => x.timing == timing);
    }

    public override void OnRestoreData(PlayData data)
    {
    }

    public override void OnWriteData(PlayData data)
    {
    }

    public string GetPopupText()
    {
        // Aggregate starts from an empty string, so an empty list gives empty text.
        var retVal = overDiveSkillList
            .OrderBy(s => s.id)
            .Select(s => "・" + s.ToString()+"\n")
            .Aggregate("", (s1, s2) => s1 + s2);
        return retVal;
    }
}
