/*
 * Drives the battle camera that follows the local player or a spectated deck's active player. Each
 * OnFixedUpdate blends the idle and move profiles by how fast the target moves and blends in a
 * trigger zone's special profile. It then searches from the offset position toward a point
 * straight above the target for the first spot whose box cast toward the target is clear. The
 * camera snaps there after a reset and eases there otherwise, looking at the target with a minimum
 * pitch. Reading TargetTransform also moves trigger subscriptions to the current target, and
 * two-finger pinches change the field of view.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

public class CameraBehaviour_Battle : ACameraBehaviour
{
    #region Config
    /// <summary>
    /// Rate at which LerpFactor follows the target's measured speed, scaled by deltaTime.
    /// </summary>
    public float ProfileLerpSpeed = 1f;
    #endregion

    #region Internal

    public enum TargetType
    {
        MyPlayer,
        OtherPlayer,
    }

    public CameraProfile IdleCamera = new CameraProfile();
    public CameraProfile MoveCamera = new CameraProfile();

    private bool IsInitialized;
    
    /// <summary>
    /// Profile of the last entered trigger zone; it stays in use while the blend fades back out
    /// after exit.
    /// </summary>
    private CameraProfile SpecialCamera;

    /// <summary>
    /// Result of the per-update blend; position, rotation and box cast code all read from it.
    /// </summary>
    private CameraProfile CurrCameraProfile;
    
    /// <summary>
    /// Starts at the widest angle, 60, and pinching keeps it within 30 to 60.
    /// </summary>
    public float CurrFov = MaxFov;
    /// <summary>
    /// Starts true, so OnEnable applies the zoomed offsets.
    /// </summary>
    private bool isZoomed = true;
    private Vector3 lastTargetPos = Vector3.zero;
    public float ZoomSpeed = 0.4f;
    private const float MinFov = 30f;
    private const float MaxFov = 60f;
    [Serializable]
    public struct CameraProfile
    {
        public float TranslateSmooth;
        public float RotateSmooth;
        public float XAngleLimit;

        public Vector3 RelativePosition;
        public Vector3 TargetOffset;

        /// <summary>
        /// Every field uses the same factor: lerp 0 gives profileA and 1 gives profileB.
        /// </summary>
        public static CameraProfile Lerp(CameraProfile profileA, CameraProfile profileB, float lerp)
        {
            return new CameraProfile
            {
                TranslateSmooth = Mathf.Lerp(profileA.TranslateSmooth, profileB.TranslateSmooth, lerp),
                RotateSmooth = Mathf.Lerp(profileA.RotateSmooth, profileB.RotateSmooth, lerp),

                RelativePosition = Vector3.Lerp(profileA.RelativePosition, profileB.RelativePosition, lerp),
                TargetOffset = Vector3.Lerp(profileA.TargetOffset, profileB.TargetOffset, lerp),
                XAngleLimit = Mathf.Lerp(profileA.XAngleLimit, profileB.XAngleLimit, lerp),
            };
        }
    }
    /// <summary>
    /// Ascending ratios from 0 to 1 used by the occlusion search.
    /// </summary>
    float[] checkPoints;
    private void Awake()
    {
        DebugValuesWatcher.AddDebugValue(this, (CameraBehaviour_Battle x) => x.ZoomSpeed, 0.1f);

        var checkPointCount = 200;

        checkPoints = new float[checkPointCount];
        // 200 evenly spaced values with a step of 1/199; the first is 0, so the plain offset
        // position is tried first, and the last is exactly 1.
        for (int i = 0; i < checkPointCount; i++)
        {
            checkPoints[i] = (float)i / (checkPointCount - 1);
        }
    }

    private void OnEnable()
    {
        // The battle camera's Rigidbody is non-kinematic only while this behaviour is enabled.
        if (BattleCameraController.HasInstance()
            && SimpleSingleton<BattleCameraController>.GetInstance.BattleCameraObject != null)
        {
            SimpleSingleton<BattleCameraController>.GetInstance.BattleCameraObject.GetComponent<Rigidbody>().isKinematic = false;
        }
        
        SetZoomed(isZoomed);
    }
    private void OnDisable()
    {
        if (BattleCameraController.HasInstance()
            && SimpleSingleton<BattleCameraController>.GetInstance.BattleCameraObject != null)
        {
            SimpleSingleton<BattleCameraController>.GetInstance.BattleCameraObject.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    private void SetProfileZoomed(ref CameraProfile profile, bool zoomed)
    {
        Vector3 newRelative = profile.RelativePosition;
        // Only x and z change: zoomed gives (-3, y, -5) and unzoomed gives (-5, y, -7).
        newRelative.x = zoomed ? -3 : -5;
        newRelative.z = zoomed ? -5 : -7;

        profile.RelativePosition = newRelative;
    }

    private void SetZoomed(bool zoomed)
    {
        SetProfileZoomed(ref IdleCamera, zoomed);
        SetProfileZoomed(ref MoveCamera, zoomed);
    }

    private void SwitchZoom()
    {
        isZoomed = !isZoomed;

        SetZoomed(isZoomed);
    }

    TargetType targetType = TargetType.MyPlayer;
    int spectatorDeckIndex = 0;

    private AEntityContainer GetEntityTarget()
    {
        if (targetType == TargetType.MyPlayer)
        {
            return SimpleSingleton<PlayerManager>.GetInstance.MyPlayer;
        }
        else if (targetType == TargetType.OtherPlayer)
        {
            // Clamped on every read to the range 0 to Count-1.
            spectatorDeckIndex = Mathf.Clamp(spectatorDeckIndex, 0, SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks.Count - 1);

            return SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks[spectatorDeckIndex].ActivePlayer;
        }

        return null;
    }

    public void SetTargetType(TargetType newTargetType)
    {
        // The index restarts at the first deck whenever the mode changes.
        spectatorDeckIndex = 0;
        targetType = newTargetType;
    }

    public void SwitchCameraTarget(PlayerDeck target)
    {
        if (target != null)
        {
            // A null target leaves the index unchanged; an unknown deck yields -1, which
            // GetEntityTarget clamps to the first deck.
            spectatorDeckIndex = SimpleSingleton<PlayerManager>.GetInstance.PlayerDecks.IndexOf(target);
        }
    }

    /// <summary>
    /// Whether OnTriggerEnter and OnTriggerExit are subscribed on CurrentTarget's dispatcher.
    /// </summary>
    bool eventRegistered;
    AEntityContainer CurrentTarget;

    Transform TargetTransform
    {
        get
        {
            // Each read resolves the target again, so this getter has side effects and runs
            // several times per update.
            var newTarget = GetEntityTarget();

            // On a target change, the handlers are removed from the old entity before the new one
            // is taken.
            if (CurrentTarget != null
                && newTarget != CurrentTarget)
            {
                eventRegistered = false;
                if (CurrentTarget.Entity.EventTriggerDispatcher != null)
                {
                    CurrentTarget.Entity.EventTriggerDispatcher.OnTriggerEnterEvent -= OnTriggerEnter;
                    CurrentTarget.Entity.EventTriggerDispatcher.OnTriggerExitEvent -= OnTriggerExit;
                }
                CurrentTarget = null;
            }

            if (newTarget != null)
            {
                CurrentTarget = newTarget;

                // Subscribes once per target; if the dispatcher is null now, later reads retry
                // because eventRegistered stays false.
                if (!eventRegistered
                    && CurrentTarget.Entity.EventTriggerDispatcher != null)
                {
                    eventRegistered = true;
                    newTarget.Entity.EventTriggerDispatcher.OnTriggerEnterEvent += OnTriggerEnter;
                    newTarget.Entity.EventTriggerDispatcher.OnTriggerExitEvent += OnTriggerExit;
                }
                return CurrentTarget.Entity.LocalTransform;
            }

            return null;
        }
    }

    public override Vector3 LookAtTarget
    {
        get
        {
            return TargetPosition;
        }
    }

    public override Vector3 DesiredPosition
    {
        get
        {
            // Raw offset position, without the occlusion search done in OnFixedUpdate.
            return TargetPosition + CurrCameraProfile.RelativePosition;
        }
    }

    public override Quaternion DesiredRotation
    {
        get
        {
            return TargetRotation;
        }
    }

    Vector3 TargetPosition
    {
        get
        {
            // The entity position is shifted by TargetOffset along the entity's own axes; for
            // example, an offset of (0, 1.5, 0) lifts the point 1.5 units along its up axis.
            if (TargetTransform != null)
            {
                Vector3 newPos = TargetTransform.position;

                Vector3 profileOffset = CurrCameraProfile.TargetOffset;

                newPos += TargetTransform.right * profileOffset.x;
                newPos += TargetTransform.up * profileOffset.y;
                newPos += TargetTransform.forward * profileOffset.z;
                
                return newPos;
            }
            else
            {
                // Without a target, the origin is returned.
                return Vector3.zero;
            }
        }
    }

    public override void ResetCamera()
    {
        base.ResetCamera();

        // Makes the next OnFixedUpdate snap instead of easing.
        IsInitialized = false;
    }

    Quaternion TargetRotation
    {
        get
        {
            // Aims from the actual camera position, not from DesiredPosition.
            return GetTargetRotationForCameraPosition(SimpleSingleton<BattleCameraController>.GetInstance.CameraTransform.position);
        }
    }

    #region Camera Avoidance

    Vector3 GetPosForRatio(Vector3 standardPos, Vector3 abovePos, float ratio)
    {
        var boomPos = Vector3.Lerp(standardPos, abovePos, ratio);

        return boomPos;
    }

    private Quaternion GetTargetRotationForCameraPosition(Vector3 cameraPos)
    {
        if (TargetTransform != null)
        {
            var dir = TargetPosition - cameraPos;
            var up = Vector3.up;

            // When both x and z of the direction are below 0.2, world forward replaces world up as
            // the up hint for LookRotation.
            if (dir.x < 0.2f && dir.z < 0.2f)
            {
                up = Vector3.forward;
            }
            var targetRot = Quaternion.LookRotation(dir, up);

            var limitAngle = CurrCameraProfile.XAngleLimit;
            var eulers = targetRot.eulerAngles;
            // Pitch is raised to at least XAngleLimit; with a limit of 20, a computed 10 degrees
            // becomes 20, and yaw and roll are unchanged.
            targetRot.eulerAngles = new Vector3(Mathf.Max(eulers.x, limitAngle), targetRot.eulerAngles.y, targetRot.eulerAngles.z);

            return targetRot;
        }
        else
        {
            return Quaternion.identity;
        }
    }
    #endregion

    private void updateCameraProfile(CameraProfile profileA, CameraProfile profileB, float lerp)
    {
        var finalProfile = CameraProfile.Lerp(profileA, profileB, lerp);

        // specialCameraLerp moves toward 1 inside a zone and back toward 0 after leaving it, at
        // specialCameraSpeed per second; a speed of 2 completes the blend in half a second.
        if (useSpecialCamera)
        {
            specialCameraLerp = Mathf.Clamp01(specialCameraLerp + Time.deltaTime * specialCameraSpeed);
            finalProfile = CameraProfile.Lerp(finalProfile, SpecialCamera, specialCameraLerp);
        }
        else if(specialCameraLerp > 0)
        {
            specialCameraLerp = Mathf.Clamp01(specialCameraLerp - Time.deltaTime * specialCameraSpeed);
            finalProfile = CameraProfile.Lerp(finalProfile, SpecialCamera, specialCameraLerp);
        }
        CurrCameraProfile = finalProfile;
    }

    public override float FOV
    {
        get
        {
            return CurrFov;
        }
    }

    private void UpdateFOV()
    {
        // Only a two-finger touch changes the field of view.
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Fingers moving closer give a positive difference and widen the view; going from 300
            // to 250 pixels apart adds 50 × 0.4 = 20, then the result is clamped to 30..60.
            float difference = prevMagnitude - currentMagnitude;
            
            CurrFov += difference * ZoomSpeed;
            CurrFov = Mathf.Clamp(CurrFov, MinFov, MaxFov);
        }
    }

    /// <summary>
    /// Overwritten by each trigger zone entered.
    /// </summary>
    float specialCameraSpeed = 1f;

    public override void OnFixedUpdate(Transform cameraTransform, out Vector3 newPos, out Quaternion newRot, ref float fov)
    {
        UpdateFOV();

        // fov is set before the base call, so the base receives the current pinch result.
        fov = CurrFov;

        base.OnFixedUpdate(cameraTransform, out newPos, out newRot, ref fov);

        // Without a camera or target, newPos and newRot keep what the base assigned.
        if (cameraTransform == null || TargetTransform == null)
        {
            return;
        }

        var offsetFromLast = lastTargetPos - TargetTransform.position;
        // Speed estimate: the distance moved since the last update divided by deltaTime, capped at
        // 1; 0.05 units in 0.02 s gives 2.5, capped to 1 for the full move profile, while standing
        // still drifts toward idle.
        LerpFactor = Mathf.Lerp(LerpFactor, Mathf.Min(offsetFromLast.magnitude / Time.deltaTime, 1f), Time.deltaTime * ProfileLerpSpeed);

        updateCameraProfile(IdleCamera, MoveCamera, LerpFactor);
        
        Vector3 posBase = TargetPosition + CurrCameraProfile.RelativePosition;
        // The fallback point sits straight above the target, at the same distance as the profile
        // offset.
        Vector3 posOrbit = TargetPosition + Vector3.up * CurrCameraProfile.RelativePosition.magnitude;

        Vector3 camerPos;
        
        int i;
        Vector3 finalPos;
        // Each step lerps from the previous candidate toward the overhead point, so candidates
        // climb toward it; the first clear one wins, and if none is clear the final ratio of 1
        // lands exactly on the overhead point.
        for (i = 0; i < checkPoints.Length; i++)
        {
            finalPos = GetPosForRatio(posBase, posOrbit, checkPoints[i]);
            posBase = finalPos;

            if (ViewingPosCheck(finalPos))
            {
                break;
            }
        }
        camerPos = posBase;

        var targetRot = GetTargetRotationForCameraPosition(camerPos);

        if (!IsInitialized)
        {
            // The first update after a reset jumps straight to the result.
            newPos = camerPos;
            newRot = GetTargetRotationForCameraPosition(camerPos);
            lastTargetPos = camerPos;
            IsInitialized = true;
        }
        else
        {
            // Otherwise it eases by smooth × deltaTime; TranslateSmooth 5 at 0.02 s covers 10% of
            // the remaining gap.
            newPos = Vector3.Lerp(cameraTransform.position, camerPos, CurrCameraProfile.TranslateSmooth * Time.deltaTime);
            newRot = Quaternion.Lerp(cameraTransform.rotation, targetRot, CurrCameraProfile.RotateSmooth * Time.deltaTime);

            // Stored for the next speed estimate.
            lastTargetPos = TargetTransform.position;
        }
    }

    /// <summary>
    /// Shared hit buffer; only the hit count matters.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[5];
    private bool ViewingPosCheck(Vector3 checkPos)
    {
        var dir = (TargetTransform.position - checkPos).normalized;

        var halfExtents = Vector3.one * 0.2f;
        // The cast is a box 0.4 units wide whose length is the offset's length minus one unit.
        var raycastFinalDistance = CurrCameraProfile.RelativePosition.magnitude + RaycastDistanceOffset;
        var hitCount = Physics.BoxCastNonAlloc(checkPos,
            halfExtents,
            dir,
            hits,
            Quaternion.LookRotation(dir),
            raycastFinalDistance,
            Int32.MinValue);

        // Any hit marks the candidate as blocked.
        if (hitCount > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 0 selects the idle profile and 1 the move profile.
    /// </summary>
    float LerpFactor;

    #region Cam Trigger
    private const float RaycastDistanceOffset = -1f;

    bool useSpecialCamera;
    float specialCameraLerp = 0f;

    public void OnTriggerEnter(Collider collider)
    {
        var tc = collider.GetComponent<CameraTriggerController>();
        // Only colliders with a CameraTriggerController switch profiles, and the last one entered
        // wins.
        if (tc != null)
        {
            useSpecialCamera = true;

            specialCameraSpeed = tc.TransitionSpeed;
            SpecialCamera = tc.CameraProfile;
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        var tc = collider.GetComponent<CameraTriggerController>();

        // Leaving a zone starts the fade back to the blended idle and move profile.
        if (tc != null)
        {
            useSpecialCamera = false;
        }
    }
    #endregion
    #endregion
}
