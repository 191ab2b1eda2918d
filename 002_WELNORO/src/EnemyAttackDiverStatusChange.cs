/*
 * Puts divers into a locked status for a number of field updates and later lifts it.
 * SetEnemyAttackParam reads the strength, target type, target count and element.
 * SetEnemyAttackStart then picks active divers by type, falling back to element and then to any
 * diver, records each hit in badStatusList and attaches the status effect. UpdateField counts
 * entries down and clears them, Cancel clears them all at once, and Restore rebuilds the effects
 * from the list. ClearBadStatus, CountdownStatus and setEffect are virtual, so derived classes can
 * change how a status is cleared, counted down and shown.
 */
using UnityEngine;
using System.Collections.Generic;
public class EnemyAttackDiverStatusChange : EnemyAttack
{
	// 消滅タイプ
	public enum StatusExpireType
	{
		Turn,
		Etarnal,
	}
	public class BadStatusInfo
	{
		public int diver_index;		// ダイバーのインデックス
		/// <summary>
		/// Remaining field updates before UpdateField clears this entry; it starts at attackParam
		/// and is shown on the effect label.
		/// </summary>
		public int count;			// カウント

		// 生成
		public BadStatusInfo(){}
		// 生成2	引数：感染情報
		public BadStatusInfo(BadStatusInfo info)
		{
			this.diver_index = info.diver_index;
			this.count = info.count;
		}
	};

	// 検索
	protected enum SEARCH
	{
		DIVER_TYPE,
		ELEM,
		RANDOM,
	}

	/// <summary>
	/// Its default value is Turn; Etarnal makes UpdateField skip the countdown, so such entries are
	/// cleared only through Cancel.
	/// </summary>
	protected StatusExpireType ExpireType { get; set; }

	// アティック
	protected GameObject	pfEffectGen;

	// 状態異常エフェクト
	protected GameObject	pfEffect;

	// 状態異常開始SE
	protected string		applySEName = string.Empty;
	// 状態異常解除SE
	protected string		clearSEName = "status_clear";

	/// <summary>
	/// One entry per diver locked by this attack; ClearBadStatus removes entries, so loops that
	/// clear run from the end.
	/// </summary>
	public List<BadStatusInfo> badStatusList = new List<BadStatusInfo>();

	// 攻撃力
	private int attackParam = 2;

	/// <summary>
	/// Because the limit is checked only after a hit, one pass hits at least one matching diver
	/// even when this is zero or negative.
	/// </summary>
	private int targetCount = 1;
	private ELEMENT attackParamElement=ELEMENT.NONE;
	private DiverObject.DIVER_TYPE targetDiverType = DiverObject.DIVER_TYPE.BALANCE;

	/**
	 * EnemyAttackを生成
	 */
	public EnemyAttackDiverStatusChange() : base()
	{
		// setEffect の探す 01_Smork, 02_Hart を持つ魅了のエフェクト (派生クラスは自分のものに置き換える)
		pfEffectGen = Resources.Load("INGame/FX_DM_Charm") as GameObject;
		pfEffect = Resources.Load("INGame/FX_Status_Charm_01") as GameObject;
	}
	
	/**
	 * デストラクタ
	 */
	~EnemyAttackDiverStatusChange(){}
	
	/**
	 * 更新処理
	 */
	public override void update()
	{
	}

	protected void Cancel()
	{
		Cancel(0);
	}

	public override void Cancel( int num )
	{
		bool isDelete = false;

		// Runs backwards because ClearBadStatus removes the entry from badStatusList; the clear
		// sound plays once, and only if there was at least one entry.
		for ( int i = badStatusList.Count - 1 ; 0 <= i ; -- i )
		{
			ClearBadStatus( badStatusList[i] );

			isDelete = true;
		}

		if ( isDelete )
			SoundManager.Instance.PlaySE( clearSEName );
	}
	
	protected virtual void ClearBadStatus( BadStatusInfo info )
	{
        DiverManager dm = GameFieldDiverManager.Instance.diver_manager;
        var diver = dm.Diver(info.diver_index);

		diver.Status = DiverObject.STATUS.ACTIVE;
		if ( diver.StatusEffect != null )
		{
			Object.Destroy( diver.StatusEffect );
			diver.StatusEffect = null;

			diver.SetStatusClearEffect();
		}

		badStatusList.Remove( info );
	}

