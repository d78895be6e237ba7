// Stand-in for the game's own server and its sign-in (ZallaDexLogin): the account, items, rates, buildings,
// leaderboards, missions, mail and trophies live in memory, loaded from GameServer.json; every query applies
// itself to that state and answers callback(error, message) at once. Its clock runs on the game's time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SimpleJSON;
using UnityEngine;

namespace ZallaDexLogin
{
	public static class GameServer
	{
		class BuildData : BuildInfo
		{
			public int ago;
		}

		class TrophyData : Trophy
		{
			public string stat;
			public int need;
		}

		class Data
		{
			public PlayerInfo account;
			public JsonElement stats, items, achieve, buildReq;
			public ExchangeRate[] rates;
			public BuildData[] builds;
			public TrophyData[] trophies;
			public Mail[] mail;
			public Mission[] missions;
			public Dictionary<string, Dictionary<string, long>> boards;
			public string[] friends;
		}

		public static PlayerInfo playerInfo;
		// The server out of reach: battle reports answer an error (only a test sets it)
		public static bool offline;
		public static JSONNode playerStats, ItemList, Achieve, BuildReq;
		public static ExchangeRate[] ExchangeRate;
		public static BuildInfo[] BuildList;
		public static Trophy[] Trophy;
		public static Mail[] Mail;
		public static Mission LastMission;
		public static Texture2D ProfilePic;
		static Data data;
		static int missionIdx;
		static DateTime clock;
		static float clockAt;
		static Dictionary<string, Ranking[]> boards;

		public static DateTime ServerTime
		{
			get { return clock.AddSeconds(Time.time - clockAt); }
		}

		// Signs in afresh: the whole state as the data file holds it
		public static void SignIn()
		{
			data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer.json")), new JsonSerializerOptions { IncludeFields = true });
			clock = DateTime.Now;
			clockAt = Time.time;
			playerInfo = data.account;
			playerStats = JSONNode.Parse(data.stats.GetRawText());
			ItemList = JSONNode.Parse(data.items.GetRawText());
			Achieve = JSONNode.Parse(data.achieve.GetRawText());
			BuildReq = JSONNode.Parse(data.buildReq.GetRawText());
			ExchangeRate = data.rates;
			foreach (BuildData b in data.builds)
				b.cooldown = clock.AddSeconds(-b.ago);
			BuildList = data.builds;
			Trophy = data.trophies;
			Mail = data.mail;
			missionIdx = 0;
			LastMission = data.missions[0];
			boards = new Dictionary<string, Ranking[]>();
		}

		static int Stat(string key)
		{
			return playerStats[key] == null ? 0 : playerStats[key].AsInt;
		}

		static void AddStat(string key, int value)
		{
			playerStats[key].AsInt = Stat(key) + value;
		}

		static bool Pay(string currency, int amount)
		{
			if (playerStats[currency] == null || Stat(currency) < amount)
				return false;
			AddStat(currency, -amount);
			return true;
		}

		static void GainXp(int xp)
		{
			AddStat("xp", xp);
			playerStats["playerLvl"].AsInt = Math.Max(Stat("playerLvl"), 1 + Stat("xp") / 1000);
		}

		static JSONNode Req(string type, int rank)
		{
			JSONNode list = BuildReq["array"];
			for (int i = 0; i < list.Count; i++)
			{
				if ((string)list[i]["type"] == type && list[i]["rank"].AsInt == rank)
					return list[i];
			}
			return null;
		}

		// Result keys as MjScoring writes them: winner (1 win, 2 self-drawn win), coin, point, xpUp
		public static void reportBattle(JSONClass result, Action<string, string> callback)
		{
			if (offline || result["coin"] == null || result["winner"] == null)
			{
				callback(offline ? "offline" : "incomplete report", null);
				return;
			}
			int coin = Math.Max(result["coin"].AsInt, -Stat("coin"));
			int point = result["point"] == null ? 0 : result["point"].AsInt;
			AddStat("coin", coin);
			AddStat("wgame", 1);
			if (coin > 0)
				AddStat("week", coin);
			playerStats["topCoin"].AsInt = Math.Max(Stat("topCoin"), Stat("coin"));
			int winner = result["winner"].AsInt;
			if (winner == 1 || winner == 2)
			{
				AddStat("win", 1);
				AddStat("wwin", 1);
				playerStats["topPoint"].AsInt = Math.Max(Stat("topPoint"), point);
			}
			GainXp((int)((10 + point * 10) * (result["xpUp"] == null ? 1f : result["xpUp"].AsFloat)));
			if (missionIdx < data.missions.Length)
				data.missions[missionIdx].complete++;
			callback(null, playerStats.ToString());
		}

		public static void achieveQuery(Action<string, string> callback)
		{
			foreach (TrophyData t in data.trophies)
				t.achieved = t.achieved || Stat(t.stat) >= t.need;
			callback(null, Achieve.ToString());
		}

		public static void trophyQuery(string name, Action<string, string> callback)
		{
			Trophy t = Array.Find(Trophy, x => x.TrophyName == name);
			if (t == null || !t.achieved || t.collected)
			{
				callback("trophy not collectable: " + name, null);
				return;
			}
			t.collected = true;
			callback(null, name);
		}

		public static void statsQuery(StatsQuery query, Action<string, string> callback)
		{
			if (!Pay(query.key, query.amount))
			{
				callback("cannot spend " + query.amount + " " + query.key, null);
				return;
			}
			callback(null, Stat(query.key).ToString());
		}

