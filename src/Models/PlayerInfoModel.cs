using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A player taking part in a quest, as the quest needs them: who (view_id, nickname) and the
	/// leader card they bring
	/// </summary>
	[Serializable]
	public class PlayerInfoModel : WebModelBase
	{
		public string view_id;
		public string nickname;
		public UserCard main;

		/// <summary>
		/// The player's level and the Unix time (seconds) of their last login, as the friend lists show them
		/// </summary>
		public int level;
		public int login_ts;

		/// <summary>
		/// The deck the player brings (UserDeck.deck_id); 0 for a support, who brings its main card
		/// </summary>
		public int deck_id;

		/// <summary>
		/// The cards of the deck in slot order; a null entry is an empty slot
		/// </summary>
		public List<UserCard> characters = new List<UserCard>();

		/// <summary>
		/// True while the player is in the quest's room
		/// </summary>
		public bool IsOnline { get; set; }

		/// <summary>
		/// True when the player was still in the room as the battle ended
		/// </summary>
		public bool WasOnlineOnEnd { get; set; }

		/// <summary>
		/// True for the model of this device's player
		/// </summary>
		public bool IsMine()
		{
			return !string.IsNullOrEmpty(view_id) && view_id == MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id;
		}

		/// <summary>
		/// The luck of all the player's characters
		/// </summary>
		public int GetTotalLuck()
		{
			int luck = 0;
			foreach (UserCard card in characters)
			{
				if (card != null)
				{
					luck += card.luck;
				}
			}
			return luck;
		}

		/// <summary>
		/// The rarity (rarity_id) of all the player's characters
		/// </summary>
		public int GetRarity()
		{
			int rarity = 0;
			foreach (UserCard card in characters)
			{
				if (card != null && card.Card != null)
				{
					rarity += card.Card.rarity_id;
				}
			}
			return rarity;
		}

		/// <summary>
		/// This device's player (its level, logged in now) with the current deck's cards
		/// </summary>
		public static PlayerInfoModel GenerateMyModel()
		{
			UserInfos infos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
			var player = new PlayerInfoModel();
			player.view_id = infos.view_id;
			player.nickname = infos.nickname;
			player.level = infos.level;
			player.login_ts = (int)ApiManager.GetCurrentServerTimeStamp();
			UserDeck deck = infos.CurrentDeck;
			if (deck != null)
			{
				player.deck_id = deck.deck_id;
				foreach (UserDeckCharacter slot in deck.characters)
				{
					player.characters.Add(slot != null ? slot.MainCard : null);
				}
			}
			player.main = player.characters.Count > 0 ? player.characters[0] : null;
			return player;
		}

		/// <summary>
		/// A support player from the support list's row
		/// </summary>
		public static PlayerInfoModel GenerateFromFriendModel(UserFriendModel friend)
		{
			var player = new PlayerInfoModel();
			player.view_id = friend.user.view_id;
			player.nickname = friend.user.nickname;
			player.level = friend.user.level;
			player.login_ts = friend.user.login_ts;
			player.main = friend.main;
			player.characters.Add(friend.main);
			return player;
		}
	}
}
