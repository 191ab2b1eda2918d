// The game-server stand-in's state (accounts; what its state file keeps) and master data, and the JSON
// shapes many replies share.
// Master ids are small so the game's shipped master data can match them: stages 1..6 (area 1: 1-3,
// area 2: 4-6), special stages 101/102 (term), 111 (key-locked), 121 (challenge), 201/202 (week),
// 301/302 (substory), 401/402 (ranking); diver master ids 1..10; item ids 1..5; goddess ids 1..2.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Servers
{
	public partial class GameServer
	{
		// Present / reward categories (DefaultData.GetItem): 1 gem, 2 coin, 3 gacha point, 4 diver, 5 item, 6 custom skill.
		public const int CatGem = 1, CatCoin = 2, CatGachaPoint = 3, CatDiver = 4, CatItem = 5, CatCustom = 6;

		public sealed class Diver
		{
			public int Id, MasterId, Level = 1, Exp, SkillLevel = 1, LifePromote, AttackPromote, HealPromote, Overlap, PromoteCount, PromoteResetCount, CustomSkillId;
			public long CreatedAt;
		}

		public sealed class Item
		{
			public int Id, ItemId, Amount;
		}

		public sealed class CustomSkill
		{
			public int Id, SkillId;
		}

		public sealed class Present
		{
			public long Id;
			public int Category, ItemId, Amount;
			public string Subject = "", Message = "";
			public long CreatedAt;
		}

		public sealed class StageRecord
		{
			public int Stars, PlayCount, ClearCount;
			public long HighScore;
			public bool[] Boxes = new bool[4];
		}

		public sealed class Player
		{
			public int UserId, Rank = 1, Exp, StageClear, Ap = 10, ApMax = 10, DiverMax = 50, FriendMax = 10, Cost = 28;
			public string Name = "", InviteCode, FacebookId, TransferCode, TransferPassword, InvitedBy;
			public long ApRecoveryAt, CreatedAt, LastLoginAt, LastPlayAt;
			public int Coins = 1000, GachaPoints = 200, ExchangePoints, TutorialFlag, LoginCons, LoginAccu, GoddessInUse = 1, SpecialPoints;
			public long LastLoginDay = -1;
			public readonly List<Diver> Divers = new List<Diver>();
			/// <summary>Five parties of four slots each, holding inventory ids (0 = empty).</summary>
			public int[][] Parties = Enumerable.Range(0, 5).Select(_ => new int[4]).ToArray();
			public int[] Leaders = new int[5];
			public readonly List<Item> Items = new List<Item>();
			public readonly List<CustomSkill> CustomSkills = new List<CustomSkill>();
			public readonly List<Present> Presents = new List<Present>();
			public readonly Dictionary<int, StageRecord> Stages = new Dictionary<int, StageRecord>();
			public readonly HashSet<int> DiverHistory = new HashSet<int>();
			public readonly HashSet<int> Goddesses = new HashSet<int> { 1 };
			public readonly HashSet<string> Serials = new HashSet<string>();
			public readonly HashSet<int> MissionsReceived = new HashSet<int>();
			public readonly Dictionary<int, int> GachaPlays = new Dictionary<int, int>();
			public readonly Dictionary<int, int> ShopBought = new Dictionary<int, int>();
			public readonly Dictionary<int, int> CurrencyHistory = new Dictionary<int, int>();
			/// <summary>The gem balance that the billing service keeps too (WalletOf): [1] free, [2] and [3] paid (by market).</summary>
			public long[] Bank = { 0, 50, 0, 0 };
			public int FreeGems { get { return (int)Bank[1]; } set { Bank[1] = value; } }
			public int PaidGems { get { return (int)(Bank[2] + Bank[3]); } }
			public int Gems { get { return FreeGems + PaidGems; } }
		}

		sealed class DiverMaster
		{
			public int Id, Rarity, Cost, Attr, Life, Attack, Heal, MaxLevel, EvolveTo, SellCoin;
			/// <summary>The over-dive that releases the custom skill's slot (the diver table's custom_od_skill_release_count; 0: none).</summary>
			public int CustomOd = 3;
			public string Name;
		}

		sealed class StageMaster
		{
			public int Id, Area, Ap, Coin, RankExp, DiverExp, Attr, BoxDiver;
			// a ranking stage's type (the client's RankingType: 1 the 18 ranking, 2 the ranking of its attribute)
			public int RankingType;
			public string Name;
		}

		static readonly DiverMaster[] DiverMasters =
		{
			new DiverMaster { Id = 1, Name = "Red Diver", Rarity = 0, Cost = 3, Attr = 1, Life = 300, Attack = 100, Heal = 30, MaxLevel = 10, EvolveTo = 2, SellCoin = 100 },
			new DiverMaster { Id = 2, Name = "Red Diver+", Rarity = 1, Cost = 5, Attr = 1, Life = 450, Attack = 150, Heal = 45, MaxLevel = 20, SellCoin = 300 },
			new DiverMaster { Id = 3, Name = "Blue Diver", Rarity = 0, Cost = 3, Attr = 2, Life = 320, Attack = 90, Heal = 35, MaxLevel = 10, EvolveTo = 4, SellCoin = 100 },
			new DiverMaster { Id = 4, Name = "Blue Diver+", Rarity = 1, Cost = 5, Attr = 2, Life = 480, Attack = 135, Heal = 50, MaxLevel = 20, SellCoin = 300 },
			new DiverMaster { Id = 5, Name = "Green Diver", Rarity = 0, Cost = 3, Attr = 3, Life = 350, Attack = 80, Heal = 40, MaxLevel = 10, EvolveTo = 6, SellCoin = 100 },
			new DiverMaster { Id = 6, Name = "Green Diver+", Rarity = 1, Cost = 5, Attr = 3, Life = 520, Attack = 120, Heal = 60, MaxLevel = 20, SellCoin = 300 },
			new DiverMaster { Id = 7, Name = "Light Diver", Rarity = 2, Cost = 8, Attr = 0, Life = 600, Attack = 180, Heal = 60, MaxLevel = 30, SellCoin = 800 },
			new DiverMaster { Id = 8, Name = "Purple Diver", Rarity = 2, Cost = 8, Attr = 4, Life = 580, Attack = 190, Heal = 55, MaxLevel = 30, SellCoin = 800 },
			new DiverMaster { Id = 9, Name = "Crimson Diver", Rarity = 3, Cost = 12, Attr = 1, Life = 800, Attack = 260, Heal = 80, MaxLevel = 40, SellCoin = 2000 },
			new DiverMaster { Id = 10, Name = "Training Diver", Rarity = 0, Cost = 1, Attr = 0, Life = 100, Attack = 10, Heal = 10, MaxLevel = 1, SellCoin = 500, CustomOd = 0 },
		};

		static readonly StageMaster[] StageMasters =
		{
			new StageMaster { Id = 1, Area = 1, Name = "Stage 1", Ap = 3, Coin = 100, RankExp = 10, DiverExp = 20, Attr = 1, BoxDiver = 10 },
			new StageMaster { Id = 2, Area = 1, Name = "Stage 2", Ap = 3, Coin = 150, RankExp = 15, DiverExp = 30, Attr = 2, BoxDiver = 10 },
			new StageMaster { Id = 3, Area = 1, Name = "Stage 3", Ap = 4, Coin = 200, RankExp = 20, DiverExp = 40, Attr = 3, BoxDiver = 1 },
			new StageMaster { Id = 4, Area = 2, Name = "Stage 4", Ap = 5, Coin = 250, RankExp = 25, DiverExp = 50, Attr = 0, BoxDiver = 3 },
			new StageMaster { Id = 5, Area = 2, Name = "Stage 5", Ap = 5, Coin = 300, RankExp = 30, DiverExp = 60, Attr = 4, BoxDiver = 5 },
			new StageMaster { Id = 6, Area = 2, Name = "Stage 6", Ap = 6, Coin = 400, RankExp = 40, DiverExp = 80, Attr = 1, BoxDiver = 7 },
			// special stages: term 101/102, key-locked 111, challenge 121, week 201/202, substory 301/302, ranking 401/402
			new StageMaster { Id = 101, Area = 101, Name = "Term Stage 1", Ap = 5, Coin = 300, RankExp = 30, DiverExp = 60, Attr = 1, BoxDiver = 10 },
			new StageMaster { Id = 102, Area = 101, Name = "Term Stage 2", Ap = 8, Coin = 500, RankExp = 50, DiverExp = 100, Attr = 2, BoxDiver = 7 },
			new StageMaster { Id = 111, Area = 111, Name = "Key Stage", Ap = 8, Coin = 600, RankExp = 50, DiverExp = 100, Attr = 4, BoxDiver = 8 },
			new StageMaster { Id = 121, Area = 121, Name = "Challenge Stage", Ap = 10, Coin = 800, RankExp = 80, DiverExp = 150, Attr = 0, BoxDiver = 9 },
			new StageMaster { Id = 201, Area = 201, Name = "Week Stage 1", Ap = 5, Coin = 1000, RankExp = 20, DiverExp = 200, Attr = 3, BoxDiver = 10 },
			new StageMaster { Id = 202, Area = 201, Name = "Week Stage 2", Ap = 8, Coin = 2000, RankExp = 40, DiverExp = 400, Attr = 3, BoxDiver = 10 },
			new StageMaster { Id = 301, Area = 301, Name = "Side Story 1", Ap = 4, Coin = 200, RankExp = 20, DiverExp = 40, Attr = 2, BoxDiver = 3 },
			new StageMaster { Id = 302, Area = 301, Name = "Side Story 2", Ap = 6, Coin = 300, RankExp = 30, DiverExp = 60, Attr = 2, BoxDiver = 4 },
			new StageMaster { Id = 401, Area = 401, Name = "Masters Ranking", Ap = 6, Coin = 300, RankExp = 30, DiverExp = 60, Attr = 1, RankingType = 1 },
			new StageMaster { Id = 402, Area = 402, Name = "Minor Ranking", Ap = 4, Coin = 200, RankExp = 20, DiverExp = 40, Attr = 2, RankingType = 2 },
		};

		// Items 1..5 and the shop's stamina recovery: id, name, type, effect.
		static readonly object[][] ItemMasters =
		{
			new object[] { 1, "AP Recovery", 1, 100 },
			new object[] { 2, "Skill Charge", 2, 1 },
			new object[] { 3, "Skill Charge All", 3, 1 },
			new object[] { 4, "Continue Ticket", 4, 1 },
			new object[] { 5, "Stage Key", 5, 1 },
			new object[] { 1005, "Stamina Refill", 1, 10 },
		};

		// Shop items (ids from 101, apart from the purchase kinds 1, 2, 3, 5, 6, 10; kind 1, the stamina refill, is listed
		// as a row used at once): id, item id, price in gems, amount, purchase limit (0 none).
		static readonly int[][] ShopItems =
		{
			new[] { 1, 1005, 5, 1, 0 },
			new[] { 101, 1, 5, 1, 0 },
			new[] { 102, 2, 3, 1, 0 },
			new[] { 103, 3, 5, 1, 0 },
			new[] { 104, 4, 5, 1, 0 },
			new[] { 105, 5, 10, 1, 3 },
		};

		// Point exchange items: shop item id, category, item id (diver master or item), amount, price in exchange points, limit.
		static readonly int[][] ExchangeItems =
		{
			new[] { 1, CatDiver, 7, 1, 100, 1 },
			new[] { 2, CatItem, 1, 1, 20, 0 },
			new[] { 3, CatGem, 0, 5, 50, 0 },
		};

		// Gachas: id, type, payment (1 gacha points, 2 gems, 3 free), price once, price x10, daily limit (0 none;
		// counted again from the day's first login).
		static readonly int[][] Gachas =
		{
			new[] { 1, 1, 1, 200, 2000, 0 },
			new[] { 2, 2, 2, 5, 50, 0 },
			new[] { 3, 4, 3, 0, 0, 1 },
			new[] { TutorialGacha, 5, 3, 0, 0, 1 },
		};
		const int TutorialGacha = 4001;

		// Serial codes: event master id -> codes, each redeemable once.
		static readonly Dictionary<int, string[]> SerialCodes = new Dictionary<int, string[]>
		{
			{ 1, new[] { "SERIAL0001", "SERIAL0002", "SERIAL0003" } },
		};
		readonly HashSet<string> m_serialsUsed = new HashSet<string>();

		// Friend links: a request (Accepted false) or a friendship.
		sealed class FriendLink
		{
			public int Id, From, To;
			public bool Accepted;
			public long CreatedAt;
		}
		readonly List<FriendLink> m_links = new List<FriendLink>();

		// The state file's content: the accounts (the seeded players too), the sessions (a device keeps its
		// session id), devices and Gallerex keys bound to them by user id, the friend links, the serial codes
		// used and the next ids. Access tokens and plays are not kept.
		sealed class Saved
		{
			public List<Player> Players;
			public Dictionary<string, int> Sessions, Devices, GallerexLinks;
			public List<FriendLink> Links;
			public HashSet<string> SerialsUsed;
			public int NextUserId, NextId;
		}

		protected override object SavedState()
		{
			return new Saved
			{
				Players = m_players,
				Sessions = m_sessions.ToDictionary(x => x.Key, x => x.Value.Player.UserId),
				Devices = m_devices.ToDictionary(x => x.Key, x => x.Value.UserId),
				GallerexLinks = m_gallerexLinks.ToDictionary(x => x.Key, x => x.Value.UserId),
				Links = m_links,
				SerialsUsed = m_serialsUsed,
				NextUserId = m_nextUserId,
				NextId = m_nextId,
			};
		}

		protected override void Restore(string json)
		{
			Saved saved = Read<Saved>(json);
			m_players.Clear();
			m_players.AddRange(saved.Players);
			Func<int, Player> of = id => m_players.First(x => x.UserId == id);
			foreach (KeyValuePair<string, int> x in saved.Sessions)
			{
				m_sessions[x.Key] = new Session { Id = x.Key, Player = of(x.Value) };
			}
			foreach (KeyValuePair<string, int> x in saved.Devices)
			{
				m_devices[x.Key] = of(x.Value);
			}
			foreach (KeyValuePair<string, int> x in saved.GallerexLinks)
			{
				m_gallerexLinks[x.Key] = of(x.Value);
			}
			m_links.Clear();
			m_links.AddRange(saved.Links);
			m_serialsUsed.UnionWith(saved.SerialsUsed);
			m_nextUserId = saved.NextUserId;
			m_nextId = saved.NextId;
		}

		static DiverMaster DM(int id)
		{
			return DiverMasters.FirstOrDefault(x => x.Id == id);
		}

		static StageMaster SM(int id)
		{
			return StageMasters.FirstOrDefault(x => x.Id == id);
		}

		// ---- accounts ---------------------------------------------------------------------------

		Player NewPlayer(string name)
		{
			long now = Now;
			Player p = new Player { UserId = m_nextUserId++, Name = name, CreatedAt = now, ApRecoveryAt = now, LastLoginAt = now };
			p.InviteCode = "INV" + p.UserId;
			m_players.Add(p);
			AddDiver(p, 1, 1);
			AddDiver(p, 3, 1);
			AddDiver(p, 5, 1);
			p.Parties[0][0] = p.Divers[0].Id;
			p.Parties[0][1] = p.Divers[1].Id;
			p.Parties[0][2] = p.Divers[2].Id;
			for (int i = 1; i < 5; i++)
			{
				p.Parties[i][0] = p.Divers[0].Id;
			}
			for (int i = 0; i < 5; i++)
			{
				p.Leaders[i] = p.Divers[0].Id;
			}
			p.Items.Add(new Item { Id = m_nextId++, ItemId = 1, Amount = 1 });
			AddPresent(p, CatGem, 0, 50, "Welcome");
			AddPresent(p, CatCoin, 0, 1000, "Welcome");
			AddPresent(p, CatDiver, 7, 1, "Welcome");
			AddPresent(p, CatItem, 2, 2, "Welcome");
			AddPresent(p, CatCustom, 1, 1, "Welcome");
			return p;
		}

		/// <summary>A few other players for searches, rankings and friends; the first one asks every new account to be friends.</summary>
		void SeedOthers()
		{
			string[] names = { "Aster", "Brio", "Cyan" };
			for (int i = 0; i < names.Length; i++)
			{
				Player o = NewPlayer(names[i]);
				o.Presents.Clear();
				o.Rank = 10 + i * 5;
				o.StageClear = 6;
				o.SpecialPoints = 100 * (i + 1);
				AddDiver(o, 7 + i, 5 + i);
				o.Parties[0][3] = o.Divers.Last().Id;
				for (int s = 1; s <= 6; s++)
				{
					o.Stages[s] = new StageRecord { Stars = 3, PlayCount = 1, ClearCount = 1, HighScore = 10000 * s + 1000 * i };
				}
				o.Stages[401] = new StageRecord { Stars = 3, PlayCount = 1, ClearCount = 1, HighScore = SeededRankingScore(i) };
			}
		}

		Player Other(int index)
		{
			return m_players[index];
		}

		public Diver AddDiver(Player p, int masterId, int level)
		{
			Diver d = new Diver { Id = m_nextId++, MasterId = masterId, Level = Math.Max(1, level), CreatedAt = Now };
			d.Exp = (d.Level - 1) * 100;
			p.Divers.Add(d);
			p.DiverHistory.Add(masterId);
			return d;
		}

		void AddPresent(Player p, int category, int itemId, int amount, string subject)
		{
			p.Presents.Add(new Present { Id = m_nextId++, Category = category, ItemId = itemId, Amount = amount, Subject = subject, Message = subject, CreatedAt = Now });
		}

		void AddItem(Player p, int itemId, int amount)
		{
			Item it = p.Items.FirstOrDefault(x => x.ItemId == itemId);
			if (it == null)
			{
				p.Items.Add(it = new Item { Id = m_nextId++, ItemId = itemId });
			}
			it.Amount += amount;
		}

		/// <summary>Gives a reward now (a diver that does not fit goes to the present box).</summary>
		void Give(Player p, int category, int itemId, int amount)
		{
			switch (category)
			{
			case CatGem: p.FreeGems += amount; break;
			case CatCoin: p.Coins += amount; break;
			case CatGachaPoint: p.GachaPoints += amount; break;
			case CatItem: AddItem(p, itemId, amount); break;
			case CatCustom: p.CustomSkills.Add(new CustomSkill { Id = m_nextId++, SkillId = itemId }); break;
			case CatDiver:
				for (int i = 0; i < amount; i++)
				{
					if (p.Divers.Count < p.DiverMax)
					{
						AddDiver(p, itemId, 1);
					}
					else
					{
						AddPresent(p, CatDiver, itemId, 1, "Inventory full");
					}
				}
				break;
			}
		}

		/// <summary>Spends gems, free ones first; false when there are not enough.</summary>
		static bool SpendGems(Player p, int amount)
		{
			if (p.Gems < amount)
			{
				return false;
			}
			int free = Math.Min(p.FreeGems, amount);
			long paid = amount - free, first = Math.Min(p.Bank[2], paid);
			p.FreeGems -= free;
			p.Bank[2] -= first;
			p.Bank[3] -= paid - first;
			return true;
		}

		const int ApIntervalSec = 480;

		/// <summary>AP recovers one point every ApIntervalSec seconds up to the maximum; ApRecoveryAt is the last tick.</summary>
		void Tick(Player p)
		{
			long now = Now, step = ApIntervalSec * 1000L;
			if (p.Ap >= p.ApMax)
			{
				p.ApRecoveryAt = now;
				return;
			}
			long ticks = (now - p.ApRecoveryAt) / step;
			if (ticks > 0)
			{
				p.Ap = (int)Math.Min(p.ApMax, p.Ap + ticks);
				p.ApRecoveryAt = p.Ap >= p.ApMax ? now : p.ApRecoveryAt + ticks * step;
			}
		}

		static int RankUpExp(int rank)
		{
			return rank * 100;
		}

		/// <summary>Adds rank exp; each rank up raises AP max by one and refills AP.</summary>
		static void AddRankExp(Player p, int exp)
		{
			p.Exp += exp;
			while (p.Exp >= RankTotalExp(p.Rank + 1))
			{
				p.Rank++;
				p.ApMax = 10 + p.Rank - 1;
				p.Ap = Math.Max(p.Ap, p.ApMax);
			}
		}

		/// <summary>Total exp needed to reach this rank.</summary>
		static int RankTotalExp(int rank)
		{
			int total = 0;
			for (int r = 1; r < rank; r++)
			{
				total += RankUpExp(r);
			}
			return total;
		}

		static void AddDiverExp(Diver d, int exp)
		{
			DiverMaster m = DM(d.MasterId);
			d.Exp += exp;
			d.Level = Math.Min(m.MaxLevel, 1 + d.Exp / 100);
		}

		static int Life(Diver d) { DiverMaster m = DM(d.MasterId); return m.Life + (d.Level - 1) * m.Life / 20 + d.LifePromote; }
		static int Attack(Diver d) { DiverMaster m = DM(d.MasterId); return m.Attack + (d.Level - 1) * m.Attack / 20 + d.AttackPromote; }
		static int Heal(Diver d) { DiverMaster m = DM(d.MasterId); return m.Heal + (d.Level - 1) * m.Heal / 20 + d.HealPromote; }

		static bool InParty(Player p, int inventoryId)
		{
			return inventoryId != 0 && (p.Parties.Any(x => x.Contains(inventoryId)) || p.Leaders.Contains(inventoryId));
		}

		static Diver Leader(Player p)
		{
			return p.Divers.FirstOrDefault(x => x.Id == p.Parties[0][0]) ?? p.Divers.FirstOrDefault();
		}

		static int TotalStars(Player p)
		{
			return p.Stages.Values.Sum(x => x.Stars);
		}

		// ---- shared JSON shapes -----------------------------------------------------------------

		static readonly object[] NoSkills = new object[0];

		static object OdSkills(Diver d)
		{
			return new[] { J("skill_id", d.MasterId, "skill_released", d.Level >= 5, "release_od", d.Overlap) };
		}

		/// <summary>
		/// One owned diver in every shape the replies use (user diver list, base/new diver data, element
		/// leaders, party search, DIVER_PARAM, and the camel-case ranking party entries).
		/// </summary>
		Dictionary<string, object> DiverJson(Diver d, int userId)
		{
			DiverMaster m = DM(d.MasterId);
			int life = Life(d), attack = Attack(d), heal = Heal(d);
			CustomSkill custom = m_players.Where(x => x.UserId == userId).SelectMany(x => x.CustomSkills).FirstOrDefault(x => x.Id == d.CustomSkillId);
			return J("id", d.Id, "user_id", userId, "diver_id", d.MasterId, "diver_level", d.Level, "diver_exp", d.Exp,
				"diver_life", life, "diver_attack", attack, "diver_heal", heal,
				"diver_skill_auto", 0, "diver_skill_auto_level", 0, "diver_skill", d.MasterId, "diver_skill_level", d.SkillLevel,
				"created_at", d.CreatedAt, "update_at", d.CreatedAt, "name", m.Name, "diver_name", m.Name,
				"category_id", 1, "diver_category_id", 1, "rarity", m.Rarity, "diver_rarity", m.Rarity, "cost", m.Cost, "diver_cost", m.Cost,
				"attribution", m.Attr, "diver_attribution", m.Attr, "diver_attribution_sub", -1, "diver_grow_type", 1,
				"skill_id", d.MasterId, "skill_id_auto", 0, "evolve", m.EvolveTo, "diver_evolve", m.EvolveTo > 0 ? 1 : 0, "diver_evolve_id", m.EvolveTo,
				"diver_evolve_cost", EvolveCost(m), "diver_evolve_card1", m.EvolveTo > 0 ? EvolveCard : 0, "diver_evolve_card2", 0, "diver_evolve_card3", 0, "diver_evolve_card4", 0, "diver_evolve_card5", 0,
				"diver_base_life", m.Life, "diver_base_attack", m.Attack, "diver_base_heal", m.Heal,
				"diver_max_level", m.MaxLevel, "diver_max_level_over", 0, "diver_max_level_over_limit", m.MaxLevel,
				"diver_overlap_reinforce_enable_flag", true, "diver_overlap_reinforce_rate_up_flag", false,
				"diver_overlap_reinforce_count", d.Overlap, "diver_overlap_reinforce_card_ids", new[] { d.MasterId }, "diver_overlap_reinforce_limit_count", 10,
				"diver_life_promote", d.LifePromote, "diver_attack_promote", d.AttackPromote, "diver_heal_promote", d.HealPromote,
				"diver_param_promote_count", d.PromoteCount, "diver_param_promote_reset_count", d.PromoteResetCount,
				"param_promote_limit_count", PromoteLimit, "param_promote_reset_cost", PromoteResetCost, "param_promote_grade", 0,
				"param_promote_evolve_flag", 0, "param_promote_evolve_id", 0, "sell_flag", 1, "evolve_num", 0, "evolve_num_status", 0,
				"custom_od_skill_release_count", m.CustomOd, "overdiveSkill", OdSkills(d),
				"customOverdiveSkill", J("skill_id", custom == null ? 0 : custom.SkillId, "skill_released", m.CustomOd > 0 && d.Overlap >= m.CustomOd),
				"diverId", d.MasterId, "diverName", m.Name, "diverLevel", d.Level, "diverSkillLevel", d.SkillLevel,
				"diverLife", life, "diverAttack", attack, "diverHeal", heal, "diverOverdiveCount", d.Overlap);
		}

		/// <summary>An empty party slot in the shapes whose parsers need an object.</summary>
		static Dictionary<string, object> EmptyDiver()
		{
			return J("id", 0, "diver_id", 0, "diver_level", 0, "diver_life", 0, "diver_attack", 0, "diver_heal", 0, "diverId", 0, "diverLevel", 0,
				"overdiveSkill", NoSkills, "customOverdiveSkill", J());
		}

		Dictionary<string, object> Slot(Player p, int inventoryId)
		{
			Diver d = p.Divers.FirstOrDefault(x => x.Id == inventoryId);
			return d == null ? EmptyDiver() : DiverJson(d, p.UserId);
		}

		/// <summary>A diver master entry (reward and exchange diver_info).</summary>
		static Dictionary<string, object> DiverMasterJson(int masterId)
		{
			DiverMaster m = DM(masterId) ?? DiverMasters[0];
			return J("id", m.Id, "category_id", 1, "name", m.Name, "rarity", m.Rarity, "cost", m.Cost, "grow_type", 1, "attribution", m.Attr,
				"base_life", m.Life, "base_attack", m.Attack, "base_heal", m.Heal, "max_level", m.MaxLevel, "diver_skill_level", 1, "diver_overdive", 0,
				"diver_param_promote_atk", 0, "diver_param_promote_life", 0, "diver_param_promote_heal", 0, "custom_od_skill_release_count", 0,
				"overdiveSkill", NoSkills, "customOverdiveSkill", J());
		}

		static Dictionary<string, object> ItemMasterJson(int itemId)
		{
			object[] m = ItemMasters.FirstOrDefault(x => (int)x[0] == itemId) ?? ItemMasters[0];
			return J("id", m[0], "item_name", m[1], "item_type", m[2], "item_effect", m[3], "item_icon", m[0], "item_description", m[1]);
		}

		static object TitleCount(Player p)
		{
			return J("Eighteen", 0, "AttributionRed", 0, "AttributionBlue", 0, "AttributionGreen", 0, "AttributionLight", 0, "AttributionPurple", 0);
		}

		static object GradePoints(Player p)
		{
			return new[] { J("season_id", 2, "grade_point", p.Rank * 10, "grade_level", 1, "grade_rank", 1, "season_name", "Season 1", "updated_at", p.CreatedAt) };
		}

		/// <summary>Another player as the friend, search, cooperator and invite replies show them.</summary>
		Dictionary<string, object> UserCard(Player o, FriendLink link)
		{
			Diver d = Leader(o);
			DiverMaster m = DM(d.MasterId);
			return J("friend_list_id", link == null ? 0 : link.Id, "friend_user_id", o.UserId, "user_id", o.UserId,
				"friend_fb_id", o.FacebookId ?? "", "fb_id", o.FacebookId ?? "", "user_name", o.Name, "user_rank", o.Rank, "user_exp", o.Exp,
				"user_stage_clear", o.StageClear, "stage_clear", o.StageClear, "last_login_at", o.LastLoginAt, "last_play_at", o.LastPlayAt,
				"diver_inventory_id", d.Id, "diver_id", d.MasterId, "diver_attribution", m.Attr, "diver_cost", m.Cost, "diver_rarity", m.Rarity,
				"diver_name", m.Name, "diver_level", d.Level, "diver_exp", d.Exp, "diver_attack", Attack(d), "diver_life", Life(d), "diver_heal", Heal(d),
				"diver_skill_level", d.SkillLevel, "diver_attack_promote", d.AttackPromote, "diver_life_promote", d.LifePromote, "diver_heal_promote", d.HealPromote,
				"diver_overlap_reinforce_count", d.Overlap, "diver_param_promote_count", d.PromoteCount, "diver_param_promote_reset_count", d.PromoteResetCount,
				"cooperate_reward_point_owner", link != null && link.Accepted ? 20 : 10, "cooperate_reward_point", 10,
				"friend_list_created_at", link == null ? 0 : link.CreatedAt, "total_stars", TotalStars(o), "grade_level", 1, "goddess_id", o.GoddessInUse,
				"gradePointList", GradePoints(o), "master_title_count", TitleCount(o), "custom_od_skill_release_count", 0,
				"overdiveSkill", OdSkills(d), "customOverdiveSkill", J());
		}

		/// <summary>USER_DATA of the profile and ranking searches.</summary>
		static object UserData(Player o)
		{
			return J("user_id", o.UserId, "user_name", o.Name, "rank", o.Rank, "user_rank", o.Rank, "total_stars", TotalStars(o), "grade_level", 1,
				"goddess_id", o.GoddessInUse, "gradePointList", GradePoints(o), "master_title_count", TitleCount(o));
		}

		object Leaders(Player o)
		{
			return J("diver0", Slot(o, o.Leaders[0]), "diver1", Slot(o, o.Leaders[1]), "diver2", Slot(o, o.Leaders[2]), "diver3", Slot(o, o.Leaders[3]),
				"diver4", Slot(o, o.Leaders[4]), "diverIverdiveTotalCount", 0,
				"diver_inventory_id_0", o.Leaders[0], "diver_inventory_id_1", o.Leaders[1], "diver_inventory_id_2", o.Leaders[2],
				"diver_inventory_id_3", o.Leaders[3], "diver_inventory_id_4", o.Leaders[4]);
		}

		/// <summary>A party numbered diver1..diver5 (ranking shapes); slot 5 is empty.</summary>
		object RankParty(Player o)
		{
			int[] party = o.Parties[0];
			return J("user_name", o.Name, "user_rank", o.Rank, "user_grade_level", 1, "goddess_id", o.GoddessInUse,
				"party_info", J("diver1", Slot(o, party[0]), "diver2", Slot(o, party[1]), "diver3", Slot(o, party[2]), "diver4", Slot(o, party[3]), "diver5", null));
		}

		object UserProfileData(Player p)
		{
			return J("user_id", p.UserId, "user_name", p.Name, "ap", p.Ap, "ap_max", p.ApMax, "ap_recovery_at", p.ApRecoveryAt,
				"ap_recovery_interval", (double)ApIntervalSec, "diver_inventory_max", p.DiverMax);
		}

		static object Currencies(Player p)
		{
			return new[]
			{
				J("currency_id", 1, "currency_amount", p.FreeGems, "currency_balance", p.FreeGems),
				J("currency_id", 2, "currency_amount", 0, "currency_balance", 0),
				J("currency_id", 3, "currency_amount", p.PaidGems, "currency_balance", p.PaidGems),
			};
		}

		static object EventData(bool on = false, int amount = 0)
		{
			return J("event_on", on, "enable_data", 0, "disable_data", 0, "enable_time", 0, "disable_time", 0, "effective_amount", amount);
		}

		static object SetEffect()
		{
			return J("set_diver_ids", new[] { 1 }, "set_effect_values", new[] { 10 });
		}
	}
}
