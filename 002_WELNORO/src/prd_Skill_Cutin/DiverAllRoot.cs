/*
 * Styles the diver skill cut-in for one element. It sets the portrait, the skill name and the
 * portrait offset, then uses the element's enum value as one shared index into the particle and
 * color lists. These serialized lists run in parallel, so each needs an entry at every element
 * value used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace prd_Skill_Cutin
{
	public class DiverAllRoot : MonoBehaviour
	{
		[SerializeField]
		private UITexture characterUITexture;

		[SerializeField]
		private Transform characterTransform;

		[SerializeField]
		private UILabel skillNameUILabel;

		[SerializeField]
		private UISprite backgroundMatUISprite;

		[SerializeField]
		private UISprite lowLineUISprite;

		[SerializeField]
		private UITexture lowLineAddUITexture;

		[SerializeField]
		private UISprite topLineUISprite;

		[SerializeField]
		private UITexture topLineAddUITexture;

		[SerializeField]
		private UISprite skillnameMatUISprite;

		[SerializeField]
		private List<GameObject> starParticleList;

		[SerializeField]
		private List<GameObject> lineParticleList;

		[SerializeField]
		private List<Color> backgroundMatColorList;

		[SerializeField]
		private List<Color> lineColorList;

		[SerializeField]
		private List<Color> lineAddColorList;

		[SerializeField]
		private List<Color> skillnameMatColorList;

		public void SetupCutIn(ELEMENT diverElement, string skillName, Texture diverImage, Vector2 diverSkillOffsetVector, int diverId)
		{
			this.characterUITexture.mainTexture = diverImage;
			this.skillNameUILabel.text = skillName;
			this.characterTransform.localPosition = diverSkillOffsetVector;
			// Example: an element valued 2 enables starParticleList[2] and lineParticleList[2] and
			// takes every color from entry 2.
			int index = (int)diverElement;
			this.starParticleList[index].SetActive(true);
			this.lineParticleList[index].SetActive(true);
			this.backgroundMatUISprite.color = this.backgroundMatColorList[index];
			this.lowLineUISprite.color = this.lineColorList[index];
			this.lowLineAddUITexture.color = this.lineAddColorList[index];
			// The top and bottom lines share the same lineColorList and lineAddColorList entries.
			this.topLineUISprite.color = this.lineColorList[index];
			this.topLineAddUITexture.color = this.lineAddColorList[index];
			this.skillnameMatUISprite.color = this.skillnameMatColorList[index];
			LobiWrapper lobiWrapper = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
			// Applies Lobi filtering to this portrait for the diver, passing the current recording
			// state.
			lobiWrapper.SetIPFiltering(this.characterUITexture.transform, diverId, lobiWrapper.isRecording);
		}
	}
}
