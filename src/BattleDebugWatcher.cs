/*
 * Provides a debug-menu page for battles. It keeps a quest level override in a public static field
 * that other code can read. While BattleScene is the current scene, it also shows map progress and
 * battle statistics, with buttons that force a win or a loss or switch to the next map.
 */
using UnityEngine;

public class BattleDebugWatcher : ADebugWatcher {

    /// <summary>
    /// Stays 0 until set here; the editor allows 0–999 in steps of 5.
    /// </summary>
    public static int QuestLevelOverride;

    private Vector2 scrollViewPos = Vector2.zero;

    public BattleDebugWatcher()
    {
    }

    public override string Title
    {
        get { return "Battle Watcher"; }
    }

    protected override void OnDisplayGUI()
    {
        // The helper's return is stored on every pass, so whatever the field leaves in currValue
        // becomes the override, even when DoSetValue reports no change.
        QuestLevelOverride = DoQuestLevelSet("Quest Level", QuestLevelOverride, 5, 0, 999);

        // The scroll view is begun and ended inside this check, so outside BattleScene none of the
        // battle singletons are touched.
        if (SceneHelper.IsCurrentSceneName("BattleScene"))
        {
            scrollViewPos = GUILayout.BeginScrollView(scrollViewPos);

            // The map index is shown 1-based: index 0 out of 3 maps reads (1 / 3).
            GUILayout.Label(string.Format("Current scene : {0} ({1} / {2})", SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapName, SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapIndex + 1, SimpleSingleton<BattleMapLoader>.GetInstance.MapCount));
            GUILayout.Label("Battle Time : " + SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.BattleTimer);
            GUILayout.Label(string.Format("Enemy defeated : {0} / {1} - potential : {2}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.DefeatedEnemyCount, SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.SpawnedEnemyCount, SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.TotalEnemySpawnCount));
            GUILayout.Label(string.Format("Treasure box : {0} / {1}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.TakenTreasure, SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.TotalTreasure));
            GUILayout.Label(string.Format("Damage done : {0}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.TotalDoneDamage));
            GUILayout.Label(string.Format("Damage received : (SELF) {0} - (TOTAL) {1}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.SelfTakenDamage, SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.TotalTakenDamage));
            GUILayout.Label(string.Format("Skill used : {0}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.SkillUsedCount));
            GUILayout.Label(string.Format("Unit KOed : {0}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.DefeatedUnitCount));
            GUILayout.Label(string.Format("Continue used : {0}", SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.ContinueUsedCount));

            bool button_pressed;
            button_pressed = GUILayout.Button("FORCE WIN", GUILayout.MinHeight(40));
            if (button_pressed)
            {
                // Needs an EndGameWatcher in the scene, since FindObjectOfType returns null when
                // there is none.
                Object.FindObjectOfType<EndGameWatcher>().setWin();
            }

            button_pressed = GUILayout.Button("FORCE LOSE", GUILayout.MinHeight(40));
            if (button_pressed)
            {
                Object.FindObjectOfType<EndGameWatcher>().setLose();
            }

            button_pressed = GUILayout.Button("GO TO NEXT MAP", GUILayout.MinHeight(40));
            if (button_pressed)
            {
                SimpleSingleton<BattlePhaseManager>.GetInstance.SetMapSwitch();
            }
            GUILayout.EndScrollView();
        }

        GUILayout.Space(20);
    }

    #region Utils Wacher methods
    /// <summary>
    /// Writes QuestLevelOverride directly on a change and also returns the value, so the caller's
    /// assignment keeps edits that DoSetValue did not flag.
    /// </summary>
    private int DoQuestLevelSet(string label, int currValue, int step, int minValue, int maxValue)
    {
        DoValuedTextFieldDisplay(label, ref currValue);
        GUILayout.BeginHorizontal();
        bool changed = DoSetValue(ref currValue, step, minValue, maxValue);
        if (changed)
        {
            QuestLevelOverride = currValue;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        return currValue;
    }
    #endregion
}
