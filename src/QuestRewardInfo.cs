using System;
using Models;

/// <summary>
/// The quest's own reward in the quest/end reply ("quest_reward"): coins, user exp and hero points
/// </summary>
[Serializable]
public class QuestRewardInfo : WebModelBase
{
	public int coin;
	public long exp;
	public int point;
}
