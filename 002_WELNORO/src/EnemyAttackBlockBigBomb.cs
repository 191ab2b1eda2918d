/*
 * Counts down enemy bomb blocks each turn and, when a bomb reaches zero, turns it into a pending
 * enemy attack block and breaks the gems in the eight cells around it. UpdateField walks the
 * inherited bomb list and records each exploding bomb's packed position in bombPos. It then passes
 * every neighbour cell through isRange and breakGem. bombPos is cleared at the start of each
 * UpdateField call, and breakGem reads it so that a bomb exploding in a pass is not destroyed by
 * another bomb exploding in the same pass.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EnemyAttackBlockBigBomb : EnemyAttackBlockBomb {

    /// <summary>
    /// Packed x/y positions (BlockObject.PackedXY) of the bombs that exploded during the current
    /// UpdateField call.
    /// </summary>
    private List<int> bombPos = new List<int>();

    //***********************************
    //* コンストラクタ
    //***********************************
    public EnemyAttackBlockBigBomb() {
    }

    //***********************************
    //* デストラクタ
    //***********************************
    ~EnemyAttackBlockBigBomb() {
    }

    //***********************************
    //* 初期化
    //***********************************
    public override void Init() {
        // エフェクト設定
        pfEffect = Resources.Load("INGame/Gem_Bom_nine") as GameObject;
        pfSpawn = Resources.Load("INGame/Effect_Bom_Drop") as GameObject;
        pfBreak = Resources.Load("INGame/Effect_Bom_001") as GameObject;
        pfClear = Resources.Load("INGame/Effect_Bom_cl") as GameObject;
    }

    //***********************************
    //* フィールド管理
    //***********************************
    public override bool UpdateField(int count, int turn, Action<BlockObject> showEffect = null) {

        bool bExplosionSE = false;
        bool bBigBombFlag = false;

        bombPos.Clear();

        //	各ブロック爆弾まで消す為に下から取得
        for (int i = bombList.Count - 1; i >= count; i--) {
            // Walks from the end down to index count, so entries below count are left untouched
            // and removing entry i never shifts an entry still to be visited. FindBlock fills px,
            // py with the bomb's cell; a false result means the block is gone and the entry is
            // dropped.
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, bombList[i].uid)) {
                // ボムが存在する
                bombList[i].Count -= turn;
                bombList[i].updateNumber();
                // A bomb with Count 2 hit by turn 3 reaches -1 and explodes; one with Count 3 and
                // turn 1 drops to 2 and only requests the countdown sound.
                if (bombList[i].Count <= 0) {
                    // 爆発
                    getBlock(px, py).cbBreak = cbBreakBom;
                    getBlock(px, py).enemy_power = bombList[i].power;
                    getBlock(px, py).enemy_element = bombList[i].element;
                    // The exploding block keeps its power and element and is queued on
                    // enemyAttackBlockselList; its position is saved so the blast below can centre
                    // on it.
                    SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(getBlock(px, py));

                    bBigBombFlag = true;
                    bombList.Remove(bombList[i]);
                    bombPos.Add(BlockObject.PackedXY(px, py));
                } else {
                    // 爆弾SE
                    bExplosionSE = true;
                }

                // The effect callback runs for every bomb still on the field, whether it exploded
                // or only counted down.
                if(showEffect != null) {
                    showEffect(getBlock(px, py));
                }
            }
            else {
                // 消されていた
                bombList.Remove(bombList[i]);
            }
        }

        // 大爆発が起きたら
        if( bBigBombFlag == true ) {
            // 自身の周りを破壊
            for(int i = 0; i < bombPos.Count; i++) {
                // The blast covers the 3x3 square around each exploded bomb minus its centre;
                // cells out of range are skipped, so a bomb at x 0 away from the top and bottom
                // rows hits only five cells.
                int x = BlockObject.UnPackedX( bombPos[i] );
                int y = BlockObject.UnPackedY( bombPos[i] );

                if( isRange( x-1, y-1 ) ) breakGem( x-1, y-1);
                if( isRange( x  , y-1 ) ) breakGem( x  , y-1);
                if( isRange( x+1, y-1 ) ) breakGem( x+1, y-1);

                if( isRange( x-1, y   ) ) breakGem( x-1, y   );
                if( isRange( x+1, y   ) ) breakGem( x+1, y   );
                
                if( isRange( x-1, y+1 ) ) breakGem( x-1, y+1);
                if( isRange( x  , y+1 ) ) breakGem( x  , y+1);
                if( isRange( x+1, y+1 ) ) breakGem( x+1, y+1);
            }
        }

        // The sound plays once per call, however many bombs are still counting.
        if (bExplosionSE) {
            // 爆弾SE再生
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count");
        }

        // True when at least one bomb exploded in this call.
        return bBigBombFlag;
    }

    //*****************************************************************************
    //* ヘルパー
    //*****************************************************************************
    // ジェムを破壊
    private void breakGem(int x,int y) {
        // Empty frame cells and cells without a block are left alone; the attack-block mark is
        // cleared before the gem is broken and its block object released.
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

        // 枠とブロックの無いマスは消さない
        if( field.GemManager.fieldBlocks[x, y].Test( BlockObject.BLOCK_STATUS.BLOCK_NONE ) ||
            field.GemManager.fieldBlocks[x, y].Test( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) ) return;

        // 爆弾は消さない
        for(int i = 0; i < bombPos.Count; i++) {
            // Cells holding a bomb that exploded in this same call are spared.
            int bomx = BlockObject.UnPackedX( bombPos[i] );
            int bomy = BlockObject.UnPackedY( bombPos[i] );
            if(bomx == x && bomy == y) return;
        }

        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
        field.GemManager.BreakGem(x, y);
        field.GemManager.ReleaseBlockObject(x, y);

    }

    // 爆発範囲内かどうか
    private bool isRange(int x,int y) {
        // Valid cells are x 0 to 6 and y from GetValidBottomIndex() to 7, since maxY-1 is
        // excluded; with a bottom index of 5 only rows 5, 6 and 7 can be hit.
        int min = SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex();		// BEFORE:5  オーバーヅラスキル対応
        int maxX = 7;
        int maxY = 9;
        if( x < 0 || x >= maxX || y < min || y >= maxY-1) return false;
        return true;
    }
}
