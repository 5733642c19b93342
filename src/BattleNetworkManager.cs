/*
 * Turns network failures during a battle into an exit from it. While enabled, it listens to the
 * NetworkManager's master-switch, player-disconnect and error events. Before the Outro phase, an
 * error or a master client switch leaves the room, sets time scale to zero and opens an OK dialog,
 * and confirming that dialog exits with the master-switch result. A single player's disconnect
 * only marks that player offline.
 */
using UnityEngine;

public class BattleNetworkManager : SimpleSingleton<BattleNetworkManager>
{
	public bool ChangedMasterClient
	{
		get; private set;
	}

    void OnEnable()
    {
        MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction += OnMasterClientSwitchedAction;
        MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction += OnPhotonPlayerDisconnected;
        MonoSingleton<NetworkManager>.GetInstance.OnErrorAction += OnNetworkError;
    }

    void OnDisable()
    {
        if (ASingleton<NetworkManager>.HasInstance())
        {
            MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction -= OnMasterClientSwitchedAction;
            MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction -= OnPhotonPlayerDisconnected;
            MonoSingleton<NetworkManager>.GetInstance.OnErrorAction -= OnNetworkError;
        }
    }

    void OnNetworkError(string error)
    {
        DoNetworkDisconnectMessage(error);
    }

    void OnMasterClientSwitchedAction(PhotonPlayer newPlayer)
    {
        DoNetworkDisconnectMessage(Localization.Get("ERROR_PHOTON_MASTERCLIENT_LEFT"));
        // Set even when the phase check in DoNetworkDisconnectMessage skips the dialog.
        ChangedMasterClient = true;
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Relies on the declaration order of States, so every phase before Outro counts as in
        // battle.
        if (SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState < BattlePhaseManager.States.Outro)
        {
            var networkPlayer = NetworkPlayerLoader.GetNetworkPlayerDeck(player);
            if (networkPlayer != null)
            {
                networkPlayer.PlayerInfoModel.IsOnline = false;
            }
        }
    }

	void DoNetworkDisconnectMessage(string error)
	{
        if (SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState < BattlePhaseManager.States.Outro)
        {
            NetworkManager.LeaveRoomAndDisconnect();

            MonoSingleton<TimeManager>.GetInstance.SetTimeScale(0, 0);

            DialogManager.OpenDialog_OK(error, OnConfirm_MasterSwitch, true);
        }
    }

    void OnConfirm_MasterSwitch()
    {
        // ExitGame ignores the call while an exit is already running.
        SimpleSingleton<BattleGameManager>.GetInstance.ExitGame(BattlePhaseManager.Results.CancelBattleFromMasterSwitch);
    }
}
