/*
 * Writes battle-start and online membership messages to the battle log. While enabled, it follows
 * the player manager's network deck add and remove events. Start waits for the world to be ready,
 * then writes a welcome line followed by either a room summary for online quests or a solo-mode
 * line. Every write goes through WriteToBattleLog, which drops the message when no
 * BattleLogManager exists.
 */
using System.Collections;
using UnityEngine;

public class BattleLogWriter : MonoBehaviour
{
    void OnEnable()
    {
        SimpleSingleton<PlayerManager>.GetInstance.OnAddNetworkPlayerDeck += onAddNetworkPlayer;
        SimpleSingleton<PlayerManager>.GetInstance.OnRemoveNetworkPlayerDeck += onRemoveNetworkPlayer;
    }

    void OnDisable()
    {
        // Unsubscribes only while a PlayerManager instance exists, so teardown after it is gone
        // skips the removal.
        if (ASingleton<PlayerManager>.HasInstance())
        {
            SimpleSingleton<PlayerManager>.GetInstance.OnAddNetworkPlayerDeck -= onAddNetworkPlayer;
            SimpleSingleton<PlayerManager>.GetInstance.OnRemoveNetworkPlayerDeck -= onRemoveNetworkPlayer;
        }
    }

    IEnumerator Start()
    {
        while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
        {
            yield return null;
        }
        WriteToBattleLog("***** WELCOME *****", BattleLogManager.BattleLogTypes.Default);

        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest)
        {
            // An online quest that is not currently in a room writes only the welcome line.
            if (PhotonNetwork.inRoom && PhotonNetwork.room != null)
            {
                var message = string.Format("ONLINE in room : {0} with {1} players", PhotonNetwork.room.name, PhotonNetwork.room.playerCount);
                WriteToBattleLog(message, BattleLogManager.BattleLogTypes.Online);
            }
        }
        else
        {
            WriteToBattleLog("***** SOLO MODE *****", BattleLogManager.BattleLogTypes.Default);
        }
    }

    //Event callbacks
    void onAddNetworkPlayer(PlayerDeck playerDeck)
    {
        // The player count is read from the room when the event fires.
        var message = string.Format("{0} joined the game ! Now {1} player(s)", 
                                    playerDeck.ActivePlayer.PhotonPlayer.name,
                                    PhotonNetwork.room.playerCount);
        WriteToBattleLog(message, BattleLogManager.BattleLogTypes.Online);
    }

    void onRemoveNetworkPlayer(PlayerDeck playerDeck)
    {
        var message = string.Format("{0} left the game ! Now {1} player(s)",
                                    playerDeck.ActivePlayer.PhotonPlayer.name,
                                    PhotonNetwork.room.playerCount);
        WriteToBattleLog(message, BattleLogManager.BattleLogTypes.Online);   
    }

    void WriteToBattleLog(string message, BattleLogManager.BattleLogTypes logType)
    {
        // Without a log manager the message is silently discarded.
        if (ASingleton<BattleLogManager>.HasInstance())
        {
            SimpleSingleton<BattleLogManager>.GetInstance.AddLog(message, logType);
        }
    }

}
