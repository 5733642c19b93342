using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays FX on the bones of the entity's loaded model: pooled FX handed in by their users, and the
/// model's own FX (ModelFXAttacher), instantiated once and replayed.
/// </summary>
[RequireComponent(typeof(EntityController))]
public class EntityFXController : MonoBehaviour
{
    private EntityController entityController;
    private Dictionary<ModelFXAttacher.FXIds, AFXController> modelFXs = new Dictionary<ModelFXAttacher.FXIds, AFXController>();

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
    }

    /// <summary>
    /// The bone's transform; the model root when the model lacks the bone, the entity's own
    /// transform before the model is loaded.
    /// </summary>
    public Transform GetBoneTransform(ModelBoneAttacher.Bones bone)
    {
        ModelInfos modelInfos = entityController.ModelLoader != null ? entityController.ModelLoader.ModelInfos : null;
        if (modelInfos != null && modelInfos.ModelBoneAttacher != null)
        {
            Transform boneTransform = modelInfos.ModelBoneAttacher.GetBone(bone);
            return boneTransform != null ? boneTransform : modelInfos.transform;
        }
        return entityController.LocalTransform;
    }

    /// <summary>
    /// Parents the FX to the bone and plays it there; a null FX is ignored.
    /// </summary>
    public void LaunchFX(AFXController fx, ModelBoneAttacher.Bones bone)
    {
        if (fx == null)
        {
            return;
        }

        Transform boneTransform = GetBoneTransform(bone);
        fx.transform.SetParent(boneTransform, false);
        fx.gameObject.SetActive(true);
        fx.Play(Vector3.zero, boneTransform.forward, true);
    }

    /// <summary>
    /// Plays the model's FX of that id, if the model has one.
    /// </summary>
    public void LaunchFX(ModelFXAttacher.FXIds fxId)
    {
        ModelInfos modelInfos = entityController.ModelLoader != null ? entityController.ModelLoader.ModelInfos : null;
        if (modelInfos == null || modelInfos.ModelFXAttacher == null)
        {
            return;
        }

        ModelFXAttacher.FXInfos fxInfos = modelInfos.ModelFXAttacher.GetFXInfos(fxId);
        if (fxInfos == null || fxInfos.FXPrefab == null)
        {
            return;
        }

        AFXController fx = null;
        if (!modelFXs.TryGetValue(fxId, out fx) || fx == null)
        {
            fx = Instantiate(fxInfos.FXPrefab.gameObject).GetComponent<AFXController>();
            modelFXs[fxId] = fx;
        }

        LaunchFX(fx, fxInfos.Bone);
    }
}
