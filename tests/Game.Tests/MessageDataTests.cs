using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MessageDataTests : GameTest
	{
		readonly MessageData messages;

		public MessageDataTests()
		{
			messages = new GameObject("XmlLoader").AddComponent<MessageData>();
			messages.Load("menu", "message_menu", false, "xml");
		}

		[Fact]
		public void GetFindsAShippedMessage()
		{
			Assert.Equal("第 3 名", string.Format(messages.Get("menu", "rank_rank"), 3));
		}

		[Fact]
		public void AMissingKeyOrRemovedCategoryAnswersWithTheKey()
		{
			Assert.Equal("no_such_key", messages.Get("menu", "no_such_key"));
			messages.RemoveCategory("menu");
			Assert.Equal("rank_rank", messages.Get("menu", "rank_rank"));
		}
	}
}
