/*
 * Character icon that shows a lock image when given no character and the portrait otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterStatusEntry : UIEntry<Models.UserCharacter>
{
    #region SerializedField
    [SerializeField] Image iconImage;
    [SerializeField] Image selectedImage;
    [SerializeField] Image lockEntryImage;
    #endregion // SerializedField

    #region method
    /// <summary>
    /// A null model shows the lock image without touching the selection mark or the portrait.
    /// </summary>
    public override void OnInitialize(Models.UserCharacter model)
    {
        if (model == null)
        {
            SetVisibleUnLockImage( true );
        }
        else
        {
            SetSprite();
        }
    }

    /// <summary>
    /// Reads the inherited Model property, not the OnInitialize argument. On success the lock and
    /// selection images are hidden; otherwise the lock image is shown and an error is logged.
    /// </summary>
    void SetSprite()
    {
        if (Model != null)
        {
            var image = iconImage.GetComponent<Image>();
            AssetLoader.LoadToSprite( image, Model.Character.PortraitPath);
            SetVisibleUnLockImage( false );
            SetVisibleSelectedImage( false );
        }
        else
        {
            SetVisibleUnLockImage( true );
            Debug.LogError( " Character model is null !" );
        }
    }

    public void SetVisibleSelectedImage( bool visible )
    {
        selectedImage.gameObject.SetActive( visible );
    }

    void SetVisibleUnLockImage( bool visible )
    {
        lockEntryImage.gameObject.SetActive( visible );
    }
    #endregion // method
}
