using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the skill buttons of the player's active character: one SkillUISet per character, the
/// current one shown, the others hidden.
/// </summary>
public class SkillUIManager : MonoBehaviour
{
	public SkillUISet SkillUISetPrefab;
	public Transform SkillSetHolder;
	public UITweener ChainChangeTweener;

	/// <summary>
	/// The set of the player's active character, null before one is loaded
	/// </summary>
	public SkillUISet CurrentSkillSet { get; private set; }

	private Dictionary<AEntityContainer, SkillUISet> skillSets = new Dictionary<AEntityContainer, SkillUISet>();

	void Start()
	{
		PlayerManager.GetInstance.OnSwitchMyEntity += OnSwitchMyEntity;
		OnSwitchMyEntity(PlayerManager.GetInstance.MyPlayer);
	}

	void OnDestroy()
	{
		if (ASingleton<PlayerManager>.HasInstance())
		{
			PlayerManager.GetInstance.OnSwitchMyEntity -= OnSwitchMyEntity;
		}
	}

	private void OnSwitchMyEntity(AEntityContainer entity)
	{
		if (CurrentSkillSet != null)
		{
			CurrentSkillSet.SetActive(false);
		}
		CurrentSkillSet = null;

		if (entity == null || entity.Entity == null || SkillUISetPrefab == null)
		{
			return;
		}

		SkillUISet skillSet;
		if (!skillSets.TryGetValue(entity, out skillSet) || skillSet == null)
		{
			var obj = Instantiate(SkillUISetPrefab.gameObject);
			obj.transform.SetParent(SkillSetHolder != null ? SkillSetHolder : transform, false);
			skillSet = obj.GetComponent<SkillUISet>();
			skillSet.Initialize(entity.Entity);
			skillSets[entity] = skillSet;
		}

		CurrentSkillSet = skillSet;
		CurrentSkillSet.SetActive(true);
	}

	/// <summary>
	/// Plays the chain change notice
	/// </summary>
	public void DisplayChainChange()
	{
		if (ChainChangeTweener != null)
		{
			ChainChangeTweener.ResetToBeginning();
			ChainChangeTweener.PlayForward();
		}
	}
}
