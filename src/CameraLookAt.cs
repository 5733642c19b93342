/*
 * Each late update, in edit mode too, turns this object toward Target while keeping its own up
 * axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraLookAt : MonoBehaviour
{
    public Transform Target;

    private void LateUpdate()
    {
        if (Target != null)
        {
            transform.LookAt(Target, transform.up);
        }
    }
}
