/// <summary>
/// Satisfied once the battle timer reaches targetTimer; the constructor overwrites the default of
/// 20 seconds. Design only picks which UI timer Update refreshes with the elapsed time and target,
/// the time-limit one or the survive one; DoCheck is the same for both. For a target of 90, the
/// condition turns true on the first update with 90 or more seconds elapsed.
/// </summary>
public class EndGameCondition_Timer : AEndGameCondition
{
    public float targetTimer = 20f;

    public enum TimerDesign
    {
        Survive,
        TimeLimit,
    }
    public TimerDesign Design { get; private set; }

    public EndGameCondition_Timer(float time, TimerDesign design)
    {
        this.targetTimer = time;
        this.Design = design;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (Design == TimerDesign.TimeLimit)
        {
            SimpleSingleton<BattleUIController>.GetInstance.TimerUIController_TimeLimit.SetValue(SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.BattleTimer, targetTimer);
        }
        else if (Design == TimerDesign.Survive)
        {
            SimpleSingleton<BattleUIController>.GetInstance.TimerUIController_Survive.SetValue(SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.BattleTimer, targetTimer);
        }
    }

    protected override bool DoCheck()
    {
        return SimpleSingleton<BattleStatisticsManager>.GetInstance.Statistics.BattleTimer >= targetTimer;
    }
}
