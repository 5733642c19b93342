using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A deck as the battle plays it: its owner and one battle model per card slot (null for an
	/// empty slot)
	/// </summary>
	[Serializable]
	public class CurrentBattleDeck
	{
		public PlayerInfoModel PlayerOwner { get; private set; }

		public List<BattleCharacterModel> Characters { get; private set; }

		public CurrentBattleDeck(PlayerInfoModel owner)
		{
			PlayerOwner = owner;
			Characters = new List<BattleCharacterModel>();
			if (owner != null)
			{
				foreach (UserCard card in owner.characters)
				{
					Characters.Add(card != null ? new BattleCharacterModel(card) : null);
				}
			}
		}

		/// <summary>
		/// A deck of this device's player holding the master's first card at level 1, for a battle
		/// scene started without a quest
		/// </summary>
		public static CurrentBattleDeck GenerateDummy()
		{
			var owner = new PlayerInfoModel();
			owner.view_id = MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id;
			owner.nickname = MonoSingleton<WebModelData>.GetInstance.UserInfos.nickname;

			var deck = new CurrentBattleDeck(owner);
			List<MasterData_Card> cards = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.Cards;
			if (cards.Count > 0)
			{
				deck.Characters.Add(new BattleCharacterModel(new PlayerCharacterModel(cards[0], 1, 1)));
			}
			return deck;
		}
	}
}
