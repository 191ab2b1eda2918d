/*
 * Turns a random board gem into elem_dst, MULTI by default, at turn start. The static
 * Invoke(manager) resets IsRuned and passes this type to the manager. With RunOnce true, the first
 * instance that runs afterwards does the work and the rest return early. On its first run an
 * instance finds its diver and lets its subclass fill elem_srcs. Each run then rolls against
 * skill_rate, picks up to RANDOM_NUM idle gems of those elements and registers a turn-start
 * effect. That effect flies a particle along a Bezier curve to each gem, and when each flight
 * finishes the gem is converted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GNOD_GemMulti_Base : OverDiveSkillData
    , IOverDiveSkillForDiver
{
    /// <summary>
    /// At most this many gems are converted per activation.
    /// </summary>
    private const int RANDOM_NUM = 1;

    public int targetDiverIndex { get; set; }
    /// <summary>
    /// RunOnce and IsRuned are static and shared by every instance and subclass. With RunOnce
    /// false, each instance rolls on every Invoke.
    /// </summary>
    public static bool RunOnce = true;
    public static void Invoke(GameFieldOverDiveSkillManager odSkillManager)
    {
        IsRuned = false;
        odSkillManager.Invoke<GNOD_GemMulti_Base>(0);
    }

	protected GameObject ConverEffect;
	protected GameObject FlyEffect;

	protected DiverObject diver = null;
	/// <summary>
	/// [0] is the diver's slot, [1] and [2] are fixed board cells, and [3] is rewritten for each
	/// target gem.
	/// </summary>
	protected Vector3[] BezierNodes = new Vector3[4];

	public class GemData
	{
		public int x;
		public int y;
		public ELEMENT element = ELEMENT.NONE;
	}
	/// <summary>
	/// Filled by RandomGems. Each flight's callback index points into this list.
	/// </summary>
	protected List<GemData> gems = new List<GemData>();

	protected List<ELEMENT> elem_srcs = new List<ELEMENT>(); 
	protected ELEMENT elem_dst = ELEMENT.MULTI;


	private bool isInitGamSetting = false;

	void Load()
	{
		ConverEffect = Resources.Load( "effect/GN_FX_GemChange") as GameObject ;
		FlyEffect = Resources.Load( "INGame/fx_gem_rainbow_2" ) as GameObject;
	}

    // ランダウンス位置選択
	public void RandomGems()
	{
		//1
		BezierNodes[0] = new Vector3( 100 + 110 * targetDiverIndex, 82.5f, 0.0f );
		//4
		Vector2 vec = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(3,4);
		// The start point moves 110 units right per diver index, e.g. index 2 gives x 320.
		BezierNodes[1] = new Vector3( vec.x, vec.y, 0.0f );
		vec = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(3,0);
		BezierNodes[2] = new Vector3( vec.x, vec.y, 0.0f );

		gems.Clear();

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		field.GemManager.RandomPosStatusStart();
		int x = 0;
		int y = 0;
		int randNum = 0;
		int lenW = 7;
		int lenH = 8;
		// Allows up to lenW*lenH = 56 attempts. The loop stops at the first failed pick or once
		// RANDOM_NUM gems are found.
		for( int i = lenW * lenH ; i > 0 ; i-- )
		{
			if( field.GemManager.RandomPosStatusElemNoOverlap(
				ref x
				, ref y
				, BlockObject.BLOCK_STATUS.BLOCK_IDLE
				, elem_srcs
				))
			{
				GemData gd = new GemData();
				gd.x = x;
				gd.y = y;
				gd.element = elem_dst;
				gems.Add(gd);
				randNum++;
			}else{
				//もはやランダム不可のため脱出
				break;
			}
			if (RANDOM_NUM <= randNum)
			{
				break;
			}
		}
	}

    /// <summary>
    /// クローンメソッドのオーバーライド
    /// </summary>
    /// <param name="diverIndex"></param>
    /// <returns></returns>
    public override OverDiveSkillData Clone(int diverIndex)
    {
        // The existing comment says resources must be loaded here because the clone is created at
        // runtime.
        GNOD_GemMulti_Base clone = base.Clone(diverIndex) as GNOD_GemMulti_Base;
        clone.targetDiverIndex = diverIndex;

        // リソース情報は、動的生成後に呼ばれるため
        // 事前にロードする必要ありなのでここでロードしてしまう
        clone.Load();

        return clone;
    }

    //ターン開始前にランダムでマルチに変える宝石を決める・・・と見せかけて手順設置
    public override void Invoke()
    {
        // IsRuned is set before the roll, so a failed roll also keeps every other instance idle
        // until the next reset.
        if (IsRuned && RunOnce)
        {
            return;
        }

        IsRuned = true;

        // Per-instance flag, so elem_srcs is filled only once instead of growing on every turn.
        if(!isInitGamSetting )
        {
        diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( this.targetDiverIndex );
		InitRandomGemSetting();
        isInitGamSetting = true;
        }

        int rand = Random.Range( 0, 100 );
        if( ( rand < this.skill_rate ) == false )
        {
            //権利消失。気の毒。いや嫌ならやめればいい。嫌いな訳でもないんだろ？
            return;
        }

        RandomGems();
        // The gems are chosen now, but conversion waits until each flight finishes.
        OverDiveSkillEffectData effectData = new OverDiveSkillEffectData(
				OverDiveSkillTiming.TurnStart
				, InvokeEffect()
                , 1 //他との暗黙の決まり
                );
        SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effectData);
    }

    // シーケンス実行時にエフェクトを作ってしまう
	private void CreatePlayFlyEffect()
	{
		// Each flight gets its index in gems through CallbackEventParam, so the finish callback
		// converts the right cell.
		for( int i = 0 ; i < gems.Count; i++ )
		{
			GemData gem = gems[i];

            GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, FlyEffect);
			// フライトの確実な終了を保証するためにボー分に終了コールバック処理を付く
			BezierMove move = effect.AddComponent<BezierMove>();
			Vector2 vec = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(gem.x,gem.y);
			// Vector3 is a struct, so the shared BezierNodes[3] can be overwritten for the next
			// gem without moving earlier flights.
			BezierNodes[3] = new Vector3( vec.x, vec.y, 0.0f );
			move.SetBezierNode(BezierNodes[0],BezierNodes[1],BezierNodes[2],BezierNodes[3]);
			effect.transform.localScale = Vector3.one;
            effect.layer = LayerMask.NameToLayer( "CameraEffectTop" );
            // Sets the layer only on the children, recursively. The root's layer is set just
            // above.
            ChangeLayersRecursively( effect.transform, effect.layer );
			move.CallbackEvent = OnFlyEffectFinished;
			move.CallbackEventParam = i;
		}
    }

    public void CreateGemChangeEffect(int x, int y)
    {
        Vector3 vec = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        // Spawned at 3x scale under the bottom-left panel, at the cell's local position.
        GameObject eff = Object.Instantiate(this.ConverEffect, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        Transform t = eff.transform;

        t.parent = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform;
        t.localScale =new Vector3(3.0f, 3.0f, (float)1.0f);
        t.localPosition =vec;
    }

	public void OnFlyEffectFinished(int index)
	{
		// Indexes outside the current gems list are ignored.
		if(0 == gems.Count || index >= gems.Count)
		{
			return;
		}

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		GemData gem = gems[index];

        CreateGemChangeEffect(gem.x, gem.y);

		field.LookBlock(gem.x,gem.y);
		field.GemManager.ChangeBlockElementOnly(gem.x,gem.y,elem_dst);
        // The gem's specialPow becomes skill_parameter minus one, floored at 0, e.g. parameter 3
        // gives 2.
        int countComponent = skill_parameter > 0 ? skill_parameter - 1 : 0;
        field.GemManager.fieldBlocks[gem.x, gem.y].specialPow = countComponent;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("DiverSkill_convert", 0);
    }

    static public bool IsRuned;

    private  void ChangeLayersRecursively(Transform trans, int layer)
    {
        foreach (Transform child in trans)
        {
            child.gameObject.layer = layer;
            ChangeLayersRecursively(child, layer);
        }
    }

	IEnumerator InvokeEffect()
	{
		CreatePlayFlyEffect();
		yield return null;
	}

    //!< 説明文取得、パーセント顕示
    public override string ToString()
    {
		// Shows 1 plus 0.2 per specialPow step, e.g. parameter 3 gives 1.4.
		int countComponent = skill_parameter > 0 ? skill_parameter - 1 : 0;
		float value = 0.2f * countComponent + 1.0f;
        return this.skill_description
            .Replace("[PERCENT]", Mathf.Min(this.skill_rate, 100).ToString())
            .Replace("[PARAMETER]", value.ToString());
    }
	/// <summary>
	/// Called once per instance. The base adds nothing, leaving elem_srcs empty.
	/// </summary>
	public virtual void InitRandomGemSetting()
	{
	}
}

public class GNOD_GemMulti_Random : GNOD_GemMulti_Base
{
	public override void InitRandomGemSetting()
	{
		elem_srcs.Add(ELEMENT.WHITE);
		elem_srcs.Add(ELEMENT.RED);
		elem_srcs.Add(ELEMENT.GREEN);
		elem_srcs.Add(ELEMENT.BLUE);
		elem_srcs.Add(ELEMENT.PURPLE);
	}
}
public class GNOD_GemMulti_Self : GNOD_GemMulti_Base
{
	public override void InitRandomGemSetting()
	{
		// Without a diver, elem_srcs stays empty. Otherwise both the main and the sub element are
		// added.
		if(null == diver)
		{
			return;
		}
		elem_srcs.Add(diver.Element);
		elem_srcs.Add(diver.ElementSub);
	}
}

public class GNOD_GemMulti_Suppressed : GNOD_GemMulti_Base
{
	public override void InitRandomGemSetting()
	{
		if(null == diver)
		{
			return;
		}
		// Maps the main and the sub element each to one target: white to purple, red to green,
		// blue to red, green to blue and purple to white.
		switch(diver.Element)
		{
		case ELEMENT.WHITE:
			elem_srcs.Add(ELEMENT.PURPLE);
			break;
		case ELEMENT.RED:
			elem_srcs.Add(ELEMENT.GREEN);
			break;
		case ELEMENT.BLUE:
			elem_srcs.Add(ELEMENT.RED);
			break;
		case ELEMENT.GREEN:
			elem_srcs.Add(ELEMENT.BLUE);
			break;
		case ELEMENT.PURPLE:
			elem_srcs.Add(ELEMENT.WHITE);
			break;
		}
		switch(diver.ElementSub)
		{
		case ELEMENT.WHITE:
			elem_srcs.Add(ELEMENT.PURPLE);
			break;
		case ELEMENT.RED:
			elem_srcs.Add(ELEMENT.GREEN);
			break;
		case ELEMENT.BLUE:
			elem_srcs.Add(ELEMENT.RED);
			break;
		case ELEMENT.GREEN:
			elem_srcs.Add(ELEMENT.BLUE);
			break;
		case ELEMENT.PURPLE:
			elem_srcs.Add(ELEMENT.WHITE);
			break;
		}
	}
}
public class GNOD_GemMulti_WhiteOrPurple : GNOD_GemMulti_Base
{
	public override void InitRandomGemSetting()
	{
		elem_srcs.Add(ELEMENT.WHITE);
		elem_srcs.Add(ELEMENT.PURPLE);
	}
}
public class GNOD_GemMulti_BoomOrHeal : GNOD_GemMulti_Base
{
	/// <summary>
	/// Leaves elem_srcs empty.
	/// </summary>
	public override void InitRandomGemSetting()
	{
	}
}
