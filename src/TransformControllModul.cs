/*
 * Changes one target transform using entries from a serialized array of Position, Rotation and
 * Scale vectors, picked by index. Each public method chooses one part and a space and calls one of
 * three helpers, which multiply per axis, add, or replace in local or world space. Scale is
 * handled only as local scale. The target is set directly or taken from an InstantiateModule's
 * latest clone, and the SetParent methods move it under another transform.
 */
using UnityEngine;

public class TransformControllModul : MonoBehaviour
{
    /// <summary>
    /// Indexed by the int argument of the public methods. An index outside the array throws, while
    /// a null or empty array makes every change do nothing.
    /// </summary>
    [SerializeField] private TransformDataModul[] transformesDatas;
    /// <summary>
    /// Every change and SetParent call acts on this transform, which must be set first.
    /// </summary>
    [SerializeField] private Transform defoultTargetTransform;

    public void SetTargetTransform(Transform targetTransform)
    {
        defoultTargetTransform = targetTransform;
    }

    public void SetTargetTransformFromModul(InstantiateModule instantiateModule)
    {
        // Reads the transform of the module's most recent clone, so the module must have created
        // one.
        defoultTargetTransform = instantiateModule.GetCreatedObjectTransform;
    }

    public void SetParent(Transform parent)
    {
        // Unity keeps the world pose by default when reparenting.
        defoultTargetTransform.SetParent(parent);
    }

    public void SetParentAndReset(Transform parent)
    {
        defoultTargetTransform.SetParent(parent);
        // After reparenting, local scale, rotation and position are reset, so the object sits at
        // the parent's origin with the parent's orientation and scale.
        defoultTargetTransform.localScale = Vector3.one;
        defoultTargetTransform.localRotation = Quaternion.identity;
        defoultTargetTransform.localPosition = Vector3.zero;
    }

    // ======== Multiplying Transforms Start ========

    public void MultiplyWithPosition(int transformesDatasIndex)
    {
        // With the named argument space, the flags that are not passed stay false.
        MultiplyTransformData(transformesDatasIndex, true, space : Space.World);
    }
    public void MultiplyWithLocalPosition(int transformesDatasIndex)
    {
        MultiplyTransformData(transformesDatasIndex, true, space : Space.Self);
    }
    public void MultiplyWithRotation(int transformesDatasIndex)
    {
        MultiplyTransformData(transformesDatasIndex, false, true, space : Space.World);
    }
    public void MultiplyWithLocalRotation(int transformesDatasIndex)
    {
        MultiplyTransformData(transformesDatasIndex, false, true, space : Space.Self);
    }
    public void MultiplyWithLocalScale(int transformesDatasIndex)
    {
        MultiplyTransformData(transformesDatasIndex, false, false, true, space : Space.Self);
    }

    /// <summary>
    /// Multiplies each axis of the chosen part by the entry's matching axis: local position (2, 4,
    /// 6) times (1, 0.5, 0) gives (2, 2, 0). Rotation multiplies the Euler angles Unity returns,
    /// which lie between 0 and 360, so local angles (0, 90, 0) times (1, 2, 1) give (0, 180, 0).
    /// </summary>
    void MultiplyTransformData(int index, bool multiplyWithPosition = false, bool multiplyWithRotation = false, bool multiplyWithScale = false, Space space = Space.Self)
    {
        if (transformesDatas != null && transformesDatas.Length > 0)
        {
            if (multiplyWithPosition == true)
            {
                if (space == Space.Self)
                {
                    defoultTargetTransform.localPosition = new Vector3(defoultTargetTransform.localPosition.x * transformesDatas[index].Position.x, defoultTargetTransform.localPosition.y * transformesDatas[index].Position.y, defoultTargetTransform.localPosition.z * transformesDatas[index].Position.z);
                }else
                {
                    // World position is multiplied as a whole, so a y factor of 0 moves the object
                    // to world height 0 whatever its parent.
                    defoultTargetTransform.position = new Vector3(defoultTargetTransform.position.x * transformesDatas[index].Position.x, defoultTargetTransform.position.y * transformesDatas[index].Position.y, defoultTargetTransform.position.z * transformesDatas[index].Position.z);
                }

            }
            if (multiplyWithRotation == true)
            {
                if (space == Space.Self)
                {
                    defoultTargetTransform.localEulerAngles = new Vector3(defoultTargetTransform.localEulerAngles.x * transformesDatas[index].Rotation.x, defoultTargetTransform.localEulerAngles.y * transformesDatas[index].Rotation.y, defoultTargetTransform.localEulerAngles.z * transformesDatas[index].Rotation.z);
                }
                else
                {
                    defoultTargetTransform.eulerAngles = new Vector3(defoultTargetTransform.eulerAngles.x * transformesDatas[index].Rotation.x, defoultTargetTransform.eulerAngles.y * transformesDatas[index].Rotation.y, defoultTargetTransform.eulerAngles.z * transformesDatas[index].Rotation.z);
                }
            }
            if (multiplyWithScale == true)
            {
                // Scale ignores the space argument and always uses local scale.
                defoultTargetTransform.localScale = new Vector3(defoultTargetTransform.localScale.x * transformesDatas[index].Scale.x, defoultTargetTransform.localScale.y * transformesDatas[index].Scale.y, defoultTargetTransform.localScale.z * transformesDatas[index].Scale.z);
            }
        }
    }
    // ======== Multiplying Transforms End ========

