using System;

namespace Models
{
	/// <summary>
	/// Something given to the player, as a reply or a master row names it: num of the object
	/// (object_type, object_id)
	/// </summary>
	[Serializable]
	public class RewardInfo : WebModelBase, IRewardInfo
	{
		public int object_type;
		public int object_id { get; set; }
		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}

		/// <summary>
		/// The name of the object given, from its master row; empty when it has none
		/// </summary>
		public static string GetRewardName(IRewardInfo reward)
		{
			MasterDataContainer master = MonoSingleton<WebModelData>.GetInstance.MasterData;
			string name = null;
			switch (reward.ObjectType)
			{
			case ApiConstants.ObjectTypes.Card:
				MasterData_Card card = master.Cards.GetCardForCardId(reward.object_id);
				name = card != null ? card.card_name : null;
				break;
			case ApiConstants.ObjectTypes.Gadget:
				MasterData_Gadget gadget = master.Gadgets.GetGadgetForGadgetId(reward.object_id);
				name = gadget != null ? gadget.gadget_name : null;
				break;
			case ApiConstants.ObjectTypes.Item:
				MasterData_Item item = master.Items.GetItemForItemID(reward.object_id);
				name = item != null ? item.name : null;
				break;
			case ApiConstants.ObjectTypes.Stone:
				MasterData_Stone stone = master.Stones.GetStoneForStoneID(reward.object_id);
				name = stone != null ? stone.name : null;
				break;
			case ApiConstants.ObjectTypes.Ticket:
				MasterData_Ticket ticket = master.Tickets.GetMasterData_Ticket(reward.object_id);
				name = ticket != null ? ticket.name : null;
				break;
			}
			return name ?? string.Empty;
		}
	}
}