	public override bool UpdateField()
	{
        if (ExpireType == StatusExpireType.Etarnal) {
            // 時間経過による解除は無し
            return false;
        }

		// Example: an entry with count 2 drops to 1 and goes to CountdownStatus on the first call,
		// then reaches 0 and is cleared on the second.
		for ( int i = badStatusList.Count - 1 ; i >= 0 ; --i )
		{
			var info = badStatusList[i];
			if ( ( -- info.count ) <= 0 )
			{// カウント処理

				ClearBadStatus( badStatusList[i] );				
			}
			else
			{
                CountdownStatus(badStatusList[i]);
			}
		}

		return false;
	}

    protected virtual void CountdownStatus(BadStatusInfo info) { }

	public override void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid )
    {
        // Resets the target count and type first, so values from an earlier call don't carry over
        // when param_str omits them; attackParam keeps its last value, initially 2, when param is
        // zero or less.
        this.targetCount = 1;
        this.targetDiverType = DiverObject.DIVER_TYPE.NONE;

        // 値
        if (param > 0) {
            attackParam = param;
        }

		// 対象のダイバータイプ読み込み
		if ( param_str != null )
		{
            string typestr = StringParser.Parse(param_str, "type");
            if (typestr != null) {
                // These are substring checks in this order, so a value containing both balance and
                // attack counts as balance; a value matching none leaves NONE.
                if (typestr.Contains("balance")) {
                    targetDiverType = DiverObject.DIVER_TYPE.BALANCE;
                } else if (typestr.Contains("attack")) {
                    targetDiverType = DiverObject.DIVER_TYPE.ATTACK;
                } else if (typestr.Contains("heal")) {
                    targetDiverType = DiverObject.DIVER_TYPE.HEAL;
                } else if (typestr.Contains("guard")) {
                    targetDiverType = DiverObject.DIVER_TYPE.GUARD;
                }
            }

            string count_str = StringParser.Parse(param_str, "tgt_count");
            int count;
            if ((count_str != null) && int.TryParse(count_str, out count)) {
                this.targetCount = count;
            }
		}

        // 属性
        if ( elem == ELEMENT.NONE )
        {
	        // NONE becomes ANY, which makes the ELEM search accept every active diver.
	        attackParamElement = ELEMENT.ANY;
        }
        else
        {
	        attackParamElement = elem;
        }
    }
	
	public override void SetEnemyAttackStart()
	{
        // Each fallback search runs only if the one before hit nobody; the apply sound plays once
        // if any pass hit a diver.
        bool isSet = SetBadStatus(SEARCH.DIVER_TYPE);

		if ( !isSet )
		{
			// 指定属性
			isSet |= SetBadStatus(SEARCH.ELEM);

			// ランダムに状態異常
			if ( !isSet )
				isSet = SetBadStatus( SEARCH.RANDOM );
		}

		if ( isSet )
			// 状態異常開始SEを再生
            this.PlayApplySE();
    }

	// 状態付与SEを再生
	private void PlayApplySE()
	{
		SoundManager.Instance.PlaySE( applySEName );
	}

	/**
	 * 状態異常開始
	 */
	private bool SetBadStatus( SEARCH search_type )
	{
		DiverManager dm = GameFieldDiverManager.Instance.diver_manager;

		int diver_num = dm.GetDiverNum();
		int setDiver = 0;

		// ダイバー番号シャッフル
		List<int> list = new List<int>();
		for ( int i = 0 ; i < diver_num ; i++ )
		{
			list.Add( i );
		}

		// Random.Range(int,int) excludes its upper bound, so i + 1 lets an element stay in
		// place; for 3 divers, i=2 picks 0, 1 or 2.
		for ( int i = diver_num - 1 ; 0 < i ; i-- )
		{
			int rnd = UnityEngine.Random.Range( 0 , i + 1 );
			int temp = list[i];
			list[i] = list[rnd];
			list[rnd] = temp;
		}

		// 全ダイバー分ループ
		for ( int i = 0 ; i < diver_num ; i++ )
		{
			int idx = list[i];

			var diver = dm.Diver( idx );

			// 状態異常でないダイバーなら
			if ( DiverObject.STATUS.ACTIVE == diver.Status )
			{
				bool isSet = false;

				// 検索タイプで分岐
				switch ( search_type )
				{
					case SEARCH.DIVER_TYPE:
					{
						// ダイバータイプが一致
						if ( diver.DiverType == targetDiverType )
						{
							isSet = true;
						}
					}
					break;

					case SEARCH.ELEM:
					{
						// 属性が一致
						if ( diver.Element == attackParamElement || attackParamElement == ELEMENT.ANY )
						{
							isSet = true;
						}
					}
					break;

					case SEARCH.RANDOM:
					{
						isSet = true;
					}
					break;
				}

				if ( isSet )
				{
                    // ShieldSkillが発動したら状態異常にはしない
                    var skill = GameFieldOverDiveSkillManager.Instance
                        .FirstOrDefaultWithProbability<GuardEnemyAttack_StatusBase>(x => {
                            // Looks for a guard skill bound to this diver's index whose Invoke
                            // with this attack type returns 1; if found, only the shield effect is
                            // shown and no status is applied.
                            return x.targetDiverIndex == idx && x.Invoke((int)attackType) == 1;
                        });
                    if ( skill != null ) {
                        var pos = GameFieldDiverManager.Instance.diver_manager.Diver(idx).GetFacePosition();
                        GameFieldEffectManager.Instance.CreateEffect( GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos, ELEMENT.WHITE);
                    } else {
                        // 状態異常にする
                        BadStatusInfo info = new BadStatusInfo();
                        info.diver_index = idx;
                        info.count = attackParam;
                        badStatusList.Add( info );

                        // エフェクト生成
                        setEffect( diver, info );
                    }

					// Shielded divers count too, so they use up a targetCount slot and still make
					// the search succeed; example: targetCount 2 with three matching divers hits
					// the first two in shuffled order.
					setDiver++;

					// 設定数チェック
					if ( targetCount <= setDiver )
						break;
				}
			}
		}

		return 0 < setDiver;
	}

	/**
	 * 状態異常Restore開始
	 */
	public override void Restore()
	{
		DiverManager dm = GameFieldDiverManager.Instance.diver_manager;

		// Rebuilds the effect for each entry already in the list, and setEffect puts each diver
		// back into LOCK.
		foreach ( var info in badStatusList )
		{
			// ダイバー取得
			var diver = dm.Diver( info.diver_index );

			// エフェクト生成
			setEffect( diver, info );
		}
    }

	// エフェクト生成
	protected virtual void setEffect( DiverObject diver, BadStatusInfo info )
	{
		// 親オブジェクト取得
		GameObject obj = diver.GetFaceIconObject();

		// 状態異常エフェクトを生成
		GameObject effect = NGUITools.AddChild( obj , pfEffect );

		// ぎじぎじpef
		GameObject smork_pef = pfEffect.transform.Find( "01_Smork" ).gameObject;
		// ぎじぎじ
		GameObject smork = effect.transform.Find( "01_Smork" ).gameObject;
		if ( smork )
			MenuUtil.SetLayer( smork, smork_pef.layer );

		// はーとpef
		GameObject hart_pef = pfEffect.transform.Find( "02_Hart" ).gameObject;
		// はーと
		GameObject hart = effect.transform.Find( "02_Hart" ).gameObject;
		if ( hart )
			MenuUtil.SetLayer( hart, hart_pef.layer );

		// 数表示
		MenuUtil.LabelText( effect, "03_chain/count_label", info.count.ToString(), false );

		// Stored so ClearBadStatus can destroy it; LOCK keeps the diver out of later SetBadStatus
		// searches, which take only ACTIVE divers.
		diver.StatusEffect = effect;
		diver.Status = DiverObject.STATUS.LOCK;

		// アティック
		NGUITools.AddChild( obj , pfEffectGen );
	}
}
