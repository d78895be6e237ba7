// Stand-in for the game server's data and query types (ZallaDexLogin), as GameServer keeps and answers them.
using System;

namespace ZallaDexLogin
{
	public class PlayerInfo
	{
		public string nick, title, pid, googleID, fbID;
		public bool canCheckin;
		public int checkinRewardO;
	}

	public class ExchangeRate
	{
		public string from, to, remarks;
		public int pay, receive;
	}

	public class BuildInfo
	{
		public int id, rank, upgrade;
		public string type;
		public DateTime cooldown;
	}

	public class Trophy
	{
		public string TrophyName;
		public bool achieved, collected;
	}

	public class Mail
	{
		public bool isRead;
	}

	public class Mission
	{
		public int missionID, complete, count, coin, xp;
		public string mName;
	}

	public class Ranking
	{
		public int rank;
		public string nick;
		public long score;
	}

	public enum StatsAction { spend }
	public enum ItemAction { buy, use }
	public enum BuildAction { upgrade, complete, collect }

	// The action is always spend: only what is spent is kept
	public class StatsQuery
	{
		public string key;
		public int amount;

		public StatsQuery(StatsAction action, string key, int amount)
		{
			this.key = key;
			this.amount = amount;
		}
	}

	public class ItemQuery
	{
		public ItemAction action;
		public string item;
		public int count;

		public ItemQuery(ItemAction action, string item, int count)
		{
			this.action = action;
			this.item = item;
			this.count = count;
		}
	}

	// The building is found by its id: the type and value the callers pass are not needed
	public class BuildQuery
	{
		public BuildAction action;
		public int id;

		public BuildQuery(BuildAction action, int id, int value)
		{
			this.action = action;
			this.id = id;
		}

		public BuildQuery(BuildAction action, int id, string type, int value) : this(action, id, value)
		{
		}
	}
}
