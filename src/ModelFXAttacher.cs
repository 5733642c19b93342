using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FX a character model brings for its own moments (spawn...), each played on one of its bones.
/// </summary>
public class ModelFXAttacher : MonoBehaviour
{
    public enum FXIds
    {
        None = 0,
        Spawn,
    }

    [Serializable]
    public class FXInfos
    {
        public FXIds FXId;
        public AFXController FXPrefab;
        public ModelBoneAttacher.Bones Bone = ModelBoneAttacher.Bones.Pivot;
    }

    public List<FXInfos> FXList = new List<FXInfos>();

    public FXInfos GetFXInfos(FXIds fxId)
    {
        return FXList.Find(x => x != null && x.FXId == fxId);
    }
}
