using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// One character slot of a deck: the user card in it and the user gadgets it holds
	/// </summary>
	[Serializable]
	public class UserDeckCharacter : WebModelBase
	{
		public int user_card_id;
		public List<int> gadget_id = new List<int>();

		/// <summary>
		/// The user card in the slot, null when the player does not own it (or the slot is empty)
		/// </summary>
		/// <summary>
		/// The user's gadgets of gadget_id, in order; ids the user does not hold are left out
		/// </summary>
		public List<UserGadget> Gadgets
		{
			get
			{
				List<UserGadget> gadgets = new List<UserGadget>();
				foreach (int id in gadget_id)
				{
					UserGadget gadget = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserGadgetForID(id);
					if (gadget != null)
					{
						gadgets.Add(gadget);
					}
				}
				return gadgets;
			}
		}

		public UserCard MainCard
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCardForID(user_card_id); }
		}
	}
}
