using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the bones of a character model that hitboxes, visual hitboxes and FX attach to: the
/// ones listed on the prefab, else a child named like the bone (e.g. "Hitbox_Box01").
/// </summary>
public class ModelBoneAttacher : MonoBehaviour
{
    /// <summary>
    /// Keep None first; the values are stored in attack prefabs.
    /// </summary>
    public enum Bones
    {
        None = 0,
        Pivot,
        Pelvis,
        Head,
        RightHand,
        LeftHand,

        Hitbox_Box01,
        Hitbox_Box02,
        Hitbox_Box03,
        Hitbox_Sphere01,
        Hitbox_Sphere02,
        Hitbox_Sphere03,

        VisualHitbox_Box01,
        VisualHitbox_Box02,
        VisualHitbox_Box03,
        VisualHitbox_Sphere01,
        VisualHitbox_Sphere02,
        VisualHitbox_Sphere03,
    }

    [Serializable]
    public class BoneInfos
    {
        public Bones Bone;
        public Transform BoneTransform;
    }

    public List<BoneInfos> BoneList = new List<BoneInfos>();

    private Dictionary<Bones, Transform> boneForType = new Dictionary<Bones, Transform>();

    public void Initialize()
    {
        boneForType.Clear();

        for (int i = 0; i < BoneList.Count; i++)
        {
            if (BoneList[i] != null && BoneList[i].BoneTransform != null)
            {
                boneForType[BoneList[i].Bone] = BoneList[i].BoneTransform;
            }
        }

        Transform[] children = GetComponentsInChildren<Transform>(true);
        foreach (Bones bone in Enum.GetValues(typeof(Bones)))
        {
            if (bone == Bones.None || boneForType.ContainsKey(bone))
            {
                continue;
            }

            string boneName = bone.ToString();
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].name == boneName)
                {
                    boneForType[bone] = children[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The bone's transform; null for None or a bone the model lacks.
    /// </summary>
    public Transform GetBone(Bones bone)
    {
        Transform boneTransform = null;
        if (bone != Bones.None && boneForType.TryGetValue(bone, out boneTransform))
        {
            return boneTransform;
        }
        return null;
    }

    public bool HasBone(Bones bone)
    {
        return boneForType.ContainsKey(bone);
    }
}
