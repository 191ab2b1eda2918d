/*
 * Counts a hit only when its element matches the global special ranking attribute.
 */
namespace PuzzleScore
{
	class ElementRankingCalculator : Calculator
	{
		public ElementRankingCalculator()
		{}

		public override bool CanAggregate(ELEMENT element)
		{
			ELEMENT specialElement = (ELEMENT)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution;
			return specialElement == element;
		}
	}
}
