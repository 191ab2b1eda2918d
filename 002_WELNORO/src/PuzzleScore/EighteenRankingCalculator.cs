/*
 * Counts a hit for the 18 ranking only while a goddess is present.
 */
namespace PuzzleScore
{
	public class EighteenRankingCalculator : Calculator
	{
		public EighteenRankingCalculator()
		{}

		public override bool CanAggregate()
		{
			if( SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.goddessExist )
			{
				return true;
			}

			return false;
		}
	}
}
