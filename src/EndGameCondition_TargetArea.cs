/*
 * Satisfied when at least one SafeArea in the scene reports IsTriggered. The areas are gathered in
 * OnLevelLoaded, so until that runs the list is empty and the check fails.
 */
using UnityEngine;
using System.Collections.Generic;
public class EndGameCondition_TargetArea : AEndGameCondition
{
    public List<AEntityContainer> EnteredEntities = new List<AEntityContainer>();

    List<SafeArea> SafeAreas = new List<SafeArea>();

    public override void OnLevelLoaded()
    {
        base.OnLevelLoaded();

        // Cleared first, so areas from an earlier level do not linger.
        SafeAreas.Clear();
        SafeAreas.AddRange(GameObject.FindObjectsOfType<SafeArea>());
    }

    protected override bool DoCheck()
    {
        var areaCount = 0;
        for(int i = 0; i < SafeAreas.Count; i++)
        {
            if (SafeAreas[i].IsTriggered)
            {
                areaCount++;
            }
        }

        return areaCount > 0;
    }
}
