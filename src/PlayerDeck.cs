/*
 * Groups one team's characters. One character is active and receives the deck's input type; the
 * others have no input and are put to sleep when added. Switching moves the next living character
 * to the current character's position, plays effects and voices, and, when this client owns the
 * deck, sends the new index over Photon so remote copies switch the same slot. Respawn is relayed
 * the same way. A character's death triggers an automatic switch, or the deck-death event when
 * none are left alive. Every frame, inactive living characters regenerate SP.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerDeck : MonoBehaviour
{
	/// <summary>
	/// Each event wraps a private delegate, so only this class can null-check and invoke it.
	/// </summary>
	private Action<AEntityContainer> onSwitchActiveEvent;
	public event Action<AEntityContainer> OnSwitchActiveEntity
	{
		add
		{
			onSwitchActiveEvent += value;
		}
		remove
		{
			onSwitchActiveEvent -= value;
		}
	}

	private Action<PlayerDeck> onDeckRespawnAction;
	public event Action<PlayerDeck> OnDeckRespawn 
	{
		add
		{
			onDeckRespawnAction += value;
		}
		remove
		{
			onDeckRespawnAction -= value;
		}
	}

	private Action<PlayerDeck> onDeckDeathAction;
	public event Action<PlayerDeck> OnDeckDeath
	{
		add
		{
			onDeckDeathAction += value;
		}
		remove
		{
			onDeckDeathAction -= value;
		}
	}

	public AEntityContainer ActivePlayer { get; private set; }
	public int ActivePlayerIndex { get; private set; }

	public EntityContainer_Input.InputTypes InputType { get; private set; }
	public bool IsDead { get; private set; }

	public PhotonPlayer PhotonPlayer { get; private set; }
	public PhotonView PhotonView { get; private set; }

	public Models.PlayerInfoModel PlayerInfoModel { get; private set; }

	[HideInInspector]
	public List<AEntityContainer> OtherPlayers = new List<AEntityContainer>();

	[HideInInspector]
	public List<AEntityContainer> Players = new List<AEntityContainer>();

	private void Awake()
	{
		// SetOwner writes the view ID into this PhotonView, so it must run after Awake.
		this.PhotonView = GetComponent<PhotonView>();
		this.InputType = EntityContainer_Input.InputTypes.None;
	}

	public void SetOwner(PhotonPlayer photonPlayer, int viewID, int[] playerViewIDs)
	{
		this.PhotonPlayer = photonPlayer;
		this.PhotonView.viewID = viewID;

		for (int i = 0; i < this.Players.Count; i++)
		{
			// Missing or negative IDs leave that character's ownership unchanged. For example, {5,
			// -1} with three characters only sets Players[0].
			if (playerViewIDs.Length > i && playerViewIDs[i] >= 0)
			{
				this.Players[i].SetOwner(this.PhotonPlayer, playerViewIDs[i]);
			}
		}
	}

	public void SetOwnerModel(Models.PlayerInfoModel ownerInfoModel)
	{
		this.PlayerInfoModel = ownerInfoModel;
	}

	public bool IsValid()
	{
		// True if at least one character reports valid; an empty deck gives false.
		var player = this.Players.Exists(x => x.IsValid());
		return player;
	}

	public bool HasAnyAlivePlayer()
	{
		return Players.Exists(x => !x.Entity.DeathController.IsDead);
	}

	public void SetAsInputType(EntityContainer_Input.InputTypes inputType)
	{
		this.InputType = inputType;
		// Only the active character takes the new input type; the others keep none until they are
		// switched in.
		if (this.ActivePlayer != null)
		{
			this.ActivePlayer.Input.SetAsInputType(this.InputType);
		}
	}

	public void Respawn()
	{
		// Only the owner sends the RPC (isMine check). A remote copy that receives it calls
		// Respawn here but does not send it on.
		NET_SendRespawn();

		for (int i = 0; i < this.Players.Count; i++)
		{
			this.Players[i].Respawn();
			// After respawn, only the active character takes the deck's input; every other
			// character is set to none.
			if (this.Players[i] == ActivePlayer)
			{
				this.Players[i].Input.SetAsInputType(this.InputType);
			}
			else
			{
				this.Players[i].Input.SetAsNone();
			}
		}

		// IsDead is cleared before the respawn event fires, so listeners see a live deck.
		this.IsDead = false;
		if (this.onDeckRespawnAction != null)
		{
			this.onDeckRespawnAction(this);
		}
	}

	private void SetActivePlayer(AEntityContainer entity)
	{
		// Setting the same entity again does nothing and raises no switch event.
		if (entity != ActivePlayer)
		{
			ActivePlayer = entity;
			ActivePlayerIndex = Players.IndexOf(ActivePlayer);
			if (this.onSwitchActiveEvent != null)
			{
				this.onSwitchActiveEvent(this.ActivePlayer);
			}
		}
	}

	public void AddEntity(AEntityContainer newEntity)
	{
		// Duplicates are ignored, so the death handler is never subscribed twice for one
		// character.
		if (Players.Contains(newEntity) == true)
		{
			return;
		}

		newEntity.gameObject.SetLayerRecursively(10);
		newEntity.Entity.DeathController.OnUnspawn += OnPlayerDeath;
		Players.Add(newEntity);
		// The first character added becomes active with the deck's input type; later ones get no
		// input and are put to sleep.
		if (ActivePlayer == null)
		{
			SetActivePlayer(newEntity);
			newEntity.Input.SetAsInputType(InputType);
		}
		else
		{
			OtherPlayers.Add(newEntity);
			newEntity.Input.SetAsNone();
			newEntity.Loader.SetAsleep ();
		}
	}

	public void OnStartMapSwitch()
	{
		for (int i = 0; i < this.Players.Count; i++)
		{
			this.Players[i].OnStartMapSwitch();
		}
	}

	public void OnEndMapSwitch()
	{
		// Every character takes the spawn point of the first one, so Players must not be empty
		// here.
		int switchPointIndex = this.Players[0].Loader.SpawnPointIndex;
		var spawnPoint = SimpleSingleton<PlayerManager>.GetInstance.GetSpawnPoint(switchPointIndex);
		for (int i = 0; i < this.Players.Count; i++)
		{
			this.Players[i].Loader.SetSpawnPoint(spawnPoint, switchPointIndex);
			this.Players[i].OnEndMapSwitch();
		}
	}

	public void Deactivate()
	{
		for (int i = 0; i < this.Players.Count; i++)
		{
			this.Players[i].gameObject.SetActive(false);
		}
	}

	public bool CanSwitchToNextPlayer()
	{
		// With no active character, switching is always allowed.
		if (ActivePlayer != null)
		{
			if (ActivePlayer.Input.Input != null 
			    && ActivePlayer.Input.Input.CommandController.HasCommand == true)
			{
				return false;
			}

			if (ActivePlayer.Entity.KnockbackController != null 
			    && ActivePlayer.Entity.KnockbackController.IsInKnockback == true)
			{
				return false;
			}

			if (ActivePlayer.Entity.AbilityController != null && ActivePlayer.Entity.AbilityController.CanSwitchCharacter == false)
			{
				return false;
			}
		}

		return true;
	}

	public bool SwitchToPlayerIndex(int playerTargetIndex)
	{
		// Returns false for an index out of range, a dead target, or the character already active.
		// Past these checks, ActivePlayer must be set.
		if (playerTargetIndex < 0 || Players.Count <= playerTargetIndex)
		{
			return false;
		}

		if (Players[playerTargetIndex].Entity.DeathController.IsDead)
		{
			return false;
		}

		if (ActivePlayer == Players[playerTargetIndex])
		{
			return false;
		}

		// The position is captured before the current character is hidden; the incoming character
		// is warped there.
		var nextPlayerPosition = ActivePlayer.Entity.LocalTransform.position;
		var nextPlayerForward = ActivePlayer.Entity.LocalTransform.forward;

		var switchFX = SimpleSingleton<BattleFXManager>.GetInstance.GetFXForType(BattleFXManager.CommonFXTypes.PlayerSwitch);
		if (switchFX != null)
		{
			switchFX.Play(nextPlayerPosition, nextPlayerForward, true);
		}

		ActivePlayer.Input.SetAsNone();
		ActivePlayer.Entity.gameObject.SetActive(false);

		SetActivePlayer(Players[playerTargetIndex]);
		ActivePlayer.Entity.WarpToPosition(nextPlayerPosition, nextPlayerForward);
		ActivePlayer.Loader.WakeUp();
		ActivePlayer.Entity.gameObject.SetActive(true);
		ActivePlayer.Input.SetAsInputType(InputType);

		// Only the owner broadcasts. NET_ReceiveActivePlayerSwitch calls this method too, but a
		// remote copy is not isMine, so it does not echo the switch.
		NET_SendActivePlayerSwitch(playerTargetIndex);
		return true;
	}

	public void DoChainChange()
	{
		// A chain starts only while the current command is a skill, no chain is already running
		// and the active character is valid.
		if (ActivePlayer.Input.Input.CommandController.CurrentCommand != null && ActivePlayer.Input.Input.CommandController.CurrentCommand.playerAction == EntityCommandController.PlayerActions.Skill && !isInChainChange
		    && ActivePlayer.IsValid())
		{
			StartCoroutine(ChainChange_IE());
		}
	}

	/// <summary>
	/// Set for the whole chain coroutine, so DoChainChange cannot start a second one meanwhile.
	/// </summary>
	private bool isInChainChange = false;
	private IEnumerator ChainChange_IE()
	{
		isInChainChange = true;
		// Waits frame by frame until the skill command ends or the skill controller allows an
		// override. It then switches with force, which bypasses CanSwitchToNextPlayer.
		while(ActivePlayer.Input.Input.CommandController.CurrentCommand != null && ActivePlayer.Input.Input.CommandController.CurrentCommand.playerAction == EntityCommandController.PlayerActions.Skill)
		{
			if (ActivePlayer.Entity.SkillController.AllowCommandOverride)
			{
				break;
			}
			yield return null;
		}
		bool switched = SwitchToNextPlayer(true);
		if (switched && ActivePlayer.Entity.SkillController != null)
		{
			int i;
			// Searches from the last skill down to index 1 for one with enough SP. With three
			// skills and neither 2 nor 1 affordable, the loop ends with i at 0, and skill 0 is
			// used.
			for (i = (ActivePlayer.Entity.SkillController.ActiveSkillList.Count - 1); i > 0; i--)
			{
				bool hasSpToUse = ActivePlayer.Entity.SkillController.ActiveSkillList[i].HasEnoughSP;
				if (hasSpToUse)
				{
					break;
				}
			}

			if (i >= 0)
			{
				int animID = ActivePlayer.Entity.SkillController.ActiveSkillList[i].SkillData.AnimationID;
				ActivePlayer.Input.Input.DoSkill(i, animID, true);
			}
		}
		isInChainChange = false;
		yield break;
	}

	public bool SwitchToNextPlayer()
	{
		return SwitchToNextPlayer(false);
	}

	public bool SwitchToNextPlayer(bool forceSwitch)
	{
		if (!forceSwitch && !this.CanSwitchToNextPlayer())
		{
			return false;
		}

		// The next living character in slot order, wrapping around: with 3 characters, index 0
		// active and index 1 dead, the next is index 2. If ActivePlayer is not in the list, IndexOf
		// gives -1, so the search starts at 0.
		int activeIndex = Players.IndexOf(ActivePlayer);
		int nextIndex = activeIndex;
		for (int step = 1; step <= Players.Count; step++)
		{
			nextIndex = (activeIndex + step) % Players.Count;
			if (!Players[nextIndex].Entity.DeathController.IsDead)
			{
				break;
			}
		}

		// Both controllers are stored before the early return, for use by the voice methods that
		// follow.
		ActivePlayerController = ActivePlayer.Entity;
		NextPlayerController = Players[nextIndex].Entity;

		// If every other character is dead, the search ends back on the active index after
		// Players.Count steps, so nothing switches.
		if (Players[nextIndex] == ActivePlayer)
		{
			return false;
		}

		bool isSwitched = SwitchToPlayerIndex(nextIndex);
		if (isSwitched)
		{
			CharaSwitchVoice();
			SoundManager.PlayBattleSE(Constants.BattleSE.CharacterSwitch);
		}

		return isSwitched;
	}

	public AEntityContainer GetInactivePlayer()
	{
		// Returns the next slot after the active one, wrapping around and ignoring death. A
		// single-character deck returns null.
		int nextIndex = Players.IndexOf(ActivePlayer) + 1;
		if (Players.Count <= nextIndex)
		{
			nextIndex = 0;
		}

		if (Players[nextIndex] == ActivePlayer)
		{
			return null;
		}

		return Players[nextIndex];
	}

	EntityController ActivePlayerController, NextPlayerController;
	/// <summary>
	/// IsCanPlayVoice stops a second ChangeAfterVoice from queuing a reply while one is already
	/// waiting.
	/// </summary>
	bool IsCanPlayVoice = true;
	void CharaSwitchVoice()
	{
		// The outgoing character speaks first; which voice type it uses depends on whether the
		// incoming character is a Teacher.
		SoundManager.StopAllVoice();
		int voicetype;

		if (CharaTypeCheck(NextPlayerController.CharacteristicsController.UserCharacter.voice_id) == Constants.CharaType.Teacher)
		{
			voicetype = 9;
		}
		else
		{
			voicetype = 8;
		}

		ActivePlayerController.VoiceController.SetBattleVoice(voicetype, EntityVoiceController.VoicePriorities.Switch);
		StartCoroutine(ChangeAfterVoice());
	}

	IEnumerator ChangeAfterVoice()
	{
		if (!IsCanPlayVoice)
			yield break;
		IsCanPlayVoice = false;
		// Polls every 0.1 s until no voice is playing, then the incoming character answers.
		while (SoundManager.VoicePlayingCheck())
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		int voicetype;

		if (CharaTypeCheck(ActivePlayerController.CharacteristicsController.UserCharacter.voice_id) == Constants.CharaType.Teacher)
		{
			voicetype = 7;
		}
		else
		{
			voicetype = 6;
		}
		
		NextPlayerController.VoiceController.SetBattleVoice(voicetype, EntityVoiceController.VoicePriorities.Switch);
		IsCanPlayVoice = true;
		
	}
	
	public Constants.CharaType CharaTypeCheck(int charaID)
	{
		// Floors the ID to its thousand: 3042 becomes 3.042, then 3, then 3000, which gives
		// Teacher. Any group not listed, such as 2000, falls through to Enemy.
		switch((int)Mathf.FloorToInt( charaID  / 1000f ) * 1000)
		{
			case 1000: return Constants.CharaType.Students;
			case 3000: return Constants.CharaType.Teacher;
			case 5000: return Constants.CharaType.Enemy;
		}

		return Constants.CharaType.Enemy;
	}

	private void OnPlayerDeath()
	{
		SimpleSingleton<BattleStatisticsManager>.GetInstance.AddUnitDown();

		// If another character is alive, the deck is forced to switch; otherwise it is marked dead
		// and the deck-death event fires.
		if (this.HasAnyAlivePlayer())
		{
			this.SwitchToNextPlayer(true);
		}
		else
		{
			this.IsDead = true;
			if (this.onDeckDeathAction != null)
			{
				this.onDeckDeathAction(this);
			}
		}
	}

	private void RegenSP()
	{
		for (int i = 0; i < Players.Count; i++)
		{
			// Only living characters that are not active regenerate SP, once per frame through
			// Update.
			if (Players[i] != ActivePlayer && !Players[i].Entity.DeathController.IsDead)
			{
				Players[i].Entity.CharacteristicsController.UpdateSPRegen();
			}
		}
	}
	
	private void Update()
	{
		RegenSP();
	}
	
	private void NET_SendActivePlayerSwitch(int playerTargetIndex)
	{
		// Only the owner sends, so remote copies applying the switch do not send it back.
		if (this.PhotonView != null && NetworkManager.IsConnected && this.PhotonView.isMine)
		{
			this.PhotonView.RPC("NET_ReceiveActivePlayerSwitch", PhotonTargets.Others, playerTargetIndex);
		}
	}

	private void NET_SendRespawn()
	{
		if (this.PhotonView != null && NetworkManager.IsConnected && this.PhotonView.isMine)
		{
			this.PhotonView.RPC("NET_ReceiveRespawn", PhotonTargets.Others);
		}
	}

	[PunRPC]
	public void NET_ReceiveActivePlayerSwitch(int playerTargetIndex)
	{
		// The switch is applied by index, so both sides must hold the characters in the same
		// order.
		this.SwitchToPlayerIndex(playerTargetIndex);
	}

	[PunRPC]
	public void NET_ReceiveRespawn()
	{
		this.Respawn();
	}
}
