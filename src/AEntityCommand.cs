/*
 * Base for entity commands. A subclass implements ExecuteCommand, which reports an ActionResult,
 * and may override the start, end, removal and interruption hooks; their defaults do nothing,
 * return true or return false. The class also turns 2D input into a camera-relative world
 * direction, caching the main camera's transform.
 */
using UnityEngine;

public abstract class AEntityCommand
{
    /// <summary>
    /// Generic argument slots. The commands shown read only Vector3Param, which they use as the
    /// dodge or guard direction.
    /// </summary>
    public class CommandParameters
    {
        public Vector3 Vector3Param;
        public int IntParam;
        public int IntParam_01;
        public bool BoolParam;
    }
    /// <summary>
    /// Defaults to 0.25. The subclasses here double it to 0.5, or set it to 0 for charging.
    /// </summary>
    public virtual float BufferTime
    {
        get { return 0.25f; }
    }
    /// <summary>
    /// Returns false by default, so a running command is not interrupted unless a subclass allows
    /// it.
    /// </summary>
    public virtual bool IsOverridenByCommand(EntityController entity, EntityCommandController.Command command)
    {
        return false;
    }
    public virtual void OnRemoveCommand(EntityController entity)
    {

    }
    public virtual bool StartCommand(EntityController entity)
    {
        return true;
    }
    public abstract ActionResult ExecuteCommand(EntityController entity, CommandParameters param);
    public virtual void EndCommand(EntityController entity, CommandParameters param)
    {

    }



    Transform _cameraTransform;
    /// <summary>
    /// Camera.main is queried again while the cache is still null, so a camera created later is
    /// picked up.
    /// </summary>
    public Transform CameraTransform
    {
        get
        {
            if(_cameraTransform == null && Camera.main != null)
            {
                _cameraTransform = Camera.main.transform;
            }
            return _cameraTransform;
        }
    }

    /// <summary>
    /// Input x maps to camera right and input y to camera forward flattened onto the XZ plane, so
    /// (0,1) gives the flattened forward and (1,0) gives camera right. Without a camera, (x, y)
    /// becomes (x, 0, y).
    /// </summary>
    public Vector3 Get3DVector(Vector3 inputDir)
    {
        Vector3 retVal = Vector3.zero;
        if (CameraTransform != null)
        {
            Vector3 forward = Vector3.Scale(CameraTransform.forward, new Vector3(1, 0, 1)).normalized;
            // A camera looking straight down flattens forward to zero length, so world forward is
            // used instead.
            if (MathHelper.VecIsNull(forward))
            {
                forward = Vector3.forward;
            }

            retVal = inputDir.y * forward + inputDir.x * CameraTransform.right;
        }
        else
        {
            retVal.x = inputDir.x;
            retVal.z = inputDir.y;
            inputDir.y = 0;
        }

        return retVal;
    }

    public enum ActionResult
    {
        /// <summary>
        /// EntityMoveAndAttackCommand uses None to mean its attack has not started yet.
        /// </summary>
        None = -1,
        Success = 0,
        Failure = 1,
        InProgress = 2,
    }
}
