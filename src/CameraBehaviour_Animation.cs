/*
 * Plays scripted camera clips (intro, boss, victory) on an Animation component and hands the
 * animated rig's pose and field of view to the camera through OnFixedUpdate. PlayAnimation picks
 * the clip: for intros the map's own clip first, else the caller's clip, else the per-type
 * default; a coroutine then resets the rig and plays it. A relative clip is mapped into a target
 * entity's space through EntityTarget, which every pose property reads. A clip that the Animation
 * component did not already hold is added for the run and removed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CameraBehaviour_Animation : ACameraBehaviour
{
    public Animation Animation;

    public Transform LookAt;
    public Transform CameraTargetTransform;
    /// <summary>
    /// Taken from CameraTargetTransform in Awake; its fieldOfView is the value FOV and
    /// OnFixedUpdate report.
    /// </summary>
    private Camera CameraTarget;

    public CameraLookAt CameraLookAt;

    public CameraAnimation DefaultIntro;
    public CameraAnimation DefaultBoss;
    public CameraAnimation DefaultVictory;

    /// <summary>
    /// The entity that a relative clip is mapped onto; it is set by PlayAnimation and is null for
    /// non-relative clips.
    /// </summary>
    private Transform EntityTarget;

    public enum AnimationTypes
    {
        Intro,
        Boss,
        Victory,
    }
    public bool IsInAnimation { get; private set; }
    /// <summary>
    /// True only while the running clip was added by PlayAnimation_IE, which removes it again at
    /// the end.
    /// </summary>
    public bool IsPlayingSpecificClip { get; private set; }

    public override Vector3 LookAtTarget
    {
        get
        {
            var pos = LookAt.position;

            // With a target entity, the rig's local position is re-expressed in the entity's
            // space, so the clip follows the entity's position and heading.
            if (EntityTarget != null)
            {
                pos = EntityTarget.TransformPoint(LookAt.localPosition);
            }

            return pos;
        }
    }

    public override Vector3 DesiredPosition
    {
        get
        {
            var pos = CameraTargetTransform.position;

            if (EntityTarget != null)
            {
                pos = EntityTarget.TransformPoint(CameraTargetTransform.localPosition);
            }

            return pos;
        }
    }

    public override Quaternion DesiredRotation
    {
        get
        {
            var rot = CameraTargetTransform.rotation;

            if (EntityTarget != null)
            {
                // The entity's rotation is applied on top of the rig's own world rotation.
                rot = EntityTarget.rotation * rot;
            }

            return rot;
        }
    }

    private void Awake()
    {
        this.CameraTarget = this.CameraTargetTransform.GetComponent<Camera>();
        // The Camera is disabled so it does not render; only its fieldOfView is read.
        if (this.CameraTarget != null)
        {
            this.CameraTarget.enabled = false;
        }
    }

    public CameraAnimation GetDefaultAnimationForType(AnimationTypes animType)
    {
        switch (animType)
        {
            case AnimationTypes.Intro:
                return DefaultIntro;
            case AnimationTypes.Boss:
                return DefaultBoss;
            case AnimationTypes.Victory:
                return DefaultVictory;
        }
        // Reached for any value outside the three known types.
        return null;
    }

    public bool PlayAnimation(AnimationTypes animType, CameraAnimation cameraAnim, Transform target)
    {
        // Use the map specific intro when the map provides one
        if (animType == AnimationTypes.Intro)
        {
            // The map intro replaces even a clip passed in by the caller.
            if (SimpleSingleton<BattleCameraController>.GetInstance.CameraMapData != null)
            {
                if (SimpleSingleton<BattleCameraController>.GetInstance.CameraMapData.IntroClip != null)
                {
                    cameraAnim = SimpleSingleton<BattleCameraController>.GetInstance.CameraMapData.IntroClip;
                }
            }
        }

        // Example: Boss with a null cameraAnim plays DefaultBoss.
        if (cameraAnim == null)
        {
            cameraAnim = GetDefaultAnimationForType(animType);
        }
        
        if (cameraAnim != null)
        {
            // A non-relative clip clears any earlier target, so it plays in the rig's own space.
            this.EntityTarget = cameraAnim.IsAnimationRelative ? target : null;
            StartCoroutine(PlayAnimation_IE(cameraAnim));

            return true;
        }
        // With no clip from any source, nothing starts and the caller gets false.
        return false;
    }

    public IEnumerator PlayAnimation_IE(CameraAnimation cameraAnim)
    {
        IsInAnimation = true;

        // Reset camera
        CameraTargetTransform.localRotation = Quaternion.identity;
        CameraTargetTransform.localPosition = Vector3.zero;

        // Scale is reset as well, because for Maya clips the z scale carries the field of view.
        CameraTarget.ResetFieldOfView();
        transform.localScale = Vector3.one;

        // Maya clips are turned half a turn about Y and run without CameraLookAt steering the rig.
        CameraTargetTransform.localRotation =
            Quaternion.Euler(0, cameraAnim.IsMayaAnimation ? 180 : 0, 0);

        this.CameraLookAt.enabled = !cameraAnim.IsMayaAnimation;

        IsPlayingSpecificClip = false;

        // A clip the component already holds is reused and kept after playback.
        var existingClip = Animation.GetClip(cameraAnim.Clip.name);
        if (existingClip == null)
        {
            IsPlayingSpecificClip = true;
            Animation.AddClip(cameraAnim.Clip, cameraAnim.Clip.name);
        }

        Animation.Play(cameraAnim.Clip.name);
        // Sample applies the clip's first pose at once, before the first yield.
        Animation.Sample();

        var startTime = Time.time;

        bool playedCutIn = false;
        while (Animation.isPlaying)
        {
            // The cut-in fires once, on the first frame at least CutInLaunchTime seconds after the
            // start; with 1.5 it fires on the first frame past 1.5 s, and never if the clip ends
            // sooner.
            if (cameraAnim.CutIn != BattleCutInManager.BattleCutIns.None
                && !playedCutIn
                && Time.time - startTime >= cameraAnim.CutInLaunchTime)
            {
                SimpleSingleton<BattleCutInManager>.GetInstance.PlayCutIn(cameraAnim.CutIn);
                playedCutIn = true;
            }

            // Take over the camera's FOV manually for maya animation, since we only have local scale
            if (cameraAnim.IsMayaAnimation)
            {
                var fov = transform.localScale.z;
                CameraTarget.fieldOfView = fov;
            }
            yield return null;
        }

        if (IsPlayingSpecificClip)
        {
            Animation.RemoveClip(cameraAnim.Clip);
        }

        IsInAnimation = false;
    }

    public override float FOV
    {
        get
        {
            return CameraTarget.fieldOfView;
        }
    }

    public override void OnFixedUpdate(Transform cameraTransform, out Vector3 newPos, out Quaternion newRot, ref float fov)
    {
        base.OnFixedUpdate(cameraTransform, out newPos, out newRot, ref fov);
        
        // The animated pose overrides whatever the base produced; cameraTransform is not read
        // here.
        newPos = DesiredPosition;
        newRot = DesiredRotation;

        // Without a Camera on the rig, fov keeps the value passed in.
        if (CameraTarget != null)
        {
            fov = CameraTarget.fieldOfView;
        }
    }

    #region External
    public void PlayCutIn(BattleCutInManager.BattleCutIns cutIn)
    {
        // Does nothing when no cut-in manager exists.
        if (BattleCutInManager.HasInstance())
        {
            SimpleSingleton<BattleCutInManager>.GetInstance.PlayCutIn(cutIn);
        }
    }
    #endregion
}
