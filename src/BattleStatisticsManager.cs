/*
 * Counts battle events into one shared StatisticData object. Enemy activations and deactivations
 * arrive as EnemyManager events, and spawn points are recounted on every map load. Battle time
 * grows only while the phase manager reports the Battle phase, and other counters rise through the
 * public Add methods. LoadData swaps in a saved object, and later counts go into it.
 */
using System;
using UnityEngine;

/// <summary>
/// Counts what happens in the battle (time in battle, enemies, treasure, damage, skills, heroes
/// down, continues); a resumed quest takes the saved counts back.
/// </summary>
public class BattleStatisticsManager : SimpleSingleton<BattleStatisticsManager>
{
	[Serializable]
	public class StatisticData
	{
		/// <summary>
		/// Seconds spent in the Battle phase
		/// </summary>
		public float BattleTimer;

		/// <summary>
		/// Spawned counts enemy activations, while the spawn total counts spawn points over every
		/// loaded map.
		/// </summary>
		public int SpawnedEnemyCount;
		public int DefeatedEnemyCount;
		public int TotalEnemySpawnCount;

		public int TakenTreasure;
		public int TotalTreasure;

		public int TotalDoneDamage;
		public int SelfTakenDamage;
		public int TotalTakenDamage;

		public int SkillUsedCount;
		public int DefeatedUnitCount;
		public int ContinueUsedCount;
	}

	public StatisticData Statistics = new StatisticData();

	void Start()
	{
		SimpleSingleton<EnemyManager>.GetInstance.OnActivateEnemy += OnActivateEnemy;
		SimpleSingleton<EnemyManager>.GetInstance.OnDeactivateEnemy += OnDeactivateEnemy;
		SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded += CountEnemySpawnPoints;
		// Counts the map already present at Start; the subscription above adds the points of maps
		// loaded later.
		CountEnemySpawnPoints();
	}

	protected override void OnDestroy()
	{
		if (ASingleton<EnemyManager>.HasInstance())
		{
			SimpleSingleton<EnemyManager>.GetInstance.OnActivateEnemy -= OnActivateEnemy;
			SimpleSingleton<EnemyManager>.GetInstance.OnDeactivateEnemy -= OnDeactivateEnemy;
		}
		if (ASingleton<BattleMapLoader>.HasInstance())
		{
			SimpleSingleton<BattleMapLoader>.GetInstance.OnMapLoaded -= CountEnemySpawnPoints;
		}
		base.OnDestroy();
	}

	void Update()
	{
		// Time.deltaTime is scaled, so a timeScale of 0 adds no battle time.
		if (ASingleton<BattlePhaseManager>.HasInstance() && SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
		{
			Statistics.BattleTimer += Time.deltaTime;
		}
	}

	private void CountEnemySpawnPoints()
	{
		// Adds instead of replacing, so two maps with 5 and 3 spawn points give 8;
		// FindObjectsOfType finds only active objects.
		Statistics.TotalEnemySpawnCount += FindObjectsOfType<SpawnPoint_Enemy>().Length;
	}

	private void OnActivateEnemy(AEntityContainer enemy)
	{
		Statistics.SpawnedEnemyCount++;
	}

	private void OnDeactivateEnemy(AEntityContainer enemy)
	{
		// Every deactivation counts as a defeat.
		Statistics.DefeatedEnemyCount++;
	}

	/// <summary>
	/// Takes the saved counts back; null keeps the current ones
	/// </summary>
	public void LoadData(StatisticData data)
	{
		if (data != null)
		{
			// The saved object itself becomes the live one.
			Statistics = data;
		}
	}

	public void AddDoneDamage(int damage)
	{
		Statistics.TotalDoneDamage += damage;
	}

	public void AddTakenDamage(int damage)
	{
		Statistics.TotalTakenDamage += damage;
	}

	public void AddSelfTakenDamage(int damage)
	{
		Statistics.SelfTakenDamage += damage;
	}

	public void AddSkillUsed()
	{
		Statistics.SkillUsedCount++;
	}

	public void AddUnitDown()
	{
		Statistics.DefeatedUnitCount++;
	}

	public void AddContinueUsed()
	{
		Statistics.ContinueUsedCount++;
	}
}