    // ======== Adding Transforms Start ========

    public void AddToPosition(int transformesDatasIndex)
    {
        AddTransformData(transformesDatasIndex, true, false, false, Space.World);
    }
    public void AddToLocalPosition(int transformesDatasIndex)
    {
        AddTransformData(transformesDatasIndex, true, false, false, Space.Self);
    }

    public void AddToRotation(int transformesDatasIndex)
    {
        AddTransformData(transformesDatasIndex, false, true, false, Space.World);
    }
    public void AddToLocalRotation(int transformesDatasIndex)
    {
        AddTransformData(transformesDatasIndex, false, true, false, Space.Self);
    }
    public void AddToLocalScale(int transformesDatasIndex)
    {
        AddTransformData(transformesDatasIndex, false, false, true, Space.Self);
    }

    /// <summary>
    /// Adds the entry's vector to the chosen part: position (1, 0, 0) plus (0, 2, 0) gives (1, 2,
    /// 0), and a Euler y of 350 plus 20 gives 370, the same turn as 10.
    /// </summary>
    void AddTransformData(int index, bool addToPosition = false, bool addToRotation = false, bool addToScale = false, Space space = Space.Self)
    {
        if (transformesDatas != null && transformesDatas.Length > 0)
        {
            if (addToPosition == true)
            {
                if (space == Space.Self)
                {
                    defoultTargetTransform.localPosition += transformesDatas[index].Position;
                }
                else
                {
                    // World space moves the object along world axes, whatever the parent's
                    // rotation or scale.
                    defoultTargetTransform.position += transformesDatas[index].Position;
                }
            }
            if (addToRotation == true)
            {
                if (space == Space.Self)
                {
                    defoultTargetTransform.localEulerAngles += transformesDatas[index].Rotation;
                }
                else
                {
                    defoultTargetTransform.eulerAngles += transformesDatas[index].Rotation;
                }
            }
            if (addToScale == true)
            {
                // Scale is added per axis: (1, 1, 1) plus (0.5, 0, 0) gives (1.5, 1, 1).
                defoultTargetTransform.localScale +=  transformesDatas[index].Scale;
            }
        }
    }
    // ======== Adding Transforms End ========

    // ======== Setting Transforms Start ========

    public void SetLocalPosition(int transformesDatasIndex)
    {
        SetTransformData(transformesDatasIndex, true, false, false, Space.Self);
    }
    public void SetLocalScale(int transformesDatasIndex)
    {
        SetTransformData(transformesDatasIndex, false, false, true, Space.Self);
    }
    public void SetLocalRotation(int transformesDatasIndex)
    {
        SetTransformData(transformesDatasIndex, false, true, false, Space.Self);
    }

    public void SetPosition(int transformesDatasIndex)
    {
        SetTransformData(transformesDatasIndex, true, false, false, Space.World);
    }

    public void SetRotation(int transformesDatasIndex)
    {
        SetTransformData(transformesDatasIndex, false, true, false, Space.World);
    }

    /// <summary>
    /// Replaces the chosen part with the entry's vector; scale is only set as local scale.
    /// </summary>
    void SetTransformData(int index, bool overridePositions = false, bool overrideRotation = false, bool overrideScale = false, Space space = Space.Self)
    {
        if (transformesDatas != null && transformesDatas.Length > 0)
        {
            if (overridePositions == true)
            {
                if(space == Space.Self)
                {
                    // Local position is relative to the parent, so the same entry lands elsewhere
                    // under a different parent.
                    defoultTargetTransform.localPosition = transformesDatas[index].Position;
                } else
                {
                    defoultTargetTransform.position = transformesDatas[index].Position;
                }
            }
            if (overrideRotation == true)
            {
                if (space == Space.Self)
                {
                    // Euler angles are turned into a rotation, so reading them back may give
                    // equivalent but different numbers, such as 370 read as 10.
                    defoultTargetTransform.localEulerAngles = transformesDatas[index].Rotation;
                }
                else
                {
                    defoultTargetTransform.eulerAngles = transformesDatas[index].Rotation;
                }
            }

            if (overrideScale == true)
            {
                defoultTargetTransform.localScale = transformesDatas[index].Scale;
            }
        }
    }
    // ======== Setting Transforms End ========
}
/// <summary>
/// Plain per-axis values. The calling method decides whether they act as factors, offsets or
/// absolute values, and Rotation is in Euler degrees.
/// </summary>
[System.Serializable] public class TransformDataModul
{
    public Vector3 Position;
    public Vector3 Rotation;
    public Vector3 Scale;
}
