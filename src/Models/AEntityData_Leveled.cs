using System;

namespace Models
{
	/// <summary>
	/// A card or gadget at a level: the level, its cap and the four stats. Natural_* are what the
	/// object has by itself at that level; hp, atk, def and sp are the stats it shows, which a
	/// subclass may raise above Natural_* with what it gets from elsewhere
	/// </summary>
	[Serializable]
	public abstract class AEntityData_Leveled : WebModelBase
	{
		public int level = 1;

		public abstract int MaxLevel { get; }

		public bool IsMaxLevel
		{
			get { return level >= MaxLevel; }
		}

		public abstract int Natural_HP { get; }
		public abstract int Natural_ATK { get; }
		public abstract int Natural_DEF { get; }
		public abstract int Natural_SP { get; }

		public virtual int hp
		{
			get { return Natural_HP; }
		}

		public virtual int atk
		{
			get { return Natural_ATK; }
		}

		public virtual int def
		{
			get { return Natural_DEF; }
		}

		public virtual int sp
		{
			get { return Natural_SP; }
		}

		/// <summary>
		/// The level curve the object follows in the CardLevels master; the master row's
		/// level_type for cards and gadgets
		/// </summary>
		public virtual int level_type
		{
			get { return 0; }
		}

		/// <summary>
		/// The CardLevels row of the current level, whose exp is what this level takes; null when
		/// the master has none
		/// </summary>
		public MasterData_CardLevel CardLevel
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.CardLevels.GetCardLevel(level_type, level); }
		}

		/// <summary>
		/// How far exp, gained inside the current level, fills the level it leads to, 0 to 1; e.g.
		/// 30 of a level taking 120 gives 0.25. 1 at the cap, or when the level has no row or no exp
		/// to gain
		/// </summary>
		public float GetExpRatioForExp(long exp)
		{
			int reachedLevel;
			long exp_inLevel;
			MasterData_CardLevel row = GetLevelRowForExp(exp, out reachedLevel, out exp_inLevel);
			if (reachedLevel >= MaxLevel || row == null || row.exp <= 0)
			{
				return 1f;
			}
			return Math.Min(1f, Math.Max(0f, (float)exp_inLevel / (float)row.exp));
		}

		/// <summary>
		/// The exp still missing for the next level once exp, gained inside the current level, is
		/// added; 0 at the cap or when the level has no row
		/// </summary>
		public int GetExpUntilNextLevelForExp(long exp)
		{
			int reachedLevel;
			long exp_inLevel;
			MasterData_CardLevel row = GetLevelRowForExp(exp, out reachedLevel, out exp_inLevel);
			if (reachedLevel >= MaxLevel || row == null)
			{
				return 0;
			}
			return (int)Math.Max(0L, row.exp - exp_inLevel);
		}

		/// <summary>
		/// Walks the level curve from the current level, using up each level's exp in turn, and
		/// gives the row of the level reached (null when it has none), that level and the exp
		/// left inside it
		/// </summary>
		MasterData_CardLevel GetLevelRowForExp(long exp, out int reachedLevel, out long exp_inLevel)
		{
			MasterData_CardLevels levels = MonoSingleton<WebModelData>.GetInstance.MasterData.CardLevels;
			reachedLevel = level;
			exp_inLevel = exp;
			MasterData_CardLevel row = levels.GetCardLevel(level_type, reachedLevel);
			while (row != null && row.exp > 0 && exp_inLevel >= row.exp && reachedLevel < MaxLevel)
			{
				exp_inLevel -= row.exp;
				reachedLevel++;
				row = levels.GetCardLevel(level_type, reachedLevel);
			}
			return row;
		}

		/// <summary>
		/// A stat growing in a straight line from minValue at level 1 to maxValue at maxLevel,
		/// rounded down; e.g. 100 to 500 over 50 levels gives 255 at level 20. Levels outside
		/// 1..maxLevel give the end values, and a cap of 1 or less gives minValue
		/// </summary>
		protected static int GetStatForLevel(int minValue, int maxValue, int statLevel, int maxLevel)
		{
			if (maxLevel <= 1 || statLevel <= 1)
			{
				return minValue;
			}
			if (statLevel >= maxLevel)
			{
				return maxValue;
			}
			return minValue + (int)Math.Floor((double)(maxValue - minValue) * (statLevel - 1) / (maxLevel - 1));
		}
	}
}