		public static void itemQuery(ItemQuery query, Action<string, string> callback)
		{
			int owned = ItemList[query.item] == null ? 0 : ItemList[query.item].AsInt;
			if (query.action == ItemAction.use && owned < query.count)
			{
				callback("not owned: " + query.item, null);
				return;
			}
			if (query.action == ItemAction.buy)
			{
				ExchangeRate rate = Array.Find(ExchangeRate, r => r.to == query.item);
				if (rate == null || !Pay(rate.from, rate.pay * query.count))
				{
					callback(rate == null ? "unknown item: " + query.item : "not enough " + rate.from, null);
					return;
				}
			}
			ItemList[query.item].AsInt = owned + (query.action == ItemAction.buy ? query.count : -query.count);
			callback(null, ItemList[query.item].AsInt.ToString());
		}

		// Answers the coins (or whatever stat) received for the payment, by the matching rate
		public static void currencyExchange(string from, string to, int pay, Action<string, string> callback)
		{
			ExchangeRate rate = Array.Find(ExchangeRate, r => r.from == from && r.to == to && r.pay == pay);
			if (rate == null || playerStats[to] == null)
			{
				callback("no such rate", null);
				return;
			}
			if (!Pay(from, pay))
			{
				callback("not enough " + from, null);
				return;
			}
			AddStat(to, rate.receive);
			callback(null, rate.receive.ToString());
		}

		static int Production(BuildInfo b)
		{
			JSONNode req = Req(b.type, b.rank);
			return req == null ? 20 : req["price"].AsInt / 10;
		}

		// upgrade pays the next rank's price, complete raises the rank, collect pays one production per 2160 s
		// since the last collect (at most 10) and restarts the cool-down
		public static void buildQuery(BuildQuery query, Action<string, string> callback)
		{
			BuildInfo b = Array.Find(BuildList, x => x.id == query.id);
			string error = b == null ? "no building " + query.id : null;
			if (error == null && query.action == BuildAction.upgrade)
			{
				JSONNode req = Req(b.type, b.rank + 1);
				if (b.upgrade > 0 || req == null)
					error = "cannot upgrade";
				else if (!Pay((string)req["currency"], req["price"].AsInt))
					error = "not enough " + (string)req["currency"];
				else
					b.upgrade = 1;
			}
			else if (error == null && query.action == BuildAction.complete)
			{
				if (b.upgrade == 0)
					error = "no upgrade under way";
				else
				{
					b.rank++;
					b.upgrade = 0;
				}
			}
			else if (error == null)
			{
				int reward = Production(b) * (int)(Math.Min(21600, Math.Max(0, (ServerTime - b.cooldown).TotalSeconds)) / 2160);
				AddStat("coin", reward);
				b.cooldown = ServerTime;
				callback(null, "{\"reward\":" + reward + "}");
				return;
			}
			callback(error, error == null ? "{\"rank\":" + b.rank + "}" : null);
		}

		// 0 loads the current mission; its id collects it (when complete) and moves on to the next
		public static void missionQuery(int id, Action<string, string> callback)
		{
			Mission m = missionIdx < data.missions.Length ? data.missions[missionIdx] : new Mission();
			if (id == 0)
			{
				LastMission = m;
				callback(null, m.missionID.ToString());
				return;
			}
			if (m.missionID != id || m.complete < m.count)
			{
				callback("mission not complete: " + id, null);
				return;
			}
			AddStat("coin", m.coin);
			GainXp(m.xp);
			missionIdx++;
			callback(null, m.coin.ToString());
		}

		public static void getMail(Action<string, string> callback)
		{
			callback(null, Mail.Count(m => !m.isRead).ToString());
		}

		public static void checkInMJ(int diceSum, Action<string, string> callback)
		{
			if (!playerInfo.canCheckin)
			{
				callback("already checked in", null);
				return;
			}
			playerInfo.checkinRewardO = diceSum * 100;
			playerInfo.canCheckin = false;
			AddStat("coin", playerInfo.checkinRewardO);
			callback(null, playerInfo.checkinRewardO.ToString());
		}

		static string MyNick()
		{
			return playerInfo.title == null ? playerInfo.nick : playerInfo.nick + "|" + playerInfo.title;
		}

		// Builds the board from the others' scores and the player's own, best first
		public static void retreiveLeaderboard(string key, Action<string, string> callback)
		{
			if (!data.boards.TryGetValue(key, out Dictionary<string, long> scores))
			{
				callback("no board " + key, null);
				return;
			}
			List<Ranking> list = scores.Select(e => new Ranking { nick = e.Key, score = e.Value }).ToList();
			list.Add(new Ranking { nick = MyNick(), score = readMyLongScore(key) });
			Ranking[] board = list.OrderByDescending(r => r.score).ToArray();
			for (int i = 0; i < board.Length; i++)
				board[i].rank = i + 1;
			boards[key] = board;
			callback(null, board.Length.ToString());
		}

		public static Ranking[] readLeaderboardTop(string key)
		{
			return boards.GetValueOrDefault(key);
		}

		public static Ranking[] readLeaderboardFriends(string key)
		{
			return boards.GetValueOrDefault(key)?.Where(r => r.nick == MyNick() || data.friends.Contains(r.nick.Split('|')[0])).ToArray();
		}

		// The board around the player: five places either side
		public static Ranking[] readLeaderboard(string key)
		{
			int my = readMyRank(key);
			return boards.GetValueOrDefault(key)?.Where(r => Math.Abs(r.rank - my) <= 5).ToArray();
		}

		public static int readMyRank(string key)
		{
			Ranking me = boards.GetValueOrDefault(key)?.FirstOrDefault(r => r.nick == MyNick());
			return me == null ? 0 : me.rank;
		}

		public static long readMyLongScore(string key)
		{
			return Stat(key);
		}
	}
}
