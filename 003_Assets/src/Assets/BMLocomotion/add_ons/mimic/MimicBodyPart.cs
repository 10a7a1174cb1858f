using UnityEngine;

/// <summary>
/// Replicates the transformation of another BodyPart.
/// </summary>
[RequireComponent(typeof(BodyPart))]
public class MimicBodyPart : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// The BodyPart under influence of the source BodyPart.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private BodyPart m_bodyPart;
    
    /// <summary>
    /// The source BodyPart.
    /// </summary>
    [SerializeField]
    private BodyPart m_target;

    /// <summary>
    /// Via what means will the target transformation chase the pose?
    /// <para>WorldPosition entails a completely worldspace transformation from the bones position and rotation to the targets.</para>
    /// <para>LocalRotation entails using the world position of of our root but mimicing the localRotation of the source's root.</para>
    /// </summary>
    public MimicTransformationMode transformationMode;

    /// <summary>
    /// How intensely the target transformations affect our bones.
    /// </summary>
    [SerializeField]
    private float m_blendWeight = 1;
    #endregion

	#region Properties
    /// <summary>
    /// The BodyPart that is under the influence of the source BodyPart.
    /// </summary>
    public BodyPart bodyPart
    {
        get
        {
            // The field is cached lazily. RequireComponent keeps a BodyPart on this GameObject.
            m_bodyPart = m_bodyPart == null ? GetComponent<BodyPart>() : m_bodyPart;
            return m_bodyPart;
        }
    }
  
    /// <summary>
    /// The BodyPart whose transformation we will mimic.
    /// </summary>
    public BodyPart target
    {
        get
        {
            return m_target;
        }
        
        set
        {
            // Outside play mode only the field is stored, so no components are added, destroyed or
            // toggled while editing.
            if(Application.isPlaying)
            {

                // Before switching targets, remove the broadcaster on the old target that forwards
                // collisions to this body part, so it stops receiving them.
                if(m_target != null && m_target != value)
                {
                    var list = new System.Collections.Generic.List<CollisionBroadcaster>(m_target.GetComponents<CollisionBroadcaster>());
                    var found = list.Find((CollisionBroadcaster item) => item.target == bodyPart.gameObject);
                    
                    if(found != null)
                        DestroyImmediate(found);
                }

                if(value == null)
                {
                    if(bodyPart.generatedCollider != null)
                        bodyPart.generatedCollider.enabled = true;
                }
                else if(value.generatedCollider != null)
                {
                    var collisionBroadcaster = value.GetComponent<CollisionBroadcaster>();
                    
                    if(collisionBroadcaster == null)
                        collisionBroadcaster = value.gameObject.AddComponent<CollisionBroadcaster>();

                    collisionBroadcaster.target = bodyPart.gameObject;

                    // While mimicking a target that has a generated collider, our own collider is
                    // disabled. Clearing the target re-enables it.
                    if(bodyPart.generatedCollider != null)
                        bodyPart.generatedCollider.enabled = false;
                }
            }
            
            m_target = value;
        }
    }

    /// <summary>
    /// How intensely the target transformations affect our bones.
    /// </summary>
    public float blendWeight
    {
        get
        {
            return m_blendWeight;
        }

        set
        {
            m_blendWeight = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// This is only written by ComputeMimicTransformations, so it keeps its last value while
    /// skipped.
    /// </summary>
    public Vector3 currentMimicTargetPosition {get; private set;}

    public Quaternion currentMimicTargetRotation {get; private set;}
    #endregion

    void Awake()
    {
        // Assigning the serialized value back to itself runs the setter at startup. The inspector
        // writes m_target directly, so this is what sets up the CollisionBroadcaster and collider
        // state for a target chosen in the editor.
        target = target;
    }

    /// <summary>
    /// Combines the weight on all mimicBodyParts.
    /// </summary>
    public void SetBlendWeight(float weight, MimicPropagationMode mode = MimicPropagationMode.Self)
    {
        if(mode == MimicPropagationMode.Hierarchy)
        {
            // GetComponentsInChildren includes this component, so the assignment below repeats for
            // self.
            foreach(var mimic in GetComponentsInChildren<MimicBodyPart>())
                mimic.blendWeight = weight;
        }

        blendWeight = weight;
    }

    /// <summary>
    /// Copies the settings from other into itself. Saves the tediousness of copying values one at a time.
    /// </summary>
    /// <param name="other">The MimicBodyPart to copy the settings from.</param>
	public void CopySettingsFrom(MimicBodyPart other)
    {
        // This goes through the setter so the collision wiring follows the new target.
        target = other.target;
        blendWeight = other.blendWeight;
        transformationMode = other.transformationMode;
        enabled = other.enabled;
    }
    
    /// <summary>
    /// Applies mimic transformations immediately.
    /// <para>Is essentially a call ComputeMimicTransformations then immediately ApplyMimicTransformations.</para>
    /// </summary>
    public void ApplyMimicTransformationsNow()
    {
        // Compute must run first, because Apply reads the cached results.
        ComputeMimicTransformations();
        ApplyMimicTransformations();
    }

    /// <summary>
    /// Apply the mimic transformations.
    /// </summary>
    public void ApplyMimicTransformations()
    {
        // A weight of zero or less leaves the bone untouched.
        if(target == null || blendWeight <= 0)
            return;

        // A joint is driven through its target rotation. Without a joint, the transform is written
        // only when no non-kinematic rigidbody owns it.
        if(bodyPart.joint != null)
        {
            JointHelpers.SetJointTargetRotationUsingLocalRotation(bodyPart.joint, bodyPart.initialRotation, bodyPart.jointFrameOffset, currentMimicTargetRotation);
        }
        else if(bodyPart.rigidbody == null || bodyPart.rigidbody.isKinematic)
        {
            switch(transformationMode)
            {
                case MimicTransformationMode.LocalRotation: 
                    bodyPart.bone.localRotation = currentMimicTargetRotation; 
                    break;

                case MimicTransformationMode.WorldPositionAndRotation:
                    bodyPart.bone.rotation = currentMimicTargetRotation;
                    bodyPart.bone.position = currentMimicTargetPosition;
                    break;
            }
        }
    }

    /// <summary>
    /// Calculate the mimic transformations.
    /// </summary>
    public void ComputeMimicTransformations()
    {
        if(target == null || blendWeight <= 0)
            return;

        switch(transformationMode)
        {
            case MimicTransformationMode.LocalRotation:
                
                // Lerp blends from our own pose toward the target's. A weight of 0.25 moves a
                // quarter of the way.
                currentMimicTargetRotation = Quaternion.Lerp(bodyPart.bone.localRotation, target.bone.localRotation, blendWeight);
                
                break;
            
            case MimicTransformationMode.WorldPositionAndRotation:
                
                currentMimicTargetRotation = Quaternion.Lerp(bodyPart.bone.rotation, target.bone.rotation, blendWeight);
                currentMimicTargetPosition = Vector3.Lerp(bodyPart.bone.position, target.bone.position, blendWeight);
                
                break;
        }
    }
}
