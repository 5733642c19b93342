using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character's status panel: the texts and gauge its owner writes, its three sub-card slots,
/// and the models it may show.
/// </summary>
public class MainUI_CharacterStatusSettingController : MonoBehaviour
{
	[Serializable]
	public class CharacterStatusText
	{
		public Text CharacterName;
		public Text CharacterRuby;
		public Text level;
		public Text exp;
		public UIGauge gauge;
		public Text bonusHP;
		public Text bonusCRT;
		public Text bonusATK;
		public Text bonusDEF;

		public GameObject ExpUntilNextContainer;
		public GameObject MaxLevelContainer;
	}

	/// <summary>
	/// A sub-card slot: open, or shown locked.
	/// </summary>
	[Serializable]
	public class SubCard
	{
		public GameObject LockObject;

		public bool IsLocked { get; private set; }

		public void Lock()
		{
			IsLocked = true;
			LockObject.SetActiveSafe(true);
		}

		public void Unlock()
		{
			IsLocked = false;
			LockObject.SetActiveSafe(false);
		}
	}

	public CharacterStatusText characterStatusText;
	public List<SubCard> subCardList = new List<SubCard> { new SubCard(), new SubCard(), new SubCard() };

	/// <summary>
	/// The models shown with the panel.
	/// </summary>
	public GameObject ModelContainer;

	public bool IsModelActive { get; private set; } = true;

	public void ModelSettingActivateChange(bool active)
	{
		IsModelActive = active;
		ModelContainer.SetActiveSafe(active);
	}
}
