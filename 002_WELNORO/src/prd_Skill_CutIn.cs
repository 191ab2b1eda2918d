/*
 * Plays the battle cut-ins through this object's Animator: each Start method fills its labels or
 * textures, then fires a named trigger. Diver cut-ins read the diver's data for an offset and
 * voice and pass styling on to DiverAllRoot. Combo cut-ins spawn a prd_combo child on every call.
 * The animator is fetched in Start, so these methods need Start to have run first.
 */
using UnityEngine;

public class prd_Skill_CutIn : MonoBehaviour
{
	[SerializeField]
	private UITexture leaderSkillCharacterUITexture;

	[SerializeField]
	private UILabel leaderSkillNameUILabel;

	[SerializeField]
	private UILabel leaderSkillEfficacyUILabel;

	[SerializeField]
	private UITexture goddessImageUITexture;

	[SerializeField]
	private UILabel goddessSkillNameUILabel;

	[SerializeField]
	private UILabel enemySkillNameUILabel;

	[SerializeField]
	private prd_Skill_Cutin.DiverAllRoot diverAllRoot;

	[SerializeField]
	private GameObject comboCutInPrefab;

	[SerializeField]
	private GameObject comboCutInRootGameObject;

	[SerializeField, Header("OverDiveSkill")]
	private UILabel labelOverDiveSkill;

	[SerializeField]
	private ParticleSystem particleOverDiveSkill_Sheild;

	private Animator animator;

	private void Start()
	{
		this.animator = base.GetComponent<Animator>();
	}

	private void Update()
	{
	}

	public void StartLeaderSkillCutIn(bool leader, ELEMENT skillElement, Texture leaderDiverFaceImage, string name, string efficacy, int diverId)
	{
		this.leaderSkillCharacterUITexture.mainTexture = leaderDiverFaceImage;
		this.leaderSkillNameUILabel.text = name;
		this.leaderSkillEfficacyUILabel.text = efficacy;
		// Passes the element's enum value as the ls_atr integer before the trigger, so the
		// animation state can depend on it.
		this.animator.SetInteger("ls_atr", (int)skillElement);
		this.animator.SetTrigger((!leader) ? "ls_friend" : "ls_player");
		LobiWrapper lobiWrapper = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
		// Applies Lobi filtering to the face texture for this diver, passing the current recording
		// state.
		lobiWrapper.SetIPFiltering(this.leaderSkillCharacterUITexture.transform, diverId, lobiWrapper.isRecording);
	}

	public void StartGoddessSkillCutIn(Texture goddessFaceImage, string skillName)
	{
		this.goddessSkillNameUILabel.text = skillName;
		this.goddessImageUITexture.mainTexture = goddessFaceImage;
		this.animator.SetTrigger("goddess_play");
	}

	public void StartEnemySkillCutIn(string skillName)
	{
		this.enemySkillNameUILabel.text = skillName;
		this.animator.SetTrigger("enemy_skill");
	}

	public void StartDiverSkillCutIn(ELEMENT diverElement, string skillName, Texture diverImage, int diverId)
	{
		// DiverSets is indexed by diverId directly, so the id must be a valid key there.
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
		this.diverAllRoot.SetupCutIn(diverElement, skillName, diverImage, new Vector2(0f, (float)diverData.offset_skill_cutin_h), diverId);
		if (diverData.voice_enable_flag)
		{
			// The upper bound is excluded, so the voice index is picked at random from the
			// voice_skill entries.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(Random.Range(0, diverData.voice_skill.Count), string.Format("voice_diver_{0}_skill", diverId));
		}
		this.animator.SetTrigger("d_skill_play");
	}

	public void StartComboCutIn(float comboValue)
	{
		// Each call adds a new child copied from the prefab and gives it the prefab's layer.
		GameObject gameObject = NGUITools.AddChild(this.comboCutInRootGameObject, this.comboCutInPrefab);
		MenuUtil.SetLayer(gameObject, this.comboCutInPrefab.layer);
		prd_combo component = gameObject.GetComponent<prd_combo>();
		component.SetComboRate(comboValue);
	}

	public void StartOverDiveSkillCutIn(string name)
	{
		// The label is optional; the trigger still fires when it is unassigned.
		if (this.labelOverDiveSkill)
		{
			this.labelOverDiveSkill.text = name;
		}
		this.animator.SetTrigger("overdive_play");
	}

	public void StartOverDiveSkillCutInParticle()
	{
		this.particleOverDiveSkill_Sheild.Emit(1);
	}
}
