using System;
using UnityEngine;

/// <summary>
/// A scripted camera clip (intro, boss or victory) and the cut-in it launches on the way.
/// IsAnimationRelative plays it around the target; IsMayaAnimation marks clips turned half a turn
/// that carry the field of view in their z scale.
/// </summary>
[Serializable]
public class CameraAnimation
{
	public AnimationClip Clip;
	public bool IsAnimationRelative = true;
	public bool IsMayaAnimation;
	public BattleCutInManager.BattleCutIns CutIn = BattleCutInManager.BattleCutIns.None;
	public float CutInLaunchTime;
}
