/*
 * Death controller that overrides Unspawn with an empty body, so nothing in the base version runs.
 */
using UnityEngine;
using DG.Tweening;

public class TreasureDeathController : EntityDeathController
{
    protected override void Unspawn()
    {
        return;
    }
}
