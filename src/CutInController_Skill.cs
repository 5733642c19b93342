/*
 * Skill cut-in that shows an element background and the character's skill bust image for an
 * entity. PreloadForEntity loads both textures asynchronously under a WorldManager loading lock.
 * LaunchAnimation(entity) later fetches them with synchronous LoadAsset calls.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class CutInController_Skill : CutInController_Animator
{
	public RawImage BGImage;
	public List<RawImage> CharacterImages;
	public List<Image> SkillNameImages;

    public Coroutine PreloadForEntity( EntityController entity )
    {
        if ( entity != null )
        {
            // The preload runs on WorldManager, because this cut-in is normally inactive when idle
            // and Unity cannot start a coroutine on an inactive GameObject.
            return MonoSingleton<WorldManager>.GetInstance.StartCoroutine( PreloadForEntity_IE(entity) );
        }
        return null;
    }

    IEnumerator PreloadForEntity_IE( EntityController entity )
    {
        // The lock is taken before the first yield and released at the end, even when the entity
        // has no master card and nothing is loaded.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
        
        if (entity != null && entity.ModelCharacter != null && entity.ModelCharacter.MasterCard != null)
        {
            string path = GetBGPathForElement(entity.Element);
            
            var operation = AssetLoader.LoadAssetAsync<Texture>(path);
            yield return operation;

            path = entity.ModelCharacter.MasterCard.SkillBustPath;

            // With an empty bust path the operation is not replaced, so the next yield waits on
            // the already finished background load again.
            if (!string.IsNullOrEmpty(path)) {
                operation = AssetLoader.LoadAssetAsync<Texture>(path);
            }
            yield return operation;
        }

		MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock( this );
    }

    string GetBGPathForElement( ApiConstants.CardElements element )
    {
        // The element's int value follows a literal "0", e.g. element 2 gives
        // "battle_skill_bg_02"; values of 10 or more give three digits.
        string bgPath = string.Format("Textures/SkillBGs/battle_skill_bg_0{0}", (int)element);
        return bgPath;
    }

    Texture GetBGImage( EntityController entity )
    {
        Texture tex = null;
        string path = GetBGPathForElement(entity.Element);
        tex = AssetLoader.LoadAsset<Texture>(path);
        return tex;
    }

    Texture GetCharacterImage( EntityController entity )
    {
        Texture tex = null;
        // Returns null when there is no model or master card, which then clears every character
        // image.
        if (entity.ModelCharacter != null && entity.ModelCharacter.MasterCard != null)
        {
            tex = AssetLoader.LoadAsset<Texture>(entity.ModelCharacter.MasterCard.SkillBustPath);
        }
        return tex;
    }

    /// <summary>
    /// A null entity keeps whatever textures were set last. Otherwise the background is set and the
    /// same bust texture is assigned to every entry in CharacterImages.
    /// </summary>
    public Coroutine LaunchAnimation( EntityController entity )
    {
		if ( entity != null )
		{
			BGImage.texture = GetBGImage(entity);
			var text = GetCharacterImage(entity);
			for (int i = 0; i < CharacterImages.Count; ++i)
            {
                CharacterImages[i].texture = text;
            }
		}
        return LaunchAnimation();
    }
}
