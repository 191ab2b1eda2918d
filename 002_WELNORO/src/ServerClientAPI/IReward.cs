namespace ServerClientAPI
{
	namespace ResponseData
	{
		/// <summary>
		/// A reward row read-only: the item it gives and, where the reply carries them, the item's
		/// and the diver's details.
		/// </summary>
		public interface IReward
		{
			int ID { get; }
			int Category { get; }
			int ItemIcon { get; }
			int ItemId { get; }
			int ItemLevel { get; }
			int ItemAmount { get; }
			string Subject { get; }
			RewardItem ItemInfo { get; }
			RewardDiver DiverInfo { get; }
		}
	}
}
