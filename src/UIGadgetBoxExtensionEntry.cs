using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gadget box extension shop of the GadgetBoxExtension menu, the gadget twin of
/// UICardBoxExtensionEntry: the shop's text and its price in orbs.
/// </summary>
public class UIGadgetBoxExtensionEntry : UIEntry<Models.Shop_Model> {
	[SerializeField]
	private Text discription;
	[SerializeField]
	private Text condition;

	public override void OnInitialize(Models.Shop_Model model){
		this.discription.text = model.MasterShop.description;
		this.condition.text = string.Format (Localization.Get("Shop_GadgetBoxExtension_Entry_Condition"),model.MasterShop.consume_num);
	}
}
