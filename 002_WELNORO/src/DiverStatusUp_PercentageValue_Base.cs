/*
 * Raises one diver's stat by a percentage, decided once per instance. It follows the same flow as
 * the fixed-value version: Load runs before cloning, the first Invoke rolls against skill_rate,
 * and a success marks the skill active. A success also applies any LIFE boost immediately and
 * registers a game-start effect plus a one-second wait. Afterwards Invoke(int) scales positive
 * values by skill_parameter plus skill_expand percent, truncating toward zero. ToString fills the
 * description template, with the percentage shown as [PARAMETER].
 */
using UnityEngine;
using System.Collections;

public class DiverStatusUp_PercentageValue_Base : OverDiveSkillData
	, IOverDiveSkillForDiver
{
	private bool isSkillActive = false;
	private bool once = false;

	public int targetDiverIndex { get; set; }

	public virtual DiverObject.STATUS_TYPE type{
		get {return DiverObject.STATUS_TYPE.NONE;}
	}
	public virtual GameObject effectPrefab{ get; set; }
	public virtual string seName{ get; set; }
    //!< カスタムハッシュコードゲッタ
    public override int hashCode
    {
        get
        {
            return (
                prog_id.GetHashCode()
                + skill_rate.GetHashCode()
                + type.GetHashCode()
                + targetDiverIndex.GetHashCode()
            ).GetHashCode();
        }
    }

    /// <summary>
    /// The base version clears the effect and the sound. Overrides supply them, and Clone calls
    /// this before base.Clone.
    /// </summary>
    protected virtual void Load()
    {
		effectPrefab = null;
		seName = string.Empty;
    }

    public override OverDiveSkillData Clone( int diverIndex )
    {
        Load();    //!< リソース読み込みしてみる
        DiverStatusUp_PercentageValue_Base clone = base.Clone( diverIndex ) as DiverStatusUp_PercentageValue_Base;
        clone.targetDiverIndex = diverIndex;
        return clone;
    }

    public override void Overlap( OverDiveSkillData overlap )
    {
        ///!< 効果量を加算してしまおう
        skill_parameter += overlap.skill_parameter;
    }

    public override void Invoke()
    {
        if( once )
        {
            return;
        }
        // Only the first call rolls. Later calls return at once, whatever the result was.
        once = true;
        // Integer Random.Range(0,100) yields 0–99, so skill_rate 100 or more always succeeds.
        int rand = Random.Range( 0, 100 );
        //!< 条件を満たしているならば…
        if( rand < this.skill_rate )
        {
            isSkillActive = true;
            DiverManager diverMgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
            DiverObject diver = diverMgr.Diver(this.targetDiverIndex);
            OverDiveSkillEffectData effectData = new OverDiveSkillEffectData(
                OverDiveSkillTiming.GameStart
				, InvokeEffect(diver)
                , -1 //有り得ない位大きなシーケンスナンバー = 必ず一番後
                );
			// sort orders the game-start effects: attack 10, heal 20, life 30. Other types leave
			// sort as the constructor set it.
			switch(this.type)
			{
			case DiverObject.STATUS_TYPE.ATTACK:
				effectData.sort = 10;
				break;
			case DiverObject.STATUS_TYPE.HEAL:
				effectData.sort = 20;
				break;
			case DiverObject.STATUS_TYPE.LIFE:
				// Dividing by 100f keeps the percentage fractional. For example, max 1000 with
				// parameter 15 and expand 5 gives 200.0, so max and current hitpoints become 1200.
				// The cast truncates any remainder.
				float addValue = diverMgr.MaxHitpoint * ( ( skill_parameter + skill_expand ) / 100f );
				diverMgr.MaxHitpoint += (int)addValue;
				diverMgr.Hitpoint = diverMgr.MaxHitpoint;
				effectData.sort = 30;
				break;
			}
			
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect( effectData );
			// The wait is sorted one step after its effect, e.g. 21 after a heal effect at 20.
			OverDiveSkillEffectData waitData = OverDiveSkillEffectData.Wait(OverDiveSkillTiming.GameStart,1.0f,effectData.sort + 1);
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect( waitData );
        }
    }

    public override int Invoke( int param )
    {
        int ret = param;
        if( ret > 0 && isSkillActive )
        {
            // The addition is truncated. For example, 333 at 10% adds 33.3, which becomes 33 and
            // gives 366. Zero or negative inputs and inactive skills return param unchanged.
            int addValue = (int)( param * ( ( skill_parameter + skill_expand ) / 100f ) );
            ret = param + addValue;
        }
        return ret;
    }

    //!< 説明文取得、パーセント顕示
    public override string ToString()
    {
        // A missing or unparsable LIMIT leaves 0.
        int limitValue = 0;
        if( this.skill_params.ContainsKey( "LIMIT" ) )
        {
            int.TryParse( this.skill_params[ "LIMIT" ], out limitValue );
        }
        int expand_value = this.skill_expand;
        // When skill_expand is 0, the bonus shown comes from the lookup by diver index.
        if(expand_value == 0)
        {
            expand_value = ODSkillExpandTool.GetExpandValueByDiverObjectIndex(targetDiverIndex,this);
        }

        DiversData.DiverData diverData = null;
		if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(this.diverId))
		{
			diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.diverId];
		}

        // [PERCENT] is the activation rate capped at 100, while [PARAMETER] is the boost
        // percentage plus the bonus.
        return this.skill_description
            .Replace( "[PERCENT]", Mathf.Min( this.skill_rate, 100 ).ToString() )
			.Replace( "[PARAMETER]", ( this.skill_parameter + expand_value).ToString())
			.Replace("[DIVERNAME]",diverData != null ? diverData.name : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "over_dive_skill_myself") )
            .Replace( "[LIMIT]", ( this.skill_parameter + limitValue ).ToString() );
    }

	private IEnumerator InvokeEffect(DiverObject diver)
	{
		// Without a prefab from a subclass's Load, nothing is shown or played. The coroutine
		// yields once and ends.
		if(null != this.effectPrefab)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(this.seName);
			GameObject iconParent = diver.GetFaceIconObject();
			NGUITools.AddChild(iconParent,this.effectPrefab);
		}
		yield return null;
	}
}
