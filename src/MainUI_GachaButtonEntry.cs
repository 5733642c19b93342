/*
 * Sets up one draw button from a gacha price entry: the item icon, the single or multi draw image
 * and the cost text. The button is enabled only when the player holds enough of the consumed item.
 * Paid and free purchase items are counted together through GetTotalPurchaseItemCount and use the
 * pay sprite, while other items use their own count and the free sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_GachaButtonEntry : UIEntry<MasterData_GachaPrice>
{
    public Sprite FreeGachaSprite;
    public Sprite PayGachaSprite;
    public Sprite SingleGachaSprite;
    public Sprite MultiGachaSprite;

    public Button Button;
    public Image GachaTypeImage;
    public Image ItemIcon;
    public Text ValueText;

    public MasterData_GachaPrice GachaPrice { get; private set; }

    public override void OnInitialize(MasterData_GachaPrice model) 
    {
        MasterData_Item itemMaster = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(model.ConsumeItem);
        if (itemMaster != null)
        {
            ItemIcon.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetIconForItemType(itemMaster.Item);
            // Any draw_count other than 1 shows the multi-draw image.
            GachaTypeImage.sprite = model.draw_count == 1 ? SingleGachaSprite : MultiGachaSprite;
            ValueText.text = model.consume_num.ToString();

            var consumeItemCount =0;
            if (itemMaster.Item == MasterData_Item.Items.PaidPurchaseItem || itemMaster.Item == MasterData_Item.Items.FreePurchaseItem)
            {
                consumeItemCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount();
                Button.image.sprite = PayGachaSprite;
            }
            else
            {
                consumeItemCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(itemMaster.Item);
                Button.image.sprite = FreeGachaSprite;
            }
            // For example, consume_num 5 with 4 held disables the button, and an equal count is
            // enough.
            var isEnough = consumeItemCount >= model.consume_num;
            Button.interactable = isEnough;
        }
        else
        {
            // An unknown item id disables the button and leaves the sprites and text as they were.
            Button.interactable = false;
        }
    }  
}
