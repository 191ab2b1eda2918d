/*
 * Loads the menu category from message_menu and checks that Get returns the key itself, both for
 * an unknown key and for a known one after RemoveCategory.
 */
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
		public void AMissingKeyOrRemovedCategoryAnswersWithTheKey()
		{
			Assert.Equal("no_such_key", messages.Get("menu", "no_such_key"));
			messages.RemoveCategory("menu");
			Assert.Equal("rank_rank", messages.Get("menu", "rank_rank"));
		}
	}
}
