using System;
using System.Collections.Generic;
using Models;

/// <summary>
/// The luck bonus one player of the quest got, in the quest/end reply ("luck_reward"): the player
/// (view_id) and the rewards
/// </summary>
[Serializable]
public class LuckRewardInfo : WebModelBase
{
	public string view_id;
	public List<RewardInfo> reward = new List<RewardInfo>();
}
