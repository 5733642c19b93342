using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the materials of the loaded model: short colour flashes (damage, heal, status effects,
/// described by BattleFXManager's ColorInfos) and an outline colour (the guard).
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityColorController : MonoBehaviour
{
    /// <summary>
    /// One tint: the colour added to the model and how long it lasts.
    /// </summary>
    [Serializable]
    public class ColorInfos
    {
        public Color Color = Color.white;
        public float Duration = 0.2f;
    }

    private const string ColorProperty = "_AddColor";
    private const string OutlineProperty = "_OutlineColor";

    private EntityController entityController;
    private List<Material> materials = new List<Material>();
    private Coroutine colorRoutine;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    private void Start()
    {
        entityController.ModelLoader.AddModelLoadedEvent(OnModelLoaded);
    }

    private void OnDisable()
    {
        colorRoutine = null;
        ApplyColor(ColorProperty, Color.clear);
    }

    private void OnModelLoaded(ModelInfos modelInfos)
    {
        materials.Clear();
        if (entityController.ModelLoader.LoadedModel != null)
        {
            Renderer[] renderers = entityController.ModelLoader.LoadedModel.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                materials.AddRange(renderers[i].materials);
            }
        }
    }

    /// <summary>
    /// Flashes the tint; a new flash replaces the running one.
    /// </summary>
    public void SetColor(ColorInfos colorInfos)
    {
        if (colorInfos == null || !isActiveAndEnabled)
        {
            return;
        }

        if (colorRoutine != null)
        {
            StopCoroutine(colorRoutine);
        }
        colorRoutine = StartCoroutine(SetColor_IE(colorInfos));
    }

    private IEnumerator SetColor_IE(ColorInfos colorInfos)
    {
        ApplyColor(ColorProperty, colorInfos.Color);
        yield return new WaitForSeconds(colorInfos.Duration);
        ApplyColor(ColorProperty, Color.clear);
        colorRoutine = null;
    }

    public void SetOutline(Color color)
    {
        ApplyColor(OutlineProperty, color);
    }

    public void ClearOutline()
    {
        ApplyColor(OutlineProperty, Color.clear);
    }

    private void ApplyColor(string property, Color color)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i] != null)
            {
                materials[i].SetColor(property, color);
            }
        }
    }
}
