/// <summary>
/// Satisfied when the drop manager's objective item count reaches the constructor's target; for a
/// target of 3, a count of 2 fails and 3 passes. Each Update first refreshes the rescue counter UI
/// with the current count and the target.
/// </summary>
public class EndGameCondition_Item : AEndGameCondition
{
    int TargetItemCount;

    public EndGameCondition_Item(int targetItemCount)
    {
        this.TargetItemCount = targetItemCount;
    }

    protected override bool DoCheck()
    {
        return SimpleSingleton<BattleDropManager>.GetInstance.ObjectiveItemCount >= TargetItemCount;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        SimpleSingleton<BattleUIController>.GetInstance.RescueItemCounter.SetValue(SimpleSingleton<BattleDropManager>.GetInstance.ObjectiveItemCount, TargetItemCount);
    }
}
