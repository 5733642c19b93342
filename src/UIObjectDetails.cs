/*
 * Fills a detail panel (name, alias, level, stats, luck, rarity stars, element colour and an
 * embedded UIGenericEntry) from a leveled model that is either a gadget or a player character.
 * Initialize stores the model in CurrentDataModel and Refresh writes the panel from it. The
 * character overload can then overwrite the four stats with passive-skill bonuses.
 * ChangeParameterTextColor highlights stats that are higher than a base, and ClearTextColor
 * returns them to white.
 */
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIObjectDetails : MonoBehaviour
{
	public UIGenericEntry Entry;

	public Text Name;

	public Text Alias;

	public Text Level;

	public Text LabelLevel;

	public Text MaxLevel;

	public Text HP;

	public Text ATK;

	public Text DEF;

	public Text SP;

	public LuckIcon Luck;

	/// <summary>
	/// Ordered stars; setRarity shows a prefix of this list.
	/// </summary>
	public List<GameObject> RarityStars = new List<GameObject>();

	public Image ElementFrame;

	public AEntityData_Leveled CurrentDataModel
	{
		get;
		private set;
	}

	/// <summary>
	/// Shows the first rarityNum stars and hides the rest. For example, 3 with five stars shows
	/// indices 0 to 2; a value above the star count shows them all.
	/// </summary>
	private void setRarity(int rarityNum)
	{
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive(i < rarityNum);
		}
	}

	private void setString(Text text, string value)
	{
		if (text != null)
		{
			text.text = value;
		}
	}

	private void setTextColor(Text text, Color color)
	{
		if (text != null)
		{
			text.color = color;
		}
	}

	public void Refresh()
	{
		Refresh(1);
	}

	/// <summary>
	/// Writes the shared level and stat text first, then fills the type-specific parts by runtime
	/// type. A model that is neither a gadget nor a player character gets only the shared fields.
	/// </summary>
	public void Refresh(int luck)
	{
		setString(Level, CurrentDataModel.level.ToString());
		setString(LabelLevel, $"lv. {CurrentDataModel.level}");
		setString(MaxLevel, $"/{CurrentDataModel.MaxLevel}");
		setString(HP, CurrentDataModel.hp.ToString());
		setString(ATK, CurrentDataModel.atk.ToString());
		setString(DEF, CurrentDataModel.def.ToString());
		setString(SP, CurrentDataModel.sp.ToString());
		if (CurrentDataModel as GadgetDataModel != null)
		{
			GadgetDataModel gadgetDataModel = CurrentDataModel as GadgetDataModel;
			if (Entry != null)
			{
				Entry.Initialize(gadgetDataModel);
			}
			setString(Name, gadgetDataModel.Gadget.gadget_name);
			setString(Alias, string.Empty);
			if (Luck != null)
			{
				Luck.Clear();
			}
			setRarity(gadgetDataModel.Gadget.Rarity.star_num);
			if (ElementFrame != null)
			{
				// Gadgets have no element, so the frame takes the colour for the None element.
				ElementFrame.color = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetColorForElement(ApiConstants.CardElements.None);
			}
		}
		if (CurrentDataModel as PlayerCharacterModel != null)
		{
			PlayerCharacterModel playerCharacterModel = CurrentDataModel as PlayerCharacterModel;
			if (Entry != null)
			{
				Entry.Initialize(playerCharacterModel);
			}
			setString(Name, playerCharacterModel.Card.card_name);
			setString(Alias, playerCharacterModel.Card.card_alias);
			if (Luck != null)
			{
				Luck.Create(playerCharacterModel);
			}
			setRarity(playerCharacterModel.Card.Rarity.star_num);
			if (ElementFrame != null)
			{
				ElementFrame.color = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetColorForElement(playerCharacterModel.Element);
			}
		}
	}

	/// <summary>
	/// Redraws only when a different model reference is passed. Passing the same object again after
	/// changing it leaves the panel stale unless Refresh is called.
	/// </summary>
	public virtual void Initialize(AEntityData_Leveled characterModel, int luck)
	{
		if (characterModel != CurrentDataModel)
		{
			CurrentDataModel = characterModel;
			Refresh(luck);
		}
	}

	/// <summary>
	/// Passive bonuses are written after the base Initialize. A later Refresh puts the stats back
	/// to their unboosted values.
	/// </summary>
	public virtual void Initialize(PlayerCharacterModel characterModel, bool usePassiveParameters = false)
	{
		Initialize((AEntityData_Leveled)characterModel, characterModel.luck);
		if (!usePassiveParameters)
		{
			return;
		}
		// The bonus starts from default, with every field zero, so a character with no matching
		// effects shows its base stats.
		APassiveEffect.ParametersBonus parametersBonus = default(APassiveEffect.ParametersBonus);
		for (int i = 0; i < characterModel.PassiveSkills.Count; i++)
		{
			for (int j = 0; j < characterModel.PassiveSkills[i].SkillEffects.Count; j++)
			{
				MasterData_PassiveSkillEffect masterData_PassiveSkillEffect = characterModel.PassiveSkills[i].SkillEffects[j];
				System.Type value;
				// Effect types missing from the lookup table are skipped rather than raising an
				// error.
				bool flag = PassiveEffectData.GetEffectTypeForId.TryGetValue(masterData_PassiveSkillEffect.EffectType, out value);
				if (flag)
				{
					APassiveEffect aPassiveEffect = System.Activator.CreateInstance(value) as APassiveEffect;
					parametersBonus += aPassiveEffect.GetParameterBonusForData(characterModel, masterData_PassiveSkillEffect.effect_value);
				}
			}
		}
		// Each bonus is a fraction of the base stat, floored before adding. For example, atk 333
		// with bonus_ATK 0.1 gives floor(33.3) = 33, so the panel shows 366.
		int num = Mathf.FloorToInt(parametersBonus.bonus_HP * (float)CurrentDataModel.hp);
		setString(HP, (CurrentDataModel.hp + num).ToString());
		int num2 = Mathf.FloorToInt(parametersBonus.bonus_SP * (float)CurrentDataModel.sp);
		setString(SP, (CurrentDataModel.sp + num2).ToString());
		int num3 = Mathf.FloorToInt(parametersBonus.bonus_ATK * (float)CurrentDataModel.atk);
		setString(ATK, (CurrentDataModel.atk + num3).ToString());
		int num4 = Mathf.FloorToInt(parametersBonus.bonus_DEF * (float)CurrentDataModel.def);
		setString(DEF, (CurrentDataModel.def + num4).ToString());
	}

	public virtual void Initialize(GadgetDataModel gadget)
	{
		Initialize((AEntityData_Leveled)gadget, 0);
	}

	/// <summary>
	/// Empties the text fields, clears luck and hides all stars. MaxLevel text, the element colour
	/// and CurrentDataModel are left as they are.
	/// </summary>
	public void Clear()
	{
		if (Name != null)
		{
			setString(Name, string.Empty);
		}
		if (Alias != null)
		{
			setString(Alias, string.Empty);
		}
		if (Level != null)
		{
			setString(Level, string.Empty);
		}
		if (LabelLevel != null)
		{
			setString(LabelLevel, string.Empty);
		}
		if (HP != null)
		{
			setString(HP, string.Empty);
		}
		if (ATK != null)
		{
			setString(ATK, string.Empty);
		}
		if (DEF != null)
		{
			setString(DEF, string.Empty);
		}
		if (SP != null)
		{
			setString(SP, string.Empty);
		}
		if (Luck != null)
		{
			Luck.Clear();
		}
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only colours stats that are strictly greater than the base and never resets the others, so
	/// call ClearTextColor first when comparing again. Does nothing while no model is loaded.
	/// </summary>
	public void ChangeParameterTextColor(Color change_color, PlayerCharacterModel base_data)
	{
		if (CurrentDataModel != null)
		{
			if (CurrentDataModel.MaxLevel > base_data.MaxLevel)
			{
				setTextColor(MaxLevel, change_color);
			}
			if (CurrentDataModel.hp > base_data.hp)
			{
				setTextColor(HP, change_color);
			}
			if (CurrentDataModel.sp > base_data.sp)
			{
				setTextColor(SP, change_color);
			}
			if (CurrentDataModel.atk > base_data.atk)
			{
				setTextColor(ATK, change_color);
			}
			if (CurrentDataModel.def > base_data.def)
			{
				setTextColor(DEF, change_color);
			}
		}
	}

	/// <summary>
	/// Same comparison, but against the base object's Natural_ stat values.
	/// </summary>
	public void ChangeParameterTextColor(Color change_color, IUserObject base_data)
	{
		if (CurrentDataModel != null)
		{
			if (CurrentDataModel.MaxLevel > base_data.MaxLevel)
			{
				setTextColor(MaxLevel, change_color);
			}
			if (CurrentDataModel.hp > base_data.Natural_HP)
			{
				setTextColor(HP, change_color);
			}
			if (CurrentDataModel.sp > base_data.Natural_SP)
			{
				setTextColor(SP, change_color);
			}
			if (CurrentDataModel.atk > base_data.Natural_ATK)
			{
				setTextColor(ATK, change_color);
			}
			if (CurrentDataModel.def > base_data.Natural_DEF)
			{
				setTextColor(DEF, change_color);
			}
		}
	}

	public void ClearTextColor()
	{
		setTextColor(MaxLevel, Color.white);
		setTextColor(HP, Color.white);
		setTextColor(SP, Color.white);
		setTextColor(ATK, Color.white);
		setTextColor(DEF, Color.white);
	}
}
