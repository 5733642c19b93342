using UnityEngine;

/// <summary>
/// The way to the next map; the directional arrow leads to it once no enemy is left. The player's
/// hero reaching it (its trigger) then starts the map switch, here and, online, on the other
/// devices (BattleMapSwitchStart).
/// </summary>
public class NextMapWarpPoint : AGamePlayPoint
{
	void OnTriggerEnter(Collider other)
	{
		AEntityContainer player = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer;
		if (player == null || other.GetComponentInParent<EntityController>() != player.Entity)
			return;
		if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle || SimpleSingleton<EnemyManager>.GetInstance.IsEssentialEnemyRemaining())
			return;

		if (NetworkManager.IsConnected)
			NetworkManager.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.BattleMapSwitchStart, PhotonTargets.Others);
		SimpleSingleton<BattlePhaseManager>.GetInstance.SetMapSwitch();
	}
}
