/*
 * Fills a shop entry with the master description and a localized condition line, passing
 * consume_num as the format string's first argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICardBoxExtensionEntry : UIEntry<Models.Shop_Model> {
	[SerializeField]
	private Text discription;
	[SerializeField]
	private Text condition;

	public override void OnInitialize(Models.Shop_Model model){
		this.discription.text = model.MasterShop.description;
		this.condition.text = string.Format (Localization.Get("Shop_CardBoxExtension_Entry_Condition"),model.MasterShop.consume_num);
	}

}
