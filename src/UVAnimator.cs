/*
 * Scrolls a texture offset each frame at XSpeed and YSpeed units per second of unscaled time. The
 * target is checked in order: a RawImage, then an Image's rendering material, then a Renderer's
 * material. It moves either the main texture, which for a RawImage is its uvRect position, or the
 * texture property named by CustomTextureName. Components with the same non-empty SharedInstanceID
 * coordinate through a static list. The first one to wake claims the ID, animates the shared
 * material and writes back the original offset when destroyed. Later ones with that ID disable
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UVAnimator : MonoBehaviour
{
    /// <summary>
    /// Static and shared by all instances, it holds the IDs currently claimed. The claiming
    /// component removes its entry in OnDestroy.
    /// </summary>
    private static List<string> SharedInstanceIDs = new List<string>();

    public float XSpeed = 1f;
	public float YSpeed = 1f;
    public bool UseMainTexture = true;
    public string CustomTextureName = string.Empty;

    private RawImage TargetRawImage;
    private Image TargetImage;
    private Renderer Renderer;
    public int MaterialIndex;

    private Material TargetMaterial;
    private bool IsUniqueInstance;
    private bool useSharedMaterial;

    private Vector2 CurrOffset = Vector2.zero;

    public string SharedInstanceID = string.Empty;
    private Vector2 defaultTextureOffset = Vector2.zero;

    void Awake()
    {
        TargetRawImage = GetComponent<RawImage>();
        TargetImage = GetComponent<Image>();
        Renderer = GetComponent<Renderer>();
        // This must come after the three lookups, because recording defaultTextureOffset reads
        // TextureOffset from whichever target was found.
        SharedInstanceCheck();

        if (TargetRawImage == null && TargetImage == null && Renderer == null)
        {
            enabled = false;
        }
        else
        {
            // Starting from the current offset lets the scroll continue from where the texture
            // already sits, instead of jumping to zero.
            CurrOffset = TextureOffset;
        }
    }

    void OnDestroy()
    {
        if (IsUniqueInstance)
        {
            SharedInstanceIDs.Remove(SharedInstanceID);
            // Changes to a shared material outlast this object, so the offset recorded when the ID
            // was claimed is written back.
            TextureOffset = defaultTextureOffset;
        }
    }

    void SharedInstanceCheck()
    {
        if (!string.IsNullOrEmpty(SharedInstanceID))
        {
            useSharedMaterial = true;
            if (!SharedInstanceIDs.Contains(SharedInstanceID))
            {
                IsUniqueInstance = true;
                SharedInstanceIDs.Add(SharedInstanceID);
                defaultTextureOffset = TextureOffset;
            }
            else
            {
                // Only the claiming component advances the shared offset. Without this, each
                // component with the ID would add its own step every frame.
                enabled = false;
            }
        }
    }

    Material RendererTargetMaterial
    {
        get
        {
            // The material is looked up once and cached. Renderer.materials gives this renderer
            // its own instances, while sharedMaterials edits the material used by every renderer
            // that has it. MaterialIndex must be inside the array bounds.
            if (TargetMaterial == null && Renderer != null)
            {
                if (!useSharedMaterial)
                {
                    TargetMaterial = Renderer.materials[MaterialIndex];
                }
                else
                {
                    TargetMaterial = Renderer.sharedMaterials[MaterialIndex];
                }
            }
            return TargetMaterial;
        }
    }

    Vector2 TextureOffset
    {
        get
        {
            if (UseMainTexture)
            {
                if (TargetRawImage != null)
                {
                    return TargetRawImage.uvRect.position;
                }
                else if (TargetImage != null)
                {
                    return TargetImage.materialForRendering.mainTextureOffset;
                }
                else if (RendererTargetMaterial)
                {
                    return RendererTargetMaterial.mainTextureOffset;
                }
            }
            else
            {
                if (TargetRawImage != null)
                {
                    return TargetRawImage.materialForRendering.GetTextureOffset(CustomTextureName);
                }
                else if (TargetImage != null)
                {
                    return TargetImage.materialForRendering.GetTextureOffset(CustomTextureName);
                }
                else if (RendererTargetMaterial != null)
                {
                    return RendererTargetMaterial.GetTextureOffset(CustomTextureName);
                }
            }
            // This is reached when no target component exists.
            return Vector2.zero;
        }
        set
        {
            if (UseMainTexture)
            {
                if (TargetRawImage != null)
                {
                    // Only the position moves; the rect keeps its current size.
                    TargetRawImage.uvRect = new Rect(value, TargetRawImage.uvRect.size);
                }
                else if (TargetImage != null)
                {
                    TargetImage.materialForRendering.mainTextureOffset = value;
                }
                else if (RendererTargetMaterial)
                {
                    RendererTargetMaterial.mainTextureOffset = value;
                }
            }
            else if (TargetRawImage != null)
            {
                TargetRawImage.materialForRendering.SetTextureOffset(CustomTextureName, value);
            }
            else if (TargetImage != null)
            {
                TargetImage.materialForRendering.SetTextureOffset(CustomTextureName, value);
            }
            else if (RendererTargetMaterial)
            {
                RendererTargetMaterial.SetTextureOffset(CustomTextureName, value);
            }
        }
    }

    void Update()
    {
        if (TargetRawImage != null || TargetImage != null || Renderer != null)
        {
            // For example, XSpeed 0.5 at 0.02 s per frame adds 0.01 each frame. The offset keeps
            // growing and is never wrapped. Unscaled time keeps the scroll moving while
            // Time.timeScale is 0.
            CurrOffset.x += Time.unscaledDeltaTime * XSpeed;
            CurrOffset.y += Time.unscaledDeltaTime * YSpeed;
            TextureOffset = CurrOffset;
        }
        else
        {
            enabled = false;
        }
    }
}
