/*
 * Turns each transform in a list to face one target every frame. Then, for each axis marked as
 * ignored, it puts back the Euler angle that transform had before the turn. The target is set
 * directly or taken from the main camera, either when SetSceneCameraAsTargetTransform(true) is
 * called or in Start when UseSceneCameraAsTargetTransform is already set. Followers can be added
 * at runtime, and null followers and a null target are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class LookAtTransform : MonoBehaviour
{
    public bool UseSceneCameraAsTargetTransform;
    /// <summary>
    /// An ignored axis keeps its Euler angle from before LookAt instead of the value LookAt
    /// produces.
    /// </summary>
    public bool ignore_axis_X;
    public bool ignore_axis_Y;
    public bool ignore_axis_Z;
    [SerializeField] private Transform targetTransform;
    [SerializeField] private List<Transform> lookingTransforms;
    public void IngorAxisX(bool ignore)
    {
        ignore_axis_X = ignore;
    }
    public void IngorAxisY(bool ignore)
    {
        ignore_axis_Y = ignore;
    }
    public void IngorAxisZ(bool ignore)
    {
        ignore_axis_Z = ignore;
    }
    /// <summary>
    /// Passing false only clears the flag; the current target, camera or not, stays.
    /// </summary>
    public void SetSceneCameraAsTargetTransform(bool useSceneCameraAsTargetTr)
    {
        // The camera becomes the target when the new flag is true.
        if (useSceneCameraAsTargetTr == true)
        {
            targetTransform = Camera.main.transform;
        }
        UseSceneCameraAsTargetTransform = useSceneCameraAsTargetTr;
    }
    public void SetNewTargetTransform(Transform targetTransform)
    {
        this.targetTransform = targetTransform;
    }
    public void AddFollowerTransform(Transform newfollowerTransform)
    {
        // Adding a follower clears the camera flag but keeps the current target, since only Start
        // reads the flag.
        UseSceneCameraAsTargetTransform = false;
        if(lookingTransforms == null)
        {
            lookingTransforms = new List<Transform>();
        }
        lookingTransforms.Add(newfollowerTransform);
    }

    void Start()
    {
        // With the flag set before Start, the main camera becomes the target.
        if (UseSceneCameraAsTargetTransform == true)
        {
            SetSceneCameraAsTargetTransform(true);
        }
    }
    void Update()
    {
        if (targetTransform != null)
        {
            if (lookingTransforms != null)
            {
                foreach (Transform lookTransform in lookingTransforms)
                {
                    if (lookTransform != null)
                    {
                        // Angles are saved before LookAt so ignored axes can be restored: with Y
                        // ignored, (0, 90, 0) turned to (10, 30, 0) ends as (10, 90, 0).
                        Vector3 prevEulerAngles = lookTransform.eulerAngles;
                        lookTransform.LookAt(targetTransform);
                        if (ignore_axis_X == true || ignore_axis_Y == true || ignore_axis_Z == true)
                        {
                            prevEulerAngles.x = ignore_axis_X == true ? prevEulerAngles.x : lookTransform.eulerAngles.x;
                            prevEulerAngles.y = ignore_axis_Y == true ? prevEulerAngles.y : lookTransform.eulerAngles.y;
                            prevEulerAngles.z = ignore_axis_Z == true ? prevEulerAngles.z : lookTransform.eulerAngles.z;
                            lookTransform.eulerAngles = prevEulerAngles;
                        }
                    }
                }
            }
        }
    }
}
