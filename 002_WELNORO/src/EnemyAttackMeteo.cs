/*
 * Turns a field block into a meteor that counts down and, on reaching zero, becomes an unbreakable
 * enemy attack block and queues witch breath blocks on its cell and its up to four orthogonal
 * neighbours. Each meteor is a MeteoItemObject in meteoList, tied to its block only by uid, and
 * its coordinates are fetched through FindBlock into the shared px and py fields each time they
 * are needed. SetEnemyAttackParam sets the countdown and damage that SetEnemyAttack uses to place
 * meteors. UpdateField counts every meteor down once until EndField rearms it, and TurnQuick runs
 * the countdown as a series of timed steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyAttackMeteo : EnemyAttack, ITurnQuick
{
    /// <summary>
    /// Indexes pfEffect; COUNT is the array size, not a prefab.
    /// </summary>
    private enum EFFECT
    {
        START = 0,
        IDLE,
        END,
        CLEAR,

        COUNT
    }

    /// <summary>
    /// Queued in the field's CWBPList alongside a CreateWitchBreathe callback in CWBCBList, so the
    /// witch breath is built later from these saved values rather than at detonation.
    /// </summary>
    public class CreateWitchBreatheParam
    {
        public int Px;
        public int Py;
        public ELEMENT Element;
        public int WitchBreathDamage;
        public int WitchBreatheBlastCount = 5;
    }

    /// <summary>
    /// State of one meteor; uid stays -1 until SetAttackMeteo binds it to a block, and px and py
    /// are refreshed by FindBlock rather than kept current.
    /// </summary>
    public class MeteoItemObject
    {
        public int uid = -1;
        public int blastCount = 3;
        public int DamagePower;
        public ELEMENT Element = ELEMENT.PURPLE;
        public int px;
        public int py;
        public GameObject effect;
        public int subPower;
        public int subCount;

        public MeteoItemObject() { }

        /// <summary>
        /// Copies every field except effect, so a copy has no view object until one is assigned, as
        /// Restore does.
        /// </summary>
        public MeteoItemObject(MeteoItemObject info)
        {
            uid = info.uid;
            blastCount = info.blastCount;
            DamagePower = info.DamagePower;
            Element = info.Element;

            subPower = info.subPower;
            subCount = info.subCount;

            px = info.px;
            py = info.py;
        }

        public int GetBlastCount()
        {
            return blastCount;
        }

        /// <summary>
        /// Negative counts clamp to 0, so subtracting a turn larger than the count never leaves a
        /// negative value. The view is updated only when the block for uid is still found and
        /// effect exists.
        /// </summary>
        public void SetBlastCountAndUpdateView(int count)
        {
            blastCount = count > 0 ? count : 0;

            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, uid)) return;
            if (effect == null) return;

            var label = effect.GetComponentInChildren<UILabel>();
            if (label != null) label.text = blastCount.ToString();
            var anim = effect.GetComponent<Animator>();
            if (anim == null) return;

            // Count 2 sets n1, count 1 sets n2, counts of 3 or more clear both, and 0 leaves the
            // animator as it was.
            switch (blastCount)
            {
                case 0:
                    break;
                case 1:
                    anim.SetBool("n1", false);
                    anim.SetBool("n2", true);
                    break;
                case 2:
                    anim.SetBool("n1", true);
                    anim.SetBool("n2", false);
                    break;
                default:
                    anim.SetBool("n1", false);
                    anim.SetBool("n2", false);
                    break;
            }
        }
    }

    private int meteoDamage;
    private int witchBreathDamage;

    /// <summary>
    /// True while a TurnQuick sequence is still running its timed steps; reported through
    /// IsChangeField.
    /// </summary>
    private bool isChangeField;

    /// <summary>
    /// Default countdown, replaced by SetEnemyAttackParam with its param value when that is above
    /// zero.
    /// </summary>
    private int meteoBlastCount = 5;
    private int witchBreatheBlastCount = 5;

    /// <summary>
    /// Scratch coordinates written by FindBlock and read right after it; every method shares them,
    /// so their value is only meaningful just after a successful FindBlock.
    /// </summary>
    private int px, py;

    private GameObject[] pfEffect = new GameObject[(int)EFFECT.COUNT];

    public List<MeteoItemObject> meteoList = new List<MeteoItemObject>();

    public EnemyAttackMeteo()
    {
        pfEffect[(int)EFFECT.START] = Resources.Load("meteo_fx_start") as GameObject;
        pfEffect[(int)EFFECT.IDLE] = Resources.Load("meteo_fx_idle") as GameObject;
        pfEffect[(int)EFFECT.END] = Resources.Load("INGame/Effect_Bom_001") as GameObject;
        pfEffect[(int)EFFECT.CLEAR] = Resources.Load("meteo_fx_cl") as GameObject;
        meteoList.Clear();
    }
    ~EnemyAttackMeteo() { }

    /// <summary>
    /// Adds turn to every meteor's countdown and shows an ADD_TIME popup with that number over each
    /// meteor still on the field; the sound plays once, and only if at least one meteor was found.
    /// </summary>
    public override void AddTurn(int turn)
    {
        var effBase = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.ADD_TIME);
        var isFind = false;
        for (var i = meteoList.Count - 1; i >= 0; --i)
        {
            var item = meteoList[i];
            // The count is raised before the FindBlock check, so meteors whose block is not found
            // still get the extra turns, just without a popup.
            item.SetBlastCountAndUpdateView(item.GetBlastCount() + turn);
            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid)) continue;

            var pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(px, py);
            var eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, effBase);
            eff.transform.localPosition = pos;
            MenuUtil.LabelText(eff, "panel/label_root/add_time", turn.ToString());
            isFind = true;
        }
        if (isFind) SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
    }
    /// <summary>
    /// Walks the whole 7 by 8 grid (x 0 to 6, y 0 to 7) and turns every meteor block back into a
    /// purple block.
    /// </summary>
    public override void Reset()
    {
        for (var x = 0; x < 7; ++x)
        {
            for (var y = 0; y < 8; ++y)
            {
                Reset(x, y, ELEMENT.PURPLE);
            }
        }
    }

    /// <summary>
    /// Plays the end effect only when the block still carries this attack's effect, drops the
    /// matching list entry by uid, then clears BLOCK_ITEM and changes the element so IsMeteoBlock
    /// no longer matches the cell.
    /// </summary>
    public void Reset(int x, int y, ELEMENT elem)
    {
        if (!IsMeteoBlock(x, y)) return;

        var block = getBlock(x, y);
        var effect = block.GetEffect(this);
        if (effect != null)
        {
            CreateEndEffect(x, y);
        }
        var item = meteoList.FirstOrDefault(b => b.uid == block.uid);
        if (item != null)
        {
            meteoList.Remove(item);
        }
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, false);
    }

    public override void update()
    {

    }

    /// <summary>
    /// Runs at most once until EndField clears b_done; counts every meteor down by one turn and
    /// returns whether any reached zero.
    /// </summary>
    public override bool UpdateField()
    {
        if (b_done) return false;
        
        var ret = false;
        ret = UpdateMeteoBlock(0, 1);
        b_done = true;
        return ret;
    }

    /// <summary>
    /// A count of 0 means the whole list; otherwise only indices 0 to count-1 are processed.
    /// Walking backwards lets RemoveAt(i) drop a finished meteor without skipping the next one, and
    /// the Count check covers a list that has shrunk. Returns true if at least one meteor reached
    /// zero. Example: counts 1 and 3 with turn 1 become 0 and 2; the first detonates and is
    /// removed, the second stays.
    /// </summary>
    private bool UpdateMeteoBlock(int count, int turn, Action<BlockObject> showEffect = null)
    {
        var isAllComplate = false;
        if (count == 0) count = meteoList.Count;
        for (var i = count - 1; i >= 0; --i)
        {
            if (meteoList.Count <= i) continue;

            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid)) continue;
            var item = meteoList[i];
            if (item == null) continue;
            var blastCount = item.GetBlastCount();
            blastCount -= turn;
            item.SetBlastCountAndUpdateView(blastCount);

            var block = getBlock(px, py);
            // A meteor that hits zero becomes a BLOCK_CANT_BREAK attack block carrying its damage
            // and element; the witch breath is only queued here and built later by
            // CreateWitchBreathe.
            if (blastCount <= 0)
            {
                block.enemy_power = item.DamagePower;
                block.enemy_element = item.Element;
                block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK);
                SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
                CreateEndEffect(px, py);
                var param = new CreateWitchBreatheParam();
                param.Px = px;
                param.Py = py;
                param.Element = item.Element;
                param.WitchBreatheBlastCount = this.witchBreatheBlastCount;
                param.WitchBreathDamage = this.witchBreathDamage;
                SingletonMonoBehaviour<GameSystem>.Instance.field.CWBPList.Add(param);
                SingletonMonoBehaviour<GameSystem>.Instance.field.CWBCBList.Add(this.CreateWitchBreathe);
                isAllComplate = true;
                meteoList.RemoveAt(i);
            }
            // Called for every found meteor, whether or not it detonated, so TurnQuick can
            // highlight each target.
            if (showEffect != null) showEffect(block);
        }
        if (isAllComplate) SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillCross");
        return isAllComplate;
    }

    /// <summary>
    /// Frees the centre block unless it already holds witch breath, then creates witch breath on it
    /// and its orthogonal neighbours inside x 0 to 6 and y 0 to 7. Example: a meteor at (0,7) gets
    /// (0,7), (0,6) and (1,7) only.
    /// </summary>
    private void CreateWitchBreathe(CreateWitchBreatheParam param)
    {
        var atk = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.WITCHBREATHE] as EnemyAttackWitchBreathe;
        var block = getBlock(param.Px, param.Py);
        if (!block.element.IsWitchBreathe())
        {
            block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);
            block.setElement(ELEMENT.NONE);
        }
        atk.CreateWitchBreathe(param.Px, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount);
        if (param.Py + 1 <= 7) atk.CreateWitchBreathe(param.Px, param.Py + 1, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount);
        if (param.Py - 1 >= 0) atk.CreateWitchBreathe(param.Px, param.Py - 1, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount);
        if (param.Px + 1 <= 6) atk.CreateWitchBreathe(param.Px + 1, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount);
        if (param.Px - 1 >= 0) atk.CreateWitchBreathe(param.Px - 1, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount);
    }

    /// <summary>
    /// A block counts as a meteor only if it is inside the field, carries BLOCK_ITEM and has a
    /// meteor element.
    /// </summary>
    private bool IsMeteoBlock(int x, int y)
    {
        if (!SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange(x, y)) return false;

        var block = getBlock(x, y);
        return block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM) && block.getElement().IsMeteo();
    }

    /// <summary>
    /// Refuses blocks that are fixed, already items or enemy special blocks; because a new meteor
    /// is marked ITEM and FIXED at the end, the same block can never receive a second meteor.
    /// </summary>
    private bool SetAttackMeteo(BlockObject block, int power, ELEMENT elem)
    {
        if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_ENEMY_SP) || block.IsEnemySp()) return false;

        int x = block.GetX(), y = block.GetY();

        // Clears any other enemy attack on the cell and its bound object before the meteor takes
        // the block over.
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
        block.ReleaseBindObject();

        var item = new MeteoItemObject();
        if (item == null) return false;

        var effect = CreateEffect(x, y);
        if (effect == null) return false;

        block.RemoveEffect(this);
        block.SetEffect(this, effect);

        // effect and uid are assigned before SetBlastCountAndUpdateView so that call can find the
        // block and write the starting count onto the label.
        item.effect = effect;
        item.uid = block.uid;
        item.SetBlastCountAndUpdateView(meteoBlastCount);
        item.DamagePower = power;
        item.Element = elem;

        // Stores the current witch breath settings in the item so Restore can set them again.
        item.subPower = this.witchBreathDamage;
        item.subCount = this.witchBreatheBlastCount;

        meteoList.Add(item);

        getBlock(x, y).Show(false);
        block.setElement(ELEMENT.E_METEO);
        block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_FIXED);

        return true;
    }

    /// <summary>指定の位置に敵行動アニメーションを行うGameObjectを作成し取得.</summary> 
    private GameObject CreateEffect(int x, int y)
    {
        var pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        var go = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.IDLE]);
        go.transform.localPosition = pos;
        MenuUtil.SetLayer(go, pfEffect[(int)EFFECT.IDLE].layer);
        return go;
    }

    /// <summary>
    /// Finds the meteor whose block is at (x,y), plays the end effect, removes it and releases the
    /// block object; it stops at the first match.
    /// </summary>
    public override void ReleaseAttackBlock(int x, int y)
    {
        if (!IsMeteoBlock(x, y)) return;

        for (var i = meteoList.Count - 1; i >= 0; --i)
        {
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid) && x == px && y == py)
            {
                var item = meteoList[i];
                if (item != null)
                {
                    CreateEndEffect(x, y);
                    meteoList.Remove(item);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
                }
                SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
                break;
            }
        }
    }
    /// <summary>
    /// Spawns the explosion at the position of the block's current meteor effect, or at the default
    /// AddChild position when there is none, then detaches that effect from the block.
    /// </summary>
    private void CreateEndEffect(int x, int y)
    {
        var eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.END]);
        var block = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
        var baseEff = block.GetEffect(this);
        if (baseEff != null)
        {
            eff.transform.localPosition = baseEff.transform.localPosition;
        }
        block.RemoveEffect(this);
        MenuUtil.SetLayer(eff, pfEffect[(int)EFFECT.END].layer);
    }

    /// <summary>
    /// When a meteor at (x,y) is handled at the field bottom, shows the clear effect and removes
    /// the meteor from the list; nothing happens if the clear prefab failed to load.
    /// </summary>
    public override void CheckFieldBottom(int x, int y)
    {
        if (IsMeteoBlock(x, y) && pfEffect[(int)EFFECT.CLEAR])
        {
            for (var i = meteoList.Count - 1; i >= 0; --i)
            {
                if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid) && x == px && y == py)
                {
                    var pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
                    var evt = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.CLEAR]);
                    evt.transform.localPosition = pos;
                    MenuUtil.SetLayer(evt, pfEffect[(int)EFFECT.CLEAR].layer);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
                    this.meteoList.Remove(this.meteoList[i]);
                }
            }
        }
    }

    public override void CheckBlockDelete(int x, int y)
    {
        if (IsMeteoBlock(x, y)) ReleaseAttackBlock(x, y);
    }

    /// <summary>
    /// A param of 0 or less falls back to a countdown of 5. The meteo_damage and fire_bomb_count
    /// keys update their values only when present and numeric, otherwise earlier values remain.
    /// Witch breath damage comes from the enemy's DustAttack.
    /// </summary>
    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        meteoBlastCount = param > 0 ? param : 5;
        if (param_str != null)
        {
            var tmp = StringParser.Parse(param_str, "meteo_damage");
            int temp;
            if (tmp != null && int.TryParse(tmp, out temp)) meteoDamage = temp;

            tmp = StringParser.Parse(param_str, "fire_bomb_count");
            if (tmp != null && int.TryParse(tmp, out temp)) witchBreatheBlastCount = temp;
        }
        var enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
        if (enemy != null) witchBreathDamage = enemy.DustAttack;
    }

    /// <summary>
    /// Places a meteor at (x,y) using the configured damage and the enemy's element; the sound
    /// plays only when the block accepted it.
    /// </summary>
    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        var enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemy_guid);
        if (enemy == null) return;

        if (SetAttackMeteo(getBlock(x, y), meteoDamage, enemy.Element))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("meteor");
        }
    }

    public override void EndField()
    {
        b_done = false;
    }

    /// <summary>
    /// Rebuilds each meteor's idle effect on its current block and refreshes its count. Witch
    /// breath settings are taken from the items in turn, so the last meteor in the list decides the
    /// final values.
    /// </summary>
    public override void Restore()
    {
        foreach (var item in meteoList)
        {
            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, item.uid)) continue;
            var go = CreateEffect(px, py);
            if (go == null) continue;
            var block = getBlock(px, py);
            block.SetEffect(this, go);
            item.effect = go;
            witchBreathDamage = item.subPower;
            witchBreatheBlastCount = item.subCount;
            item.SetBlastCountAndUpdateView(item.GetBlastCount());
        }
    }

    public override bool IsChangeField()
    {
        return isChangeField;
    }

    /// <summary>
    /// Count is capped at the list size and turn at the largest remaining countdown (0 for an empty
    /// list). Example: counts 2, 5, 3, 1 with count 10 and turn 7 give count 4 and turn 5.
    /// </summary>
    public void TurnQuick(int count, int turn, Action<BlockObject> showEffect)
    {
        count = Mathf.Min(this.meteoList.Count, count);
        turn = Mathf.Min(this.meteoList.Select(o => o.GetBlastCount()).DefaultIfEmpty(0).Max(), turn);
        // Snapshot of the targets; a count of 0 selects every meteor, matching how
        // UpdateMeteoBlock reads 0.
        var targets = this.meteoList.Take(count == 0 ? this.meteoList.Count : count).ToList();

        // Turn 0 changes no countdown; this pass only refreshes the views and calls showEffect on
        // each target.
        this.UpdateMeteoBlock(count, 0, showEffect);
        this.isChangeField = true;
        var i = 0;
        // Schedules one single-turn countdown per step, each 45 units later than the one before.
        // Example: turn 3 schedules steps at 45, 90 and 135.
        for (i = 0; i < turn; i++)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((n) =>
            {
                // Counts targets still in the list. Because new meteors are appended at the end,
                // the remaining targets stay at the front, so passing this count processes exactly
                // them. It is skipped at 0 because 0 would mean every meteor.
                var remaining = targets.Count(o => this.meteoList.Contains(o));
                if (remaining > 0) this.UpdateMeteoBlock(remaining, 1);
            }, 0, 45 * (i + 1));
        }
        // After the loop i equals turn, so the flag clears together with the last step, or at once
        // when turn is 0.
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((n) =>
        {
            this.isChangeField = false;
        }, 0, 45 * i);
    }


}
