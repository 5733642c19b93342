/*
 * Shows one picker slot: a lock for a null model, otherwise the portrait with a mark for this
 * lesson's pick or for a character already used by a stored lesson.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター選択.
/// </summary>
public class SubGame_CharacterSelectionEntry : UIEntry<Models.UserCharacter>
{
    [SerializeField] private Image characterImage;
    [SerializeField] private Image selectedImage;
    [SerializeField] private Image lockImage;
    [SerializeField] private Image AlreadySelectedImage;

    /// <summary>
    /// 初期表示情報.
    /// </summary>
    public override void OnInitialize(Models.UserCharacter model)
    {
        if (model == null)
        {
            lockImage.gameObject.SetActive(true);
        }
        else
        {
            lockImage.gameObject.SetActive(false);

            characterImage.sprite = AssetLoader.LoadAsset<Sprite>( model.Character.PortraitPath );

            // The current lesson's pick is checked first, so a character both picked here and used
            // in a stored lesson shows only the selected mark.
            if( SimpleSingleton<SubGameManager>.GetInstance.CurrentLesson.user_character_id == model.id )
            {
                selectedImage.gameObject.SetActive( true );
                AlreadySelectedImage.gameObject.SetActive( false );
            }
            else if (MonoSingleton<WebModelData>.GetInstance.UserInfos.lesson.Exists(x => x.user_character_id == model.id))
            {
                selectedImage.gameObject.SetActive( false );
                AlreadySelectedImage.gameObject.SetActive(true);
            }
            else
            {
                selectedImage.gameObject.SetActive( false );
                AlreadySelectedImage.gameObject.SetActive( false );
            }
        }
    }
}
