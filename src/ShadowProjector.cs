/*
 * Creates and sizes a projector-based shadow for a target object by driving a Projector, a blur
 * ShadowTextureRenderer and a DrawTargetObject. CreateShadowProjector instantiates a prefab from
 * Resources and assigns the target first. ConfigureProjectionInitialSize then derives the
 * position, far clip plane and ortho size from the model size and records the starting lossy
 * scale. Update compares the current lossy scale with that record and scales the clip planes and
 * ortho size by the ratio. Each instance adds itself to a static list in Awake so DestroyAll can
 * remove them together.
 */
using UnityEngine;

/// <summary>
/// 아바타의 그림자를 생성합니다.
/// </summary>
[ExecuteInEditMode]
public class ShadowProjector : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;
    [SerializeField]
    private Projector shadowProjector;
    [SerializeField]
    private DynamicShadowProjector.ShadowTextureRenderer shadowTextureRenderer;
    [SerializeField]
    private DynamicShadowProjector.DrawTargetObject drawTargetObject;

    /// <summary>
    /// Stays zero until ConfigureProjectionInitialSize runs, so Update skips all resizing until
    /// then. It is also the baseline that UpdateShadowProjectionSize divides by.
    /// </summary>
    private Vector3 initialLossyScale = Vector3.zero;
    /// <summary>
    /// Only OnValidate sets this, so the editor-only rescale branch in Update stays off until
    /// OnValidate has run with a target.
    /// </summary>
    private Vector3 targetInitialLossyScale = Vector3.zero;
    /// <summary>
    /// Shader property IDs are looked up once per instance and reused for the projector material's
    /// alpha and ambient floats.
    /// </summary>
    private int Alpha_Property_Key = Shader.PropertyToID("_Alpha");
    private int Ambient_Property_Key = Shader.PropertyToID("_Ambient");

    /// <summary>
    /// 프로젝터를 반환합니다.
    /// </summary>
    public Projector GetProjector
    {
        get
        {
            return shadowProjector;
        }
    }

    /// <summary>
    /// 프로젝터를 투영시킬 오브젝트를 변경합니다.
    /// </summary>
    public Transform SetTargetTransform
    {
        get
        {
            return targetTransform;
        }
        set
        {
            targetTransform = value;
            // Forwarding the target to drawTargetObject is what makes the shadow texture renderer
            // draw this object.
            drawTargetObject.target = targetTransform;
        }
    }

    /// <summary>
    /// 그림자 블러 크기를 설정합니다.
    /// </summary>
    public float SetShadowBloorSize
    {
        set
        {
            shadowTextureRenderer.blurSize = value;
        }
    }

    /// <summary>
    /// 그림자 퀄리티 레벨을 설정합니다.
    /// </summary>
    public int SetBloorLevel
    {
        set
        {
            // Out-of-range levels are pinned to the 0–3 range, so 5 becomes 3 and -1 becomes 0.
            shadowTextureRenderer.blurLevel = Mathf.Clamp(value, 0, 3);
        }
    }

    /// <summary>
    /// 프로젝션의 Ortho Size를 설정합니다.
    /// </summary>
    public float OrthographicSize
    {
        get
        {
            return shadowProjector.orthographicSize;
        }
        set
        {
            shadowProjector.orthographicSize = value;
        }
    }

    /// <summary>
    /// 그림자 진도를 설정합니다.
    /// </summary>
    public float ShadowDarkness
    {
        get
        {
            return shadowProjector.material.GetFloat(Alpha_Property_Key);
        }
        set
        {
            //0 ~ 1
            shadowProjector.material.SetFloat(Alpha_Property_Key, Mathf.Clamp(value, 0.0f, 1.0f));
        }
    }

    /// <summary>
    /// 그림자의 Ambient(색상이 잘 침투하지 않는 영역)를 설정합니다.
    /// </summary>
    public float ShadowAmbient
    {
        get
        {
            return shadowProjector.material.GetFloat(Ambient_Property_Key);
        }
        set
        {
            //0 ~ 1
            shadowProjector.material.SetFloat(Ambient_Property_Key, Mathf.Clamp(value, 0.0f, 1.0f));
        }
    }

    /// <summary>
    /// 프로젝터의 관통 투영되는 영역을 조율합니다.
    /// </summary>
    public float ProjectorFarClipPlane
    {
        get
        {
            return shadowProjector.farClipPlane;
        }
        set
        {
            shadowProjector.farClipPlane = value;
        }
    }

    public float ProjectorNearClipPlane
    {
        get
        {
            return shadowProjector.nearClipPlane;
        }
        set
        {
            shadowProjector.nearClipPlane = value;
        }
    }

    /// <summary>
    /// Projector Shadow 인스턴스를 생성합니다.
    /// </summary>
    /// <param name="targetModelSize">그림자를 투영시킬 오브젝트의 크기</param>
    /// <param name="targetModelCenterPosition">그림자를 투영시킬 원점 좌표</param>
    /// <param name="targetTransform">그림자를 투영시킬 오브젝트</param>
    /// <param name="parentTransform">부모 Transform</param>
    /// <returns>그림자가 투영된 Projector Shadow 클래스</returns>
    public static ShadowProjector CreateShadowProjector(Vector3 targetModelSize, Vector3 targetModelCenterPosition, Transform targetTransform, Transform parentTransform = null)
    {
        //아바타 오브젝트의 그림자를 동적으로 생성합니다.
        GameObject shadowProjectorInstance = Instantiate(Resources.Load("ShadowPrejector") as GameObject);
        Debug.LogError(shadowProjectorInstance.name);
        ShadowProjector shadowProjector = shadowProjectorInstance.GetComponent<ShadowProjector>();

        shadowProjector.SetTargetTransform = targetTransform; //위치를 Projector 초기 크기 생성 테스트용으로 사용하기 때문에 해당 코드를 상단에 배치.
        // Sizing runs before reparenting, so the x/z world position set here is replaced when the
        // local position is reset to zero under the parent.
        shadowProjector.ConfigureProjectionInitialSize(targetModelSize, targetModelCenterPosition);
        shadowProjector.transform.parent = parentTransform;
        shadowProjectorInstance.transform.localPosition = Vector3.zero;
        // The shadow starts deactivated when the first child of the detected plane renders with
        // lamShader. If the plane has no children, the shadow stays active.
        if (ARController.Instance.detPlaneCh.transform.childCount > 0)
        {
            if (ARController.Instance.detPlaneCh.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.shader == ARController.Instance.lamShader)
            {
                shadowProjectorInstance.SetActive(false);
            }
        }

        return shadowProjector;
    }

    public void Awake()
    {
        if (createdInstances == null)
        {
            // The list is created lazily because DestroyAll sets it back to null.
            createdInstances = new System.Collections.Generic.List<ShadowProjector>();
        }
        createdInstances.Add(this);
    }

    public static void DestroyAll()
    {
        if (createdInstances != null)
        {
            foreach (var inst in createdInstances)
            {
                // Unity's overloaded equality treats already destroyed objects as null, so entries
                // destroyed elsewhere are skipped.
                if (inst != null)
                {
                    Destroy(inst.gameObject);
                }
            }
            // Nulling the list lets the next Awake start a fresh registry.
            createdInstances.Clear();
            createdInstances = null;
        }
    }

    /// <summary>
    /// Projector Shadow의 초기 크기를 설정합니다.
    /// </summary>
    /// <param name="targetModelSize">그림자를 투영시킬 오브젝트의 크기</param>
    /// <param name="targetModelCenterPosition">그림자를 투영시킬 원점 좌표</param>
    public void ConfigureProjectionInitialSize(Vector3 targetModelSize, Vector3 targetModelCenterPosition)
    {
        this.transform.localScale = targetModelSize;
        // The root is placed at ground height (y = 0) under the model's centre.
        this.transform.position = new Vector3(targetModelCenterPosition.x, 0.0f, targetModelCenterPosition.z);

        //그림자 투영 애니메이션 점 크기의 여유분을 줌.
        shadowProjector.transform.position = new Vector3(shadowProjector.transform.position.x, targetModelSize.y, shadowProjector.transform.position.z);
        // The far clip reaches 10% past the projector's height. A model 2 units tall puts the
        // projector at y = 2 and the far clip at 2.2.
        shadowProjector.farClipPlane = shadowProjector.transform.position.y * 1.1f;

        // Ortho size comes from the larger of width and height, scaled by 0.85; depth is ignored.
        // For a size of (1.2, 1.8, z) the result is 1.8 × 0.85 = 1.53.
        if (targetModelSize.x > targetModelSize.y)
        {
            shadowProjector.orthographicSize = targetModelSize.x * 0.85f;
        }
        else
        {
            shadowProjector.orthographicSize = targetModelSize.y * 0.85f;
        }

        //그림자 블러 렌더러 실행 크기 초기화.
        SetBloorLevel = 1;
        SetShadowBloorSize = 5.5f;
        ShadowDarkness = 0.7f;
        ShadowAmbient = 0.1f;

        // This scale is recorded last so it becomes the baseline for later resizing in Update.
        initialLossyScale = this.transform.lossyScale;
    }

    public void OnValidate()
    {
        if (targetTransform != null)
        {
            // Configuration happens only when a target is set but the drawer has none yet, so the
            // same target is not set up again on every later inspector change.
            if (drawTargetObject.target == null)
            {
                ConfigureProjectionInitialSize(targetTransform.localScale, targetTransform.position);
                drawTargetObject.target = targetTransform;
                this.transform.localScale = targetTransform.localScale;
            
                // Recording the target's scale here enables the editor-only rescale branch in
                // Update.
                targetInitialLossyScale = targetTransform.lossyScale;
            }
        }
        else
        {
            // Clearing the target in the inspector also clears the drawer's target.
            if (drawTargetObject.target != null)
                drawTargetObject.target = null;
        }
    }

    private void UpdateShadowProjectionSize()
    {
        // For example, if the lossy y-scale grows from 2 to 3, the ratio is 1.5 and a far clip of
        // 2.2 becomes 3.3. The baseline is then reset, so the next call yields 1 unless the scale
        // changes again.
        float sizeratio = this.transform.lossyScale.y / initialLossyScale.y;

        shadowProjector.farClipPlane *= sizeratio;
        shadowProjector.nearClipPlane *= sizeratio;
        shadowProjector.orthographicSize *= sizeratio;

        initialLossyScale = this.transform.lossyScale;
    }

    public void Update()
    {
        //타겟 오브젝트가 설정된 상태에서 사이즈 조정이 진행 되었다면 해당 사이즈 비율에 맞추어서 그림자 투영 사이즈 또한 자동 조정.
        if (targetTransform != null && initialLossyScale != Vector3.zero)
        {
            if(Application.isEditor && targetInitialLossyScale != Vector3.zero)
            {
                // In the editor, this object's scale follows the target's y-scale change. The new
                // target scale is then recorded before the projection is resized.
                this.transform.localScale *= targetTransform.lossyScale.y / targetInitialLossyScale.y;

                targetInitialLossyScale = targetTransform.lossyScale;
                UpdateShadowProjectionSize();
            }

            // Outside the editor the projection resizes only when the scale has changed. In the
            // editor it runs every frame, and with an unchanged scale the ratio of 1 leaves the
            // values as they are.
            if (initialLossyScale != this.transform.lossyScale || Application.isEditor)
            {
                UpdateShadowProjectionSize();
            }
        }
    }


    /// <summary>
    /// This static registry is shared by all instances: Awake fills it and DestroyAll empties it.
    /// </summary>
    private static System.Collections.Generic.List<ShadowProjector> createdInstances = null;
}
