// The game-server stand-in's account paths: config, session, profile, divers, parties, items,
// presents, shop, gacha, friends, invitations, transfer, serial codes, goddesses. Path parameters
// follow "{sid}@{token}" in the order the comment of each route gives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Servers
{
	public partial class GameServer
	{
		const int PromoteLimit = 10, PromoteResetCost = 5, DiverMaxLimit = 300, FriendRequestLimit = 20;
		/// <summary>The training diver, the material that the diver table's evolve_card names for each evolve.</summary>
		const int EvolveCard = 10;

		static int EvolveCost(DiverMaster m)
		{
			return 1000 * (m.Rarity + 1);
		}

		void AddRoutes()
		{
			AddUserRoutes();
			AddGameRoutes();
		}

		void AddUserRoutes()
		{
			// ---- no session ----
			// /config/{device}/{lang}/{market}/{appVersion}/{isNew}
			On("GET", "/config/", false, c => Reply(c, ResultOk, "GAME_CONFIG", GameConfig(), "CLIENT_PATCH_FILES", new[]
			{
				J("client_version", c.Int(3), "patch_file_order_no", 1, "patch_download_url", BaseUrl + PatchPath + c.Int(3) + "/patch_001.zip", "tutorial_flag", 1),
			}));
			On("GET", "/maintenance/", false, c => Reply(c, ResultOk, "MAINTENANCE", 0, "MAINTENANCE_FLAG", 0, "MESSAGE", ""));
			// /event/banner/get/list/{device}/{lang}
			On("GET", "/event/banner/get/list/", false, c => Reply(c, ResultOk, "BANNER_LISTS", new[] { Banner(1, "banner/home_01.png") },
				"FRIEND_INVITE_SCENE_BANNER_LISTS", new[] { Banner(2, "banner/invite_01.png") }));
			// /session/create/{device}/{lang}/{market}/{uuid}/{push}: the same uuid keeps its account.
			On("POST", "/session/create/", false, c =>
			{
				string uuid = c.Arg(3);
				Player p;
				if (string.IsNullOrEmpty(uuid))
				{
					return Err(c, ResultError);
				}
				if (!m_devices.TryGetValue(uuid, out p))
				{
					m_devices[uuid] = p = NewPlayer("");
					m_links.Add(new FriendLink { Id = m_nextId++, From = Other(0).UserId, To = p.UserId, CreatedAt = Now });
					m_links.Add(new FriendLink { Id = m_nextId++, From = Other(1).UserId, To = p.UserId, Accepted = true, CreatedAt = Now });
				}
				Session s = NewSession(p);
				return Ok(c, "SESSION_ID", s.Id, "SESSION_DATA", J("user_id", p.UserId, "session_id", s.Id));
			});
			// /accessToken/create/{sid}
			On("POST", "/accessToken/create/", false, c =>
			{
				Session s;
				if (!m_sessions.TryGetValue(c.Arg(0), out s))
				{
					return Err(c, ResultBadSession);
				}
				s.Token = NewToken();
				return Ok(c, "ACCESS_TOKEN_DATA", J("session_id", s.Id, "access_token", s.Token));
			});
			// /log/client/score/ (form fields of the score log; no session in the path)
			On("POST", "/log/client/score/", false, c => Ok(c));
			// zero invite server
			On("GET", "/invite/apps/", false, c =>
			{
				if (c.Path.EndsWith("/invite_location_url"))
				{
					return Zero(c, "invite_location_url", BaseUrl + "/invite/location");
				}
				// /invite/apps/{game}/appusers/{prefix+userId}/invite_url?space_id=&invite_code=
				return Zero(c, "invite_url", BaseUrl + "/invite/" + c.Request.Query["invite_code"] + "?space=" + c.Request.Query["space_id"]);
			});
			On("POST", "/invite/apps/", false, c => Zero(c));

			// ---- profile ----
			Get("/user/profile/summaryInfo/", c => Ok(c, "NOTICE_UPDATE_TIME", c.P.CreatedAt,
				"FRIEND_REQUEST_COUNT", m_links.Count(x => !x.Accepted && x.To == c.P.UserId), "PRESENT_BOX_COUNT", PresentCount(c.P),
				"COMPLETED_NORMAL_MISSION_COUNT", Missions(c.P).Count(x => x.Type == 0 && x.Done && !c.P.MissionsReceived.Contains(x.Key)),
				"COMPLETED_DAILY_MISSION_COUNT", Missions(c.P).Count(x => x.Type == 1 && x.Done && !c.P.MissionsReceived.Contains(x.Key)),
				"COMPLETED_TERM_MISSION_COUNT", Missions(c.P).Count(x => x.Type == 2 && x.Done && !c.P.MissionsReceived.Contains(x.Key)), "EXCHANGE_POINT_SALE_FLAG", 0,
				"SPECIAL_STAGE_TERM", new[] { 1, 2, 3 }, "SPECIAL_STAGE_WEEK", new[] { 1 }, "SPECIAL_STAGE_SUBSTORY", new[] { 1 },
				"GACHA_NOTICE_LIST", None, "GACHA_OPEN_LIST", new[] { J("gacha_master_id", 2, "status", 1, "url", Image("banner/gacha_02.png"), "closed_at", Now + Day * 30) }));
			Get("/user/profile/playerInfo/", c => Ok(c, "USER_ID", c.P.UserId, "RANK", c.P.Rank, "EXP", c.P.Exp, "GEM", c.P.Gems,
				"POINT", c.P.GachaPoints, "COIN", c.P.Coins, "DIVER_INVENTORY_MAX", c.P.DiverMax, "GODDESS_INVENTORY_MAX", 10,
				"GODDESS_COUNT", c.P.Goddesses.Count, "EXCHANGE_POINT_BALANCE", c.P.ExchangePoints, "EXCHANGE_POINT_SALE_FLAG", 0));
			// GET /user/profile/search/{sid@tok}/{userId,userId,...}: friend search; POST .../{userId}: one profile.
			Get("/user/profile/search/", c =>
			{
				List<Player> found = c.Ints(0).Select(PlayerOf).Where(x => x != null && x != c.P).ToList();
				if (found.Count == 0)
				{
					return Err(c, -9011);
				}
				return Ok(c, "SEARCH_COUNT", found.Count, "SEARCH_USER_LIST", found.Select(x => UserCard(x, null)).ToList());
			});
			Post("/user/profile/search/", c =>
			{
				Player o = PlayerOf(c.Int(0));
				if (o == null)
				{
					return Err(c, -9011);
				}
				return Ok(c, "USER_DATA", UserData(o), "USER_PARTY_DATA", J("diver0", Slot(o, o.Parties[0][0]), "diver1", Slot(o, o.Parties[0][1]),
					"diver2", Slot(o, o.Parties[0][2]), "diver3", Slot(o, o.Parties[0][3])), "USER_ATTRIBUTE_LEADER", Leaders(o), "IS_FRIEND_POSSIBLE", FriendPossible(c.P, o));
			});
			// (Enc) /user/profile/search/inviteCode/{sid@tok}/{code}
			Post("/user/profile/search/inviteCode/", c =>
			{
				Player o = m_players.FirstOrDefault(x => x.InviteCode == c.Arg(0));
				if (o == null || o == c.P)
				{
					return Err(c, -1342);
				}
				return Ok(c, "SEARCH_COUNT", 1, "SEARCH_USER_DATA", UserCard(o, null));
			});
			// (Enc) /user/profile/update/userName/{sid@tok}/{name}
			Post("/user/profile/update/userName/", c =>
			{
				string name = c.Arg(0).Trim();
				if (name.Length == 0 || name.Length > 12)
				{
					return Err(c, -9005);
				}
				c.P.Name = name;
				return Ok(c);
			});
			// /user/profile/update/userRank/{sid@tok}/{rank} (debug option)
			Post("/user/profile/update/userRank/", c =>
			{
				c.P.Rank = Math.Max(1, c.Int(0));
				c.P.Exp = Math.Max(c.P.Exp, RankTotalExp(c.P.Rank));
				return Ok(c);
			});
			Get("/user/profile/", c => Ok(c, "USER_PROFILE", Profile(c.P)));
			Post("/user/ap/update/", c => Ok(c, "AP", c.P.Ap, "AP_MAX", c.P.ApMax, "AP_RECOVERY_AT", c.P.ApRecoveryAt));
			Post("/game/tutorial/update/", c => { c.P.TutorialFlag = 1; return Ok(c); });
			// /user/facebook/login/{sid@tok}/{facebookId}
			Post("/user/facebook/login/", c => { c.P.FacebookId = c.Arg(0); return Ok(c); });
			Post("/user/facebook/logout/", c => { c.P.FacebookId = null; return Ok(c); });
			// /user/login/{sid@tok}: counts login days (consecutive and total) and gives the day's bonus, and a total days' bonus on its day, into the present box.
			Post("/user/login/", c =>
			{
				Player p = c.P;
				long day = Now / Day;
				if (day != p.LastLoginDay)
				{
					// after the cycle's last day the streak starts the cycle again
					p.LoginCons = day == p.LastLoginDay + 1 ? p.LoginCons % LoginBonusDays.Length + 1 : 1;
					p.LoginAccu++;
					p.LastLoginDay = day;
					// a daily draw's count starts again
					Gachas.Where(g => g[5] > 0).ToList().ForEach(g => p.GachaPlays.Remove(g[0]));
					object[] bonus = LoginBonus(p.LoginCons - 1);
					AddPresent(p, (int)bonus[0], (int)bonus[1], (int)bonus[2], "Login bonus day " + p.LoginCons);
					foreach (int[] t in LoginBonusTotals.Where(t => t[0] == p.LoginAccu))
					{
						AddPresent(p, t[1], t[2], t[3], "Total login bonus " + t[0] + " days");
					}
				}
				p.LastLoginAt = Now;
				return Ok(c, "LOGIN_COUNT", J("cons", p.LoginCons, "accu", p.LoginAccu),
					"COOPERATE_INFO", J("cooperate_friend", 0, "cooperate_guest", 0, "cooperate_reward_point", 0),
					"IS_SEASON_CHANGED", 0, "CURRENT_SEASON_GRADE_CHANGE_DATA", null, "RANKING_STAGE_PARTICIPATE_LIST_DATA", None);
			});
			// consecutive days (login_type 1); the total days (login_type 2).
			Get("/user/loginbonus/list/", c => Ok(c, "GAME_DATA", J("gameDataLoginBonusItem", Enumerable.Range(0, LoginBonusDays.Length).Select(i =>
			{
				object[] b = LoginBonus(i);
				return J("login_type", 1, "login_day", i + 1, "reward_category", b[0], "reward_item_id", b[1], "reward_item_amount", b[2], "reward_item_icon", b[1],
					"subject", "Day " + (i + 1), "message", "Login bonus day " + (i + 1));
			}).Concat(LoginBonusTotals.Select(t => J("login_type", 2, "login_day", t[0], "reward_category", t[1], "reward_item_id", t[2], "reward_item_amount", t[3],
				"reward_item_icon", t[2], "subject", t[0] + " days", "message", "Total login bonus"))).ToList())));
			// game data: the item masters and the grade seasons.
			Get("/gamedata/item/list/", c => Ok(c, "GAME_DATA", J("gameDataItem", ItemMasters.Select(m => J("id", m[0], "item_name", m[1], "item_description", m[1] + ".",
				"item_icon", m[0], "item_effect", m[3])).ToList())));
			Get("/gamedata/gradeseason/list/", c => Ok(c, "GAME_DATA", J("gameDataGradeSeason", new[] { J("season_id", 1, "season_name", "Season 1",
				"season_start_at", c.P.CreatedAt - Day, "season_end_at", Now + Day * 30, "change_base_season_id", 0) })));
			Get("/event/mq/get/list/", c => Ok(c, "MQ_NOTICE_LISTS", None));

			// ---- divers ----
			Get("/user/diver/list/", c => Ok(c, "USER_DIVER_LIST", c.P.Divers.Select(d => DiverJson(d, c.P.UserId)).ToList(),
				"USER_CUSTOM_SKILL_LIST", c.P.CustomSkills.Where(s => !c.P.Divers.Any(d => d.CustomSkillId == s.Id)).Select(CustomSkillJson).ToList()));
			Get("/user/diver/history/list/", c => Ok(c, "ACQUIRE_DIVER_IDS", c.P.DiverHistory.OrderBy(x => x).ToList()));
			// /user/diver/add/{sid@tok}/{masterId}[/{level}] (debug option)
			Post("/user/diver/add/", c =>
			{
				if (DM(c.Int(0)) == null || c.P.Divers.Count >= c.P.DiverMax)
				{
					return Err(c, ResultError);
				}
				Diver d = AddDiver(c.P, c.Int(0), c.Args.Length > 1 ? c.Int(1) : 1);
				return Ok(c, "ADDED_DIVER_DATA", J("diver_inventory_id", d.Id));
			});
			// /user/diver/sell/{sid@tok}/{inventoryIds}[/{customSkillIds}]: refuses divers in a party or leader slot; a diver gives
			// SellCoin a level and 10 exchange points a rarity step (the exchange_point of the client's diver data).
			Post("/user/diver/sell/", c =>
			{
				List<Diver> divers = c.Ints(0).Select(id => c.P.Divers.FirstOrDefault(x => x.Id == id)).ToList();
				List<CustomSkill> skills = c.Ints(1).Select(id => c.P.CustomSkills.FirstOrDefault(x => x.Id == id)).ToList();
				if (divers.Count + skills.Count == 0 || divers.Any(x => x == null || InParty(c.P, x.Id)) || skills.Any(x => x == null))
				{
					return Err(c, ResultError);
				}
				foreach (Diver d in divers)
				{
					c.P.Coins += DM(d.MasterId).SellCoin * d.Level;
					c.P.ExchangePoints += 10 * (DM(d.MasterId).Rarity + 1);
					c.P.Divers.Remove(d);
				}
				foreach (CustomSkill s in skills)
				{
					c.P.Coins += 100;
					c.P.ExchangePoints += 10;
					c.P.CustomSkills.Remove(s);
					c.P.Divers.Where(x => x.CustomSkillId == s.Id).ToList().ForEach(x => x.CustomSkillId = 0);
				}
				return Ok(c, "DIVER_SELL_AMOUNT", divers.Count + skills.Count, "EXCHANGE_POINT_BALANCE", c.P.ExchangePoints, "GAME_COIN_BALANCE", c.P.Coins);
			});
			// /diver/reinforce/{sid@tok}/{baseId}/{materialIds}: each material gives 100 exp per level (double for the same master); 100 coins a material.
			Post("/diver/reinforce/", c => Reinforce(c, false));
			// /diver/reinforce/parameter/{sid@tok}/{baseId}/{materialIds}: each material adds 1 to life, attack and heal promote, up to PromoteLimit times.
			Post("/diver/reinforce/parameter/", c => Reinforce(c, true));
			// /diver/reinforce/parameter/reset/{sid@tok}/{baseId}: clears the promotes for PromoteResetCost gems.
			Post("/diver/reinforce/parameter/reset/", c =>
			{
				Diver d = c.P.Divers.FirstOrDefault(x => x.Id == c.Int(0));
				if (d == null || d.PromoteCount == 0)
				{
					return Err(c, ResultError);
				}
				if (!SpendGems(c.P, PromoteResetCost))
				{
					return Err(c, ResultShortOfPoints);
				}
				d.LifePromote = d.AttackPromote = d.HealPromote = d.PromoteCount = 0;
				d.PromoteResetCount++;
				return Ok(c, "BASE_DIVER_DATA", DiverJson(d, c.P.UserId), "GEM_BALANCE", c.P.Gems, "GEM_BALANCE_LISTS", new[]
				{
					J("currency_id", 1, "currency_balance", c.P.FreeGems), J("currency_id", 3, "currency_balance", c.P.PaidGems),
				});
			});
			// /diver/evolve/{sid@tok}/{baseId}/{materialIds}; /diver/evolve/parameter/ the same, keeping the level.
			Post("/diver/evolve/", c => Evolve(c, false));
			Post("/diver/evolve/parameter/", c => Evolve(c, true));
			// /user/diver/odskill/custom/set/{sid@tok}/{inventoryId}/{customSkillId}: 0 takes the skill off.
			Post("/user/diver/odskill/custom/set/", c =>
			{
				Diver d = c.P.Divers.FirstOrDefault(x => x.Id == c.Int(0));
				CustomSkill s = c.P.CustomSkills.FirstOrDefault(x => x.Id == c.Int(1));
				if (d == null || (s == null && c.Int(1) != 0))
				{
					return Err(c, ResultError);
				}
				c.P.Divers.Where(x => s != null && x.CustomSkillId == s.Id).ToList().ForEach(x => x.CustomSkillId = 0);
				d.CustomSkillId = s == null ? 0 : s.Id;
				return Ok(c, "USED_SKILL_INVENTORY_DATA", J("id", d.CustomSkillId, "skill_id", s == null ? 0 : s.SkillId));
			});

			// ---- parties, leaders ----
			Get("/user/party/list/", c => Ok(c, "USER_PARTY_LIST", J(Enumerable.Range(0, 5).SelectMany(i => new object[] { "party" + i, new[]
			{
				J("party_id", i + 1, "party_no", i, "party_name", "Party " + (i + 1), "diver_inven_id_0", c.P.Parties[i][0], "diver_inven_id_1", c.P.Parties[i][1],
					"diver_inven_id_2", c.P.Parties[i][2], "diver_inven_id_3", c.P.Parties[i][3], "party_play_count", 0, "created_at", c.P.CreatedAt),
			} }).ToArray())));
			// /user/party/list/search/{sid@tok}/{userId}: another player's first party.
			Get("/user/party/list/search/", c =>
			{
				Player o = PlayerOf(c.Int(0));
				if (o == null)
				{
					return Err(c, -9011);
				}
				return Ok(c, "SEARCH_USER_PARTY_DATA", J("diver0", Slot(o, o.Parties[0][0]), "diver1", Slot(o, o.Parties[0][1]),
					"diver2", Slot(o, o.Parties[0][2]), "diver3", Slot(o, o.Parties[0][3])));
			});
			// /user/party/member/update/{sid@tok}/{partyNo}/{id0,id1,id2,id3}[/{partyNo}/{ids}...]: slot 0 must hold a diver, no diver twice in a party.
			Post("/user/party/member/update/", c =>
			{
				List<KeyValuePair<int, int[]>> updates = new List<KeyValuePair<int, int[]>>();
				for (int i = 0; i + 1 < c.Args.Length; i += 2)
				{
					List<int> ids = c.Ints(i + 1);
					int no = c.Int(i);
					if (no < 0 || no >= 5 || ids.Count != 4 || ids[0] == 0 || ids.Any(x => x != 0 && c.P.Divers.All(d => d.Id != x))
						|| ids.Where(x => x != 0).Distinct().Count() != ids.Count(x => x != 0))
					{
						return Err(c, ResultError);
					}
					updates.Add(new KeyValuePair<int, int[]>(no, ids.ToArray()));
				}
				if (updates.Count == 0)
				{
					return Err(c, ResultError);
				}
				updates.ForEach(u => c.P.Parties[u.Key] = u.Value);
				return Ok(c);
			});
			On("GET", "/user/attributeleader/get/", true, c => Ok(c, "USER_ATTRIBUTE_LEADER", Leaders(c.P)));
			// /user/attributeleader/search/{sid@tok}/{userId}
			On("GET", "/user/attributeleader/search/", true, c =>
			{
				Player o = PlayerOf(c.Int(0));
				return o == null ? Err(c, -9011) : Ok(c, "USER_ATTRIBUTE_LEADER", Leaders(o));
			});
			// /user/attributeleader/update/{sid@tok}/{id0}/{id1}/{id2}/{id3}/{id4}: one owned diver per element slot.
			On("GET", "/user/attributeleader/update/", true, c =>
			{
				int[] ids = Enumerable.Range(0, 5).Select(c.Int).ToArray();
				if (ids.Any(x => c.P.Divers.All(d => d.Id != x)))
				{
					return Err(c, ResultError);
				}
				Array.Copy(ids, c.P.Leaders, 5);
				return Ok(c);
			});

			// ---- goddesses ----
			Get("/user/goddess/list/", c => Ok(c, "GODDESS_INVENTORY_LIST", c.P.Goddesses.OrderBy(x => x).Select(g =>
				J("id", g, "user_id", c.P.UserId, "area_id", g, "goddess_id", g, "use_flag", g == c.P.GoddessInUse ? 1 : 0)).ToList()));
			Get("/user/goddess/piece/list/", c => Ok(c, "GODDESS_PIECE_INVENTORY_LIST", new[] { 1, 2 }.Select(a =>
			{
				// two pieces a stage of the area cleared; the sixth completes the goddess (GoddessPieces)
				int n = GoddessPieces(c.P, a);
				return J("id", a, "area_id", a, "goddess_id", a, "piece1_count", n > 0 ? 1 : 0, "piece2_count", n > 1 ? 1 : 0, "piece3_count", n > 2 ? 1 : 0,
					"piece4_count", n > 3 ? 1 : 0, "piece5_count", n > 4 ? 1 : 0, "piece6_count", n > 5 ? 1 : 0, "piece_complete_count", c.P.Goddesses.Contains(a) ? 1 : 0);
			}).ToList()));
			// /user/goddess/use/{sid@tok}/{goddessInventoryId}/{flag}
			Post("/user/goddess/use/", c =>
			{
				if (!c.P.Goddesses.Contains(c.Int(0)))
				{
					return Err(c, ResultError);
				}
				c.P.GoddessInUse = c.Int(0);
				return Ok(c);
			});

			// ---- items ----
			Get("/user/item/list/", c => Ok(c, "ITEM_INVENTORY_LIST", c.P.Items.Where(x => x.Amount > 0).Select(it =>
			{
				object[] m = ItemMasters.First(x => (int)x[0] == it.ItemId);
				return J("id", it.Id, "user_id", c.P.UserId, "item_id", it.ItemId, "item_name", m[1], "item_type", m[2], "item_effect", m[3], "item_amount", it.Amount);
			}).ToList()));
			// /user/item/use/{sid@tok}/{inventoryId}/{count}[/...]: an AP recovery item refills AP.
			Post("/user/item/use/", c =>
			{
				Item it = c.P.Items.FirstOrDefault(x => x.Id == c.Int(0));
				int count = Math.Max(1, c.Int(1));
				if (it == null || it.Amount < count)
				{
					return Err(c, ResultError);
				}
				it.Amount -= count;
				if (it.ItemId == 1)
				{
					c.P.Ap = Math.Max(c.P.Ap, c.P.ApMax);
					c.P.ApRecoveryAt = Now;
				}
				return Ok(c, "USER_PROFILE_DATA", UserProfileData(c.P), "USER_CURRENCY_LIST", Currencies(c.P), "ITEM_AMOUNT", it.Amount, "AP", c.P.Ap, "AP_MAX", c.P.ApMax, "AP_RECOVERY_AT", c.P.ApRecoveryAt);
			});

			// ---- presents ----
			Get("/user/presentbox/list/", c => Ok(c, "PRESENT_BOX_LIST", c.P.Presents.Select(x => PresentJson(c.P, x)).ToList(), "PRESENT_COUNT", PresentCount(c.P)));
			// /user/presentbox/acquire/{sid@tok}/{presentId}
			Post("/user/presentbox/acquire/", c =>
			{
				Present x = c.P.Presents.FirstOrDefault(pr => pr.Id == c.Long(0));
				if (x == null || (x.Category == CatDiver && c.P.Divers.Count >= c.P.DiverMax))
				{
					return Err(c, ResultError);
				}
				Acquire(c.P, x);
				return Ok(c);
			});
			Post("/user/presentbox/acquire/multiple/all/", c => AcquireAll(c, x => true));
			Post("/user/presentbox/acquire/multiple/item/", c => AcquireAll(c, x => x.Category != CatDiver && x.Category != CatItem));

			// ---- shop ----
			// the stage key is sold from its stage (unlock_key_shop_item_id), not in the shop's list
			Post("/game/shop/list/get/", c => Ok(c, "SHOP_ITEM_LIST", ShopItems.Where(s => s[1] != KeyItemId).Select(s =>
			{
				object[] m = ItemMasters.First(x => (int)x[0] == s[1]);
				Item held = c.P.Items.FirstOrDefault(x => x.ItemId == s[1]);
				return J("id", s[0], "item_id", s[1], "item_icon", s[1], "item_price", s[2], "item_name_display", m[1], "item_price_display", s[2],
					"item_amount", s[3], "item_immediately_flag", s[0] < 100 ? 1 : 0, "sell_flag", 1, "shop_display_flag", 1, "item_order", s[0], "purchase_limit", s[4],
					"item_amount_hold", held == null ? 0 : held.Amount, "label_text", "", "label_text_unit", "");
			}).ToList()));
			// /game/shop/purchase/{sid@tok}/{kind}[/...]: 1 AP refill, 2 diver slots, 3 continue, 5 skill charge, 6 skill charge all,
			// 10 AP recovery timer reset with one AP, else a shop item id of the list.
			Post("/game/shop/purchase/", Purchase);

			// ---- point exchange ----
			Post("/game/pointexchange/get/list/", c => Ok(c, "POINT_BALANCE", c.P.ExchangePoints, "POINT_EXCHANGE_ITEM_LIST", ExchangeList(c.P)));
			// /game/pointexchange/purchase/{sid@tok}/{shopItemId}/{count}/{price}: spends exchange points; the goods go to the present box.
			Post("/game/pointexchange/purchase/", c =>
			{
				int[] x = ExchangeItems.FirstOrDefault(e => e[0] == c.Int(0));
				int count = c.Int(1), bought;
				c.P.ShopBought.TryGetValue(-c.Int(0), out bought);
				if (x == null || count < 1 || c.Int(2) != x[4] || (x[5] > 0 && bought + count > x[5]))
				{
					return Err(c, ResultError, "ERROR_MESSAGE", "This item cannot be exchanged.");
				}
				if (c.P.ExchangePoints < x[4] * count)
				{
					return Err(c, ResultShortOfPoints, "ERROR_MESSAGE", "Not enough points.");
				}
				c.P.ExchangePoints -= x[4] * count;
				c.P.ShopBought[-x[0]] = bought + count;
				for (int i = 0; i < count; i++)
				{
					AddPresent(c.P, x[1], x[2], x[3], "Point exchange");
				}
				return Ok(c, "POINT_EXCHANGE_ITEM_LIST_AFTER", ExchangeList(c.P), "POINT_BALANCE_AFTER", c.P.ExchangePoints,
					"PURCHASED_ITEM", J("present_subject", "Point exchange", "present_message", "Point exchange", "present_item_category", x[1], "present_item_icon", x[2],
						"present_item_id", x[2], "present_item_level", 1, "present_item_amount", x[3], "present_game_gem", x[1] == CatGem ? x[3] : 0,
						"present_game_coin", x[1] == CatCoin ? x[3] : 0, "present_gacha_point", x[1] == CatGachaPoint ? x[3] : 0, "count", count));
			});

			// ---- gacha ----
			Get("/gacha/get/list/", c => Ok(c, "GACHA_POINT_BALANCE", c.P.GachaPoints, "GACHA_TICKET_AMOUNT", 0,
				"GACHA_NORMAL", GachaJson(c.P, Gachas[0]), "GACHA_RARE", GachaJson(c.P, Gachas[1]), "GACHA_NORMAL_EVENT", null, "GACHA_RARE_EVENT", null,
				"GACHA_LIST", Gachas.Select(g => GachaJson(c.P, g)).ToList()));
			// /gacha/play/{sid@tok}/{gachaId}/{count}
			Post("/gacha/play/", c =>
			{
				int[] g = Gachas.FirstOrDefault(x => x[0] == c.Int(0));
				int count = c.Int(1) >= 10 ? 10 : 1, price = count == 10 ? g == null ? 0 : g[4] : g == null ? 0 : g[3], played;
				c.P.GachaPlays.TryGetValue(c.Int(0), out played);
				if (g == null || c.Int(1) < 1 || c.P.Divers.Count + count > c.P.DiverMax)
				{
					return Err(c, ResultError);
				}
				// the tutorial draw is made once, before the tutorial ends
				if ((g[5] > 0 && played + count > g[5]) || (g[0] == TutorialGacha && c.P.TutorialFlag != 0))
				{
					return Err(c, -4103);
				}
				if (g[2] == 1 ? c.P.GachaPoints < price : g[2] == 2 && !SpendGems(c.P, price))
				{
					return Err(c, ResultShortOfPoints);
				}
				if (g[2] == 1)
				{
					c.P.GachaPoints -= price;
				}
				c.P.GachaPlays[g[0]] = played + 1;
				if (g[0] == TutorialGacha)
				{
					c.P.TutorialFlag = 1;
				}
				List<object> got = new List<object>();
				for (int i = 0; i < count; i++)
				{
					int[] pool = g[1] == 1 ? new[] { 1, 3, 5, 10 } : new[] { 2, 4, 6, 7, 8, 9 };
					int master = pool[m_random.Next(pool.Length)];
					bool isNew = !c.P.DiverHistory.Contains(master);
					Diver d = AddDiver(c.P, master, 1);
					got.Add(J("id", d.Id, "user_id", c.P.UserId, "diver_id", master, "diver_level", 1, "diver_skill_level", 1, "diver_overlap_reinforce_count", 0,
						"isNewDiver", isNew ? 1 : 0, "img_chb", Image("diver/"), "diver_life_promote", 0, "diver_attack_promote", 0, "diver_heal_promote", 0));
				}
				return Ok(c, "GET_DIVER_INFOS", got, "GACHA_TICKET_AMOUNT", 0, "GEM_AMOUNT", c.P.Gems, "MESSAGE_SPEAKER", 0, "MESSAGE", "",
					"step_max", StepMax(g), "step_current", StepMax(g) == 0 ? 0 : (played + 1) % StepMax(g));
			});

			// ---- friends ----
			Get("/friend/list/", c => Ok(c, FriendLists(c.P)));
			// /friend/request/create/{sid@tok}/{userId}
			Post("/friend/request/create/", c =>
			{
				Player o = PlayerOf(c.Int(0));
				if (o == null || o == c.P)
				{
					return Err(c, -9011);
				}
				// -9991 friends already, -3005 asked already, -3017 asked by the other; -3006 the own list full, -3018 the other's
				FriendLink l = LinkBetween(c.P, o);
				if (l != null)
				{
					return Err(c, l.Accepted ? -9991 : l.From == c.P.UserId ? -3005 : -3017);
				}
				if (Friends(c.P).Count() >= c.P.FriendMax || m_links.Count(x => !x.Accepted && x.From == c.P.UserId) >= FriendRequestLimit)
				{
					return Err(c, -3006);
				}
				if (Friends(o).Count() >= o.FriendMax)
				{
					return Err(c, -3018);
				}
				m_links.Add(new FriendLink { Id = m_nextId++, From = c.P.UserId, To = o.UserId, CreatedAt = Now });
				return Ok(c);
			});
			// /friend/request/accept/{sid@tok}/{friendListId}; decline likewise; delete takes a friend list id or a user id.
			Post("/friend/request/accept/", c =>
			{
				FriendLink l = Received(c.P, c.Int(0));
				if (l == null)
				{
					return Err(c, ResultError);
				}
				if (Friends(c.P).Count() >= c.P.FriendMax)
				{
					return Err(c, -3018);
				}
				l.Accepted = true;
				return Ok(c, "FRIEND_LIST_ACCEPTED", new[] { UserCard(PlayerOf(l.From), l) });
			});
			Post("/friend/request/decline/", c =>
			{
				FriendLink l = Received(c.P, c.Int(0));
				if (l == null)
				{
					return Err(c, ResultError);
				}
				m_links.Remove(l);
				return Ok(c);
			});
			Post("/friend/delete/", c =>
			{
				FriendLink l = Friends(c.P).FirstOrDefault(x => x.Id == c.Int(0)) ?? Friends(c.P).FirstOrDefault(x => x.From == c.Int(0) || x.To == c.Int(0));
				if (l == null)
				{
					return Err(c, ResultError);
				}
				m_links.Remove(l);
				return Ok(c);
			});
			// /friend/request/bulkacceptdecline/{sid@tok}/{acceptIds}/{declineIds} (friend list ids)
			Post("/friend/request/bulkacceptdecline/", c =>
			{
				List<object> acceptOk = new List<object>(), acceptNg = new List<object>(), declineOk = new List<object>(), declineNg = new List<object>();
				foreach (int id in c.Ints(0))
				{
					FriendLink l = Received(c.P, id);
					if (l != null && Friends(c.P).Count() < c.P.FriendMax)
					{
						l.Accepted = true;
						acceptOk.Add(J("user_id", l.From, "friend_list_id", id));
					}
					else
					{
						acceptNg.Add(J("error_code", l == null ? ResultError : -3018, "friend_list_id", id));
					}
				}
				foreach (int id in c.Ints(1))
				{
					FriendLink l = Received(c.P, id);
					if (l != null)
					{
						m_links.Remove(l);
						declineOk.Add(J("user_id", l.From, "friend_list_id", id));
					}
					else
					{
						declineNg.Add(J("error_code", ResultError, "friend_list_id", id));
					}
				}
				Dictionary<string, object> lists = FriendLists(c.P);
				lists["RESULT_DETAIL"] = J("accept_ok", acceptOk, "accept_ng", acceptNg, "decline_ok", declineOk, "decline_ng", declineNg);
				return Ok(c, lists);
			});
			// /game/coop/list/{sid@tok}[/{stageId}]: friends and other players whose leader can help.
			Post("/game/coop/list/", c => Ok(c,
				"COOPERATOR_LIST_FRIEND", Friends(c.P).Select(l => UserCard(PlayerOf(l.From == c.P.UserId ? l.To : l.From), l)).ToList(),
				"COOPERATOR_LIST_GUEST", m_players.Take(3).Where(o => o != c.P && LinkBetween(c.P, o) == null).Select(o => UserCard(o, null)).ToList()));

			// ---- invitations ----
			Get("/user/invitation/list/", c => Ok(c, "INVITE_MASTER_DATA", J("id", 1, "invite_start_at", c.P.CreatedAt - Day, "invite_end_at", Now + Day * 30,
				"condition_rank_invite", 1, "condition_clear_stage_id_invite", 0, "condition_limit_invite_count_invite", 10, "condition_clear_stage_id_invited", 0,
				"condition_limit_invite_count_invited", 1, "banner_url_to", Image("banner/invite_to.png"), "banner_url_from", Image("banner/invite_from.png")),
				"INVITE_REWARD_FOR_INVITED_USER", new[] { InviteReward(CatGem, 0, 10) }, "INVITE_REWARD_FOR_INVITE_USER", new[] { InviteReward(CatGem, 0, 5) }));
			Get("/user/invitation/count/", c =>
			{
				int n = m_players.Count(x => x.InvitedBy == c.P.InviteCode);
				return Ok(c, "INVITE_COUNT_DATA", J("invite_master_id", 1, "invite_count", n, "invite_count_accu", n));
			});
			// (Enc) /user/invitation/regist/{sid@tok}/{inviteCode}: once per account, never one's own code; both get a present.
			Post("/user/invitation/regist/", c =>
			{
				Player o = m_players.FirstOrDefault(x => x.InviteCode == c.Arg(0));
				if (c.P.InvitedBy != null)
				{
					return Err(c, -1331);
				}
				if (o == null || o == c.P)
				{
					return Err(c, -1332);
				}
				c.P.InvitedBy = o.InviteCode;
				AddPresent(c.P, CatGem, 0, 10, "Invitation");
				AddPresent(o, CatGem, 0, 5, "Invitation");
				return Ok(c, "REWARD_DATA", new[] { J("invite_master_id", 1, "invite_type", 2, "item_category", CatGem, "item_id", 0, "item_level", 0,
					"item_amount", 10, "game_gem", 10, "game_coin", 0, "game_pcoin", 0) }, "USER_DATA", J("user_id", o.UserId));
			});

			// ---- transfer ----
			// (Enc) /user/transfer/update/password/{sid@tok}/{password}: issues a one-use transfer code for 30 days.
			Post("/user/transfer/update/password/", c =>
			{
				if (c.Arg(0).Length == 0)
				{
					return Err(c, ResultError);
				}
				c.P.TransferPassword = c.Arg(0);
				c.P.TransferCode = "T" + (c.P.UserId * 7919L % 1000000007L).ToString("D9");
				return Ok(c, "TRANSFER_CODE", c.P.TransferCode, "TRANSFER_EXPIRE", Now + Day * 30);
			});
			// (Enc) /user/transfer/{sid@tok}/{code}/{password}/{device}/{lang}/{market}/{uuid}/{push}: moves that account to this device.
			Post("/user/transfer/", c =>
			{
				Player o = m_players.FirstOrDefault(x => x.TransferCode != null && x.TransferCode == c.Arg(0));
				if (o == null || o.TransferPassword != c.Arg(1) || o == c.P)
				{
					return Err(c, -1304);
				}
				o.TransferCode = o.TransferPassword = null;
				return MovedAccount(c, o, c.Arg(5));
			});
			// /gallerex/connect/register/{sid@tok} body {"encryptData":...}; /gallerex/connect/transfer/{sid@tok}/{device}/{lang}/{market}/{uuid}/{push}
			Post("/gallerex/connect/register/", c =>
			{
				string key = EncryptData(c);
				if (key == null)
				{
					return Err(c, ResultError);
				}
				m_gallerexLinks[key] = c.P;
				return Ok(c, "DATA", J("data", J("message", "registered")));
			});
			Post("/gallerex/connect/transfer/", c =>
			{
				Player o;
				string key = EncryptData(c);
				if (key == null || !m_gallerexLinks.TryGetValue(key, out o) || o == c.P)
				{
					return Err(c, ResultError);
				}
				return MovedAccount(c, o, c.Arg(3));
			});

			// ---- serial codes ----
			Get("/event/serialcode/get/list/", c => Ok(c, "SERIAL_CODE_EVENTS", SerialCodes.Keys.Select(id => J("serial_master_id", id,
				"event_title", "Campaign " + id, "regist_limit_count", 1, "language_code", "JA", "start_at", Now - Day, "end_at", Now + Day * 30,
				"banner_url", Image("banner/serial_" + id + ".png"))).ToList()));
			// (Enc) /event/serialcode/regist/{sid@tok}/{serialMasterId}/{code}: each code redeems once; 30 gems into the present box.
			Post("/event/serialcode/regist/", c =>
			{
				string[] codes;
				string code = c.Arg(1).Trim().ToUpperInvariant();
				if (!SerialCodes.TryGetValue(c.Int(0), out codes) || !codes.Contains(code))
				{
					return Err(c, -7001);
				}
				if (m_serialsUsed.Contains(code) || c.P.Serials.Contains(c.Arg(0)))
				{
					return Err(c, -7003);
				}
				m_serialsUsed.Add(code);
				c.P.Serials.Add(c.Arg(0));
				AddPresent(c.P, CatGem, 0, 30, "Serial code");
				return Ok(c);
			});

			// ---- currency history (sale products) ----
			On("GET", "/user/zero/currency/history/check/", true, c => Ok(c, "ZERO_CURRENCY_HISTORY_LIST", c.P.CurrencyHistory.Select(x =>
				J("group_id", x.Key / 100000, "currency_product_id", x.Key % 100000, "count", x.Value)).ToList()));
			// /user/zero/currency/history/update/{sid@tok}/{groupId}/{productSerial}/{transactionId}
			Post("/user/zero/currency/history/update/", c =>
			{
				int key = c.Int(0) * 100000 + c.Int(1) % 100000, n;
				c.P.CurrencyHistory.TryGetValue(key, out n);
				c.P.CurrencyHistory[key] = n + 1;
				return Ok(c);
			});

			// ---- missions ----
			Get("/user/mission/list/normal/", c => MissionList(c, false, "USER_MISSION_LIST", "RECEIVED_USER_MISSION_LIST"));
			Get("/user/mission/list/term/", c => MissionList(c, true, "USER_TERM_MISSION_LIST", "RECEIVED_USER_TERM_MISSION_LIST"));
			// /user/mission/acquire/normal/{sid@tok}/{missionId}: a done mission's reward into the present box, once.
			Post("/user/mission/acquire/normal/", c => AcquireMission(c, Missions(c.P).FirstOrDefault(x => x.Type == 0 && x.Id == c.Int(0))));
			// /user/mission/acquire/term/{sid@tok}/{day}/{missionId}: a daily mission of that day or a term mission (day 0), likewise.
			Post("/user/mission/acquire/term/", c => AcquireMission(c, Missions(c.P).FirstOrDefault(x => x.Type != 0 && x.Day == c.Int(0) && x.Id == c.Int(1))));
			// /user/mission/post/{sid@tok}/{kind}/{missionId}: a browse mission is done by opening its page; its reward goes to the present box.
			Post("/user/mission/post/", c =>
			{
				Mission m = Missions(c.P).FirstOrDefault(x => x.Id == c.Int(1));
				if (m == null || m.Url == null || c.P.MissionsReceived.Contains(m.Key))
				{
					return Err(c, ResultError);
				}
				c.P.MissionsReceived.Add(m.Key);
				AddPresent(c.P, CatGem, 0, m.Gems, m.Title);
				return Ok(c);
			});
		}

		const long Day = 24L * 3600 * 1000;

		object GameConfig()
		{
			string web = BaseUrl + "/web/";
			Dictionary<string, object> d = J("game_service", true, "user_rankup_limit", 99, "diver_inventory_expand_limit", DiverMaxLimit,
				"game_version_min", 0, "game_version_release", 0, "rankingStageUnlockUesrRank", RankingUnlockRank, "friend_invite_flag", 0, "serial_code_flag", 1,
				"lobi_flag", 0, "enableGallerexConnect", 1);
			foreach (string n in new[] { "notice", "event", "rule", "cs", "help", "commercial_law", "settlement_law", "license", "review", "ranking",
				"stars_reward", "official_site", "official_twitter", "official_line", "official_community_gallerex", "official_community_lobi",
				"comming_soon", "free_gem_get", "event_schedule", "masters_event_schedule", "masters_help", "gamerch", "recommended_games", "prime", "grade" })
			{
				d["webview_url_" + n] = web + n;
			}
			return d;
		}

		object Banner(int id, string image)
		{
			return J("id", id, "language_code", "JA", "app_market_id", 0, "banner_image", Image(image), "banner_link_type", 0, "banner_link_url", "",
				"enabled_at", Now - Day, "edisabled_at", Now + Day * 30, "comment", "");
		}

		object Zero(Call c, params object[] pairs)
		{
			Dictionary<string, object> d = Reply(c, ResultOk, pairs);
			d["status"] = "ok";
			d["rid"] = Guid.NewGuid().ToString("N");
			d["time"] = (int)(Now / 1000);
			return d;
		}

		object Profile(Player p)
		{
			return J("user_id", p.UserId, "language_code", "JA", "user_name", p.Name, "invite_code", p.InviteCode, "rank", p.Rank, "exp", p.Exp,
				"stage_clear", p.StageClear, "stage_unlocked", Math.Min(6, p.StageClear + 1), "gacha_point", p.GachaPoints, "game_coin", p.Coins,
				"ap", p.Ap, "ap_max", p.ApMax, "ap_recovery_at", p.ApRecoveryAt, "ap_recovery_interval", ApIntervalSec, "cost", p.Cost,
				"diver_inventory_max", p.DiverMax, "friend_num_max", p.FriendMax, "friend_request_flag", 1, "tutorial_flag", p.TutorialFlag,
				"last_login_at", p.LastLoginAt, "login_count_day_cons", p.LoginCons, "login_count_day_accu", p.LoginAccu, "created_at", p.CreatedAt,
				"rankup_data", J("current_rank_exp_min", (double)RankTotalExp(p.Rank), "remain_exp", RankTotalExp(p.Rank + 1) - p.Exp, "rankup_target_exp", RankTotalExp(p.Rank + 1)),
				"total_stars", TotalStars(p), "gradePointList", GradePoints(p), "season_id", 2, "season_name", "Season 1", "grade_level", 1,
				"grade_point", p.Rank * 10, "grade_rank", 1, "master_title_count", TitleCount(p));
		}

		object CustomSkillJson(CustomSkill s)
		{
			return J("id", s.Id, "skill_id", s.SkillId, "skill_icon", "cs_" + s.SkillId, "skill_name", "Custom Skill " + s.SkillId, "sell_get_coin", 100, "sell_exchange_point", 10);
		}

		object Reinforce(Call c, bool parameter)
		{
			Diver b = c.P.Divers.FirstOrDefault(x => x.Id == c.Int(0));
			List<Diver> mats = c.Ints(1).Distinct().Select(id => c.P.Divers.FirstOrDefault(x => x.Id == id)).ToList();
			int cost = 100 * mats.Count;
			if (b == null || mats.Count == 0 || mats.Any(x => x == null || x == b || InParty(c.P, x.Id)) || (parameter && b.PromoteCount + mats.Count > PromoteLimit))
			{
				return Err(c, ResultError);
			}
			if (c.P.Coins < cost)
			{
				return Err(c, ResultShortOfPoints);
			}
			c.P.Coins -= cost;
			int levelBefore = b.Level, expBefore = b.Exp, lifeBefore = Life(b), healBefore = Heal(b), overlapBefore = b.Overlap, exp = 0, same = 0;
			foreach (Diver m in mats)
			{
				c.P.Divers.Remove(m);
				if (parameter)
				{
					b.LifePromote++;
					b.AttackPromote++;
					b.HealPromote++;
					b.PromoteCount++;
				}
				else
				{
					same += m.MasterId == b.MasterId ? 1 : 0;
					exp += 100 * m.Level * (m.MasterId == b.MasterId ? 2 : 1);
				}
			}
			if (parameter)
			{
				return Ok(c, "GAME_COIN", c.P.Coins, "USE_GAME_COIN", cost, "REINFORCED_BASE_DIVER_DATA", DiverJson(b, c.P.UserId));
			}
			AddDiverExp(b, exp);
			b.Overlap = Math.Min(10, b.Overlap + same);
			return Ok(c, "RESULT_TYPE", "normal", "REINFORCE_RATE", 1.0, "GET_EXP", exp, "GAME_COIN", c.P.Coins, "USE_GAME_COIN", cost,
				"SKILL_LEVEL_UP_RATE", Math.Min(100, 20 * mats.Count(m => DM(m.MasterId).Attr == DM(b.MasterId).Attr)),
				"RELEASE_OD_SKILL_ID", new int[0], "IS_CUSTOM_SKILL_RELEASE", false,
				"BASE_DIVER", J("diverAttackAfter", Attack(b), "diverExpAfter", b.Exp, "diverExpBefore", expBefore, "diverHealAfter", Heal(b), "diverHealBefore", healBefore,
					"diverInventoryId", b.Id, "diverLevelAfter", b.Level, "diverLevelBefore", levelBefore, "diverLifeAfter", Life(b), "diverLifeBefore", lifeBefore, "skillLevel", b.SkillLevel),
				"OVERLAP_REINFORCE_DATA", J("equalCardIdCount", same, "baseDiverOverlapReinforceCountBefore", overlapBefore,
					"baseDiverOverlapReinforceCountAfter", b.Overlap, "diverOverlapReinforceCountChangeAmount", b.Overlap - overlapBefore));
		}

		/// <summary>Turns the base diver into its evolved master; needs one EvolveCard diver and EvolveCost coins.</summary>
		object Evolve(Call c, bool keepLevel)
		{
			Diver b = c.P.Divers.FirstOrDefault(x => x.Id == c.Int(0));
			List<Diver> mats = c.Ints(1).Distinct().Select(id => c.P.Divers.FirstOrDefault(x => x.Id == id)).ToList();
			DiverMaster m = b == null ? null : DM(b.MasterId);
			if (m == null || m.EvolveTo == 0 || mats.Count != 1 || mats.Any(x => x == null || x == b || x.MasterId != EvolveCard || InParty(c.P, x.Id)))
			{
				return Err(c, ResultError);
			}
			if (c.P.Coins < EvolveCost(m))
			{
				return Err(c, ResultShortOfPoints);
			}
			c.P.Coins -= EvolveCost(m);
			mats.ForEach(x => c.P.Divers.Remove(x));
			bool first = c.P.DiverHistory.Add(m.EvolveTo);
			b.MasterId = m.EvolveTo;
			if (!keepLevel)
			{
				b.Level = 1;
				b.Exp = 0;
			}
			return Ok(c, "NEW_DIVER", DiverJson(b, c.P.UserId), "RELEASE_OD_SKILL_ID", new int[0], "IS_CUSTOM_SKILL_RELEASE", false,
				"DIVER_FIRST_ACQUIRE", first ? 1 : 0, "GAME_COIN", c.P.Coins, "USE_GAME_COIN", EvolveCost(m));
		}

		object PresentJson(Player p, Present x)
		{
			return J("id", x.Id, "user_id", p.UserId, "present_type", 1, "item_category", x.Category, "item_icon", x.Category == CatDiver || x.Category == CatItem ? x.ItemId : x.Category,
				"item_id", x.ItemId, "gacha_point", x.Category == CatGachaPoint ? x.Amount : 0, "game_coin", x.Category == CatCoin ? x.Amount : 0,
				"game_gem", x.Category == CatGem ? x.Amount : 0, "present_status", 0, "created_at", x.CreatedAt, "present_subject", x.Subject, "present_message", x.Message);
		}

		static object PresentCount(Player p)
		{
			int divers = p.Presents.Count(x => x.Category == CatDiver), items = p.Presents.Count(x => x.Category == CatItem);
			return J("total", p.Presents.Count, "card", divers + items, "not_card", p.Presents.Count - divers - items, "card_detail", J("diver", divers, "material", items));
		}

		void Acquire(Player p, Present x)
		{
			p.Presents.Remove(x);
			Give(p, x.Category, x.ItemId, x.Amount);
		}

		/// <summary>Takes every present that matches; divers stop once the inventory is full.</summary>
		object AcquireAll(Call c, Func<Present, bool> which)
		{
			List<Present> list = c.P.Presents.Where(which).ToList();
			if (list.Count == 0)
			{
				return Err(c, ResultError);
			}
			foreach (Present x in list)
			{
				if (x.Category != CatDiver || c.P.Divers.Count < c.P.DiverMax)
				{
					Acquire(c.P, x);
				}
			}
			return Ok(c);
		}

		object Purchase(Call c)
		{
			Player p = c.P;
			int kind = c.Int(0);
			Func<int, bool> pay = gems => SpendGems(p, gems);
			switch (kind)
			{
			case 1:
				if (p.Ap >= p.ApMax)
				{
					return Err(c, -5003);
				}
				if (!pay(5))
				{
					return Err(c, ResultShortOfPoints);
				}
				p.Ap = p.ApMax;
				p.ApRecoveryAt = Now;
				break;
			case 2:
				if (p.DiverMax >= DiverMaxLimit)
				{
					return Err(c, -5004);
				}
				if (!pay(5))
				{
					return Err(c, ResultShortOfPoints);
				}
				p.DiverMax = Math.Min(DiverMaxLimit, p.DiverMax + 5);
				break;
			case 3:
			case 5:
			case 6:
				if (!pay(kind == 5 ? 3 : 5))
				{
					return Err(c, ResultShortOfPoints);
				}
				break;
			case 10:
				if (p.Ap >= p.ApMax)
				{
					return Err(c, -5002);
				}
				if (!pay(1))
				{
					return Err(c, ResultShortOfPoints);
				}
				p.Ap++;
				p.ApRecoveryAt = Now;
				break;
			default:
				int[] s = ShopItems.FirstOrDefault(x => x[0] == kind);
				int bought;
				p.ShopBought.TryGetValue(kind, out bought);
				if (s == null || (s[4] > 0 && bought >= s[4]))
				{
					return Err(c, ResultError);
				}
				if (!pay(s[2]))
				{
					return Err(c, ResultShortOfPoints);
				}
				p.ShopBought[kind] = bought + 1;
				AddItem(p, s[1], s[3]);
				break;
			}
			return Ok(c, "USER_PROFILE_DATA", UserProfileData(p), "USER_CURRENCY_LIST", Currencies(p));
		}

		/// <summary>The exchange offers; user_purchase_count is what the account may still buy of a limited offer (the client reads it as the stock left).</summary>
		List<object> ExchangeList(Player p)
		{
			return ExchangeItems.Select(x =>
			{
				int bought;
				p.ShopBought.TryGetValue(-x[0], out bought);
				string name = x[1] == CatDiver ? DM(x[2]).Name : x[1] == CatItem ? (string)ItemMasters.First(m => (int)m[0] == x[2])[1] : x[3] + " gems";
				return (object)J("shop_item_id", x[0], "shop_item_name", name, "shop_item_description", name, "present_subject", "Point exchange", "present_message", "Point exchange",
					"present_item_category", x[1], "present_item_icon", x[2], "present_item_id", x[2], "present_item_level", 1, "present_item_amount", x[3],
					"present_game_gem", x[1] == CatGem ? x[3] : 0, "present_game_coin", 0, "present_gacha_point", 0, "shop_item_price", x[4],
					"purchase_limit_count", x[5], "purchase_limit_multiple_count", x[5] == 0 ? 10 : x[5], "sale_flag", 0, "order_no", x[0], "event_item_price", x[4],
					"user_purchase_count", x[5] > 0 ? x[5] - bought : 0, "shop_end_at", Now + Day * 30, "diver_info", DiverMasterJson(x[1] == CatDiver ? x[2] : 1));
			}).ToList();
		}

		object GachaJson(Player p, int[] g)
		{
			int played;
			p.GachaPlays.TryGetValue(g[0], out played);
			return J("id", g[0], "gacha_type", g[1], "gacha_payment_method", g[2], "gacha_name", g[0] == TutorialGacha ? "Tutorial" : g[5] > 0 ? "Daily" : g[1] == 1 ? "Normal" : "Rare",
				"gacha_play_limit_count", g[5], "gacha_play_count_multiple", 10, "gacha_first_play_once_sale_flag", 0, "gacha_first_play_multiple_sale_flag", 0,
				"gacha_play_price_once", g[3], "gacha_play_price_multiple", g[4], "gacha_play_price_once_first_sale", g[3], "gacha_play_price_multiple_first_sale", g[4],
				"gacha_play_special_count", 0, "gacha_play_special_count_cond", 0, "gacha_bonus_item_flag", 0, "gacha_bonus_item_limit_count", 0,
				"gacha_ticket_usable", 0, "gacha_ticket_only_flag", 0, "gacha_start_at", Now - Day, "gacha_end_at", Now + Day * 30,
				"gacha_banner_url", Image("banner/gacha_" + g[0] + ".png"), "gacha_banner_link_url", "", "isFirstPlayOnce", played == 0, "gachaPlayCountOnce", played,
				"isFirstPlayMultiple", played == 0, "gachaPlayCountMultiple", 0, "gacha_display_order", g[0], "user_ticket_amount", 0,
				"gacha_ticket_view_type", 0, "gacha_ticket_id", 0, "gacha_ticket_amount", 0, "gacha_ticket_name", "", "gacha_ticket_icon", 0,
				"is_step_show", g[1] == 2 ? 1 : 0, "step_max", StepMax(g), "step_current", StepMax(g) == 0 ? 0 : played % StepMax(g), "non_free_gem_flag", 0);
		}

		// a rare draw is a step-up draw: its gauge counts the plays of each round of five
		static int StepMax(int[] g)
		{
			return g[1] == 2 ? 5 : 0;
		}

		IEnumerable<FriendLink> Friends(Player p)
		{
			return m_links.Where(x => x.Accepted && (x.From == p.UserId || x.To == p.UserId));
		}

		FriendLink LinkBetween(Player a, Player b)
		{
			return m_links.FirstOrDefault(x => (x.From == a.UserId && x.To == b.UserId) || (x.From == b.UserId && x.To == a.UserId));
		}

		FriendLink Received(Player p, int linkId)
		{
			return m_links.FirstOrDefault(x => !x.Accepted && x.To == p.UserId && x.Id == linkId);
		}

		bool FriendPossible(Player p, Player o)
		{
			return o != p && LinkBetween(p, o) == null;
		}

		Dictionary<string, object> FriendLists(Player p)
		{
			return J("FRIEND_LIST_ACCEPTED", Friends(p).Select(l => UserCard(PlayerOf(l.From == p.UserId ? l.To : l.From), l)).ToList(),
				"FRIEND_LIST_APPLICATE", m_links.Where(x => !x.Accepted && x.From == p.UserId).Select(l => UserCard(PlayerOf(l.To), l)).ToList(),
				"FRIEND_LIST_RECEIVED", m_links.Where(x => !x.Accepted && x.To == p.UserId).Select(l => UserCard(PlayerOf(l.From), l)).ToList(),
				"FRIEND_COUNT", Friends(p).Count(), "FRIEND_COUNT_RECEIVED", m_links.Count(x => !x.Accepted && x.To == p.UserId), "FRIEND_LIMIT_COUNT", p.FriendMax);
		}

		static object InviteReward(int category, int itemId, int amount)
		{
			return J("invite_master_id", 1, "item_category", category, "item_icon", category, "item_id", itemId, "item_level", 0, "item_amount", amount,
				"game_gem", category == CatGem ? amount : 0, "game_coin", category == CatCoin ? amount : 0, "gacha_point", 0,
				"reward_item_info", amount + " gems", "reward_info_text", "Invitation reward");
		}

		/// <summary>Binds account o to the caller's device uuid and answers with a new session for it.</summary>
		object MovedAccount(Call c, Player o, string uuid)
		{
			if (string.IsNullOrEmpty(uuid))
			{
				return Err(c, ResultError);
			}
			object reply = Ok(c, "NEW_SESSION_ID", null, "USER_ID", o.UserId);
			MoveToDevice(o, uuid);
			Session s = NewSession(o);
			((Dictionary<string, object>)reply)["NEW_SESSION_ID"] = s.Id;
			return reply;
		}

		static string EncryptData(Call c)
		{
			string key = c.Request.Form["encryptData"];
			if (key == null && c.Request.Body.TrimStart().StartsWith("{"))
			{
				try
				{
					JsonElement e;
					using (JsonDocument doc = JsonDocument.Parse(c.Request.Body))
					{
						key = doc.RootElement.TryGetProperty("encryptData", out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;
					}
				}
				catch (JsonException)
				{
				}
			}
			return string.IsNullOrEmpty(key) ? null : key;
		}

		// Login bonus by day of the client's 18-day cycle (MenuLoginBonusConfrimation): category, item id, amount.
		static readonly int[][] LoginBonusDays =
		{
			new[] { CatCoin, 0, 500 }, new[] { CatGachaPoint, 0, 100 }, new[] { CatItem, 1, 1 }, new[] { CatGem, 0, 5 }, new[] { CatCoin, 0, 1000 }, new[] { CatItem, 2, 1 },
			new[] { CatGachaPoint, 0, 200 }, new[] { CatCoin, 0, 1500 }, new[] { CatItem, 1, 2 }, new[] { CatGem, 0, 5 }, new[] { CatItem, 3, 1 }, new[] { CatCoin, 0, 2000 },
			new[] { CatGachaPoint, 0, 300 }, new[] { CatItem, 4, 1 }, new[] { CatGem, 0, 10 }, new[] { CatCoin, 0, 3000 }, new[] { CatItem, 2, 2 }, new[] { CatGem, 0, 20 },
		};
		// Total login days' bonus (login_type 2): day, category, item id, amount.
		static readonly int[][] LoginBonusTotals = { new[] { 10, CatGem, 0, 10 } };

		static object[] LoginBonus(int day)
		{
			return LoginBonusDays[day].Cast<object>().ToArray();
		}

		sealed class Mission
		{
			public int Id, Kind, Stage, Gems, Type, Day;
			public long End;
			public string Title, Url;
			public bool Done;
			/// <summary>The key of its received reward: a daily mission's is of its day.</summary>
			public int Key { get { return Day * 1000 + Id; } }
		}

		// Mission kinds as MissionInfo.Kind numbers them (1 stage cleared); 10 a rank reached, 11 a page opened, 12 a login.
		const int KindStageCleared = 1, KindRank = 10, KindBrowse = 11, KindLogin = 12;

		/// <summary>
		/// The normal missions (type 0), today's daily ones (type 1, ending at the day's end) and the term event's (type 2, on
		/// its stage 101, ending with the event), and whether the account has done them.
		/// </summary>
		List<Mission> Missions(Player p)
		{
			int today = (int)(Now / Day);
			return new List<Mission>
			{
				new Mission { Id = 1, Kind = KindStageCleared, Stage = 1, Title = "Clear stage 1", Gems = 5, Done = p.StageClear >= 1 },
				new Mission { Id = 2, Kind = KindStageCleared, Stage = 3, Title = "Clear stage 3", Gems = 10, Done = p.StageClear >= 3 },
				new Mission { Id = 3, Kind = KindRank, Title = "Reach rank 5", Gems = 10, Done = p.Rank >= 5 },
				new Mission { Id = 4, Kind = KindBrowse, Title = "Visit the official site", Gems = 3, Url = BaseUrl + "/web/official_site" },
				new Mission { Id = 101, Type = 1, Day = today, End = (today + 1) * Day, Kind = KindLogin, Title = "Log in today", Gems = 2, Done = p.LastLoginDay == today },
				new Mission { Id = 102, Type = 1, Day = today, End = (today + 1) * Day, Kind = KindStageCleared, Stage = 4, Title = "Clear stage 4 today", Gems = 5,
					Done = p.Stages.ContainsKey(4) && p.LastPlayAt / Day == today },
				new Mission { Id = 201, Type = 2, End = Now + Day * 14, Kind = KindStageCleared, Stage = 101, Title = "Clear " + SM(101).Name, Gems = 10,
					Done = Rec(p, 101).ClearCount > 0 },
			};
		}

		/// <summary>The normal list, or the term list (the daily and the term missions).</summary>
		object MissionList(Call c, bool term, string open, string received)
		{
			List<Mission> list = Missions(c.P).Where(x => (x.Type != 0) == term).ToList();
			return Ok(c, open, list.Where(x => !c.P.MissionsReceived.Contains(x.Key)).Select(x => MissionJson(c.P, x)).ToList(),
				received, list.Where(x => c.P.MissionsReceived.Contains(x.Key)).Select(x => MissionJson(c.P, x)).ToList());
		}

		object AcquireMission(Call c, Mission m)
		{
			if (m == null || !m.Done || c.P.MissionsReceived.Contains(m.Key))
			{
				return Err(c, ResultError);
			}
			c.P.MissionsReceived.Add(m.Key);
			AddPresent(c.P, CatGem, 0, m.Gems, m.Title);
			return Ok(c);
		}

		/// <summary>A term stage as a mission names it (MenuMission takes the term master as the tenth of it): master id x 10 + its grade.</summary>
		static int TermParam(int stageId)
		{
			KeyValuePair<int, int[]> t = TermStages.First(x => x.Value.Contains(stageId));
			return t.Key * 10 + Array.IndexOf(t.Value, stageId) + 1;
		}

		/// <summary>A MissionInfo: status 0 not done, 1 done, 2 reward received; rewardList as MissionReward.</summary>
		static object MissionJson(Player p, Mission m)
		{
			int status = p.MissionsReceived.Contains(m.Key) ? 2 : m.Done ? 1 : 0;
			return J("missionId", m.Id, "missionDay", m.Day, "missionType", m.Type, "missionKind", m.Kind, "missionParam1", m.Type == 2 ? TermParam(m.Stage) : m.Stage, "stageIdType", m.Type == 2 ? 1 : 0,
				"missionTitle", m.Title, "rewardTitle", m.Gems + " gems", "browseUrl", m.Url ?? "", "status", status,
				"progress", J("comp", m.Done || status == 2 ? 1 : 0, "total", m.Stage > 0 ? 1 : 0), "endTime", m.End,
				"rewardList", new[] { J("reward_category", CatGem, "reward_item_icon", 1, "reward_item_id", 0, "reward_item_level", 0, "reward_item_amount", m.Gems) });
		}
	}
}
