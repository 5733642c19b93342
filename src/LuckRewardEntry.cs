/*
 * Battle result entry subclass used for luck rewards; it adds no members.
 */
using UnityEngine;

public class LuckRewardEntry : BattleResultEntry
{
}
