/// <summary>
/// Satisfied once the enemy manager reports no essential enemies remaining.
/// </summary>
public class EndGameCondition_Extermination : AEndGameCondition
{
    protected override bool DoCheck()
    {
        return !SimpleSingleton<EnemyManager>.GetInstance.IsEssentialEnemyRemaining();
    }
}
