using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// Mimics the way another Biped transforms.
/// </summary>
[RequireComponent(typeof(Biped))]
public class MimicBiped : MonoBehaviour
{
    #region MismatchException
    public class MismatchException : Exception
    {
        public MismatchException(String[] mismatches) : base(GetErrorMessage(mismatches)) {}

        public static string GetErrorMessage(String[] mismatches)
        {
            StringBuilder messageBuilder = new StringBuilder();

            messageBuilder.Append("The target had the following problems:");

            foreach(string mismatch in mismatches)
                messageBuilder.AppendFormat("\n\t- {0}", mismatch);

            return messageBuilder.ToString();
        }
    }
    #endregion

	#region Fields
    /// <summary>
    /// The Biped whose bones are being transformed to match those of target. 
    /// </summary>
    /// <value>The biped.</value>
    [SerializeField][HideInInspector]
    private Biped m_biped;

    /// <summary>
    /// The Biped whose bones are being read to determine each transformation. 
    /// </summary>
    [SerializeField]
    private Biped m_target;

    /// <summary>
    /// How intensely the target transformations affect our bones.
    /// </summary>
    [SerializeField]
    private float m_blendWeight = 1;

    /// <summary>
    /// How will the root influence the pose?
    /// <para>WorldPosition entails a completely worldspace transformation from the bones position and rotation to the targets.</para>
    /// <para>LocalRotation entails using the world position of of our root but mimicing the localRotation of the source's root.</para>
    /// <para>None will not mimic the root bone at all, its position or rotation.</para>
    /// </summary>
    [SerializeField]
    private MimicTransformationMode m_pelvisTransformationMode = MimicTransformationMode.WorldPositionAndRotation;
    #endregion

	#region Properties
    /// <summary>
    /// The Biped whose bones are being transformed to match those of target. 
    /// </summary>
    /// <value>The biped.</value>
    public Biped biped
    {
        get
        {
            m_biped = m_biped == null ? GetComponent<Biped>() : m_biped;

            return m_biped;
        }
    }
  
    /// <summary>
    /// The Biped whose bones are being read to determine each transformation. 
    /// </summary>
    public Biped target
    {
        get
        {
            return m_target;
        }

        set
        {
            Biped oldTarget = target;

            m_target = value;

            if(target != null && !isTargetValid)
            {
                string[] reasons = GetProblems();

                m_target = oldTarget;

                throw new MismatchException(reasons);
            }

            if(Application.isPlaying)
            {
                var ourParts = biped.allParts;

                BodyPart[] theirParts = new BodyPart[ourParts.Length];

                if(target != null)
                    theirParts = target.allParts;

                for(int i = 0; i < ourParts.Length; i++)
                    ourParts[i].mimic.target = theirParts[i];               
            }
        }
    }

    /// <summary>
    /// Whether or not the current target is valid for mimicry.  
    /// </summary>
    public bool isTargetValid
    {
        get
        {
            string[] problems = GetProblems();

            return problems != null && problems.Length == 0;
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

            if(!Application.isPlaying)
                return;

            foreach(var part in biped.allParts)
                part.mimic.blendWeight = blendWeight;
        }
    }

    /// <summary>
    /// How will the pelvis influence the pose?
    /// <para>WorldPosition entails a completely worldspace transformation from the bones position and rotation to the targets.</para>
    /// <para>LocalRotation entails using the world position of of our root but mimicing the localRotation of the source's root.</para>
    /// <para>None will not mimic the root bone at all, its position or rotation.</para>
    /// </summary>
    public MimicTransformationMode pelvisTransformationMode
    {
        get
        {
            return m_pelvisTransformationMode;
        }
        
        set
        {
            m_pelvisTransformationMode = value;
			biped.pelvis.mimic.transformationMode = value;
        }
    }
    #endregion

    void Awake()
    {
        // fire getters and setters on all of our properties.
        target = target;
        blendWeight = blendWeight;
        pelvisTransformationMode = pelvisTransformationMode;
    }

    /// <summary>
    /// When enabled, resets the pose on all BodyParts to their mimic transformations.
    /// </summary>
    void Start()
    {
        if(enabled)
        {
            foreach(var part in biped.allParts)
                part.mimic.ApplyMimicTransformationsNow();
        }
    }
    
	public void CopySettingsFrom(MimicBiped other)
    {
        target = other.target;
        blendWeight = other.blendWeight;
        pelvisTransformationMode = other.pelvisTransformationMode;
        enabled = other.enabled;
    }
    
    /// <summary>
    /// Criticizes the current target and its compatability to being mimiced.
    /// </summary>
    /// <returns>Array of strings describing the reasons the target is incompatible.</returns>
    public string[] GetProblems()
    {
        if(target == null)
            return new string[1] { "Target is null." };

        if(!target.satisfiesMinimumDefinition)
            return new string[1] { string.Format("{0} minimum definition not satisfied.", target) };

        var foundProblemsList = new List<string>();

        {
            if(biped.spine.Count != target.spine.Count)
                foundProblemsList.Add("Spine does not match.");

            if(biped.leftToe != null && target.leftToe == null)
                foundProblemsList.Add("Left Toe does not match.");
            
            if(biped.rightToe != null && target.rightToe == null)
                foundProblemsList.Add("Right Toe does not match.");
            
            if((biped.leftCollar != null && target.leftCollar == null) || (biped.leftCollar == null && target.leftCollar != null))
                foundProblemsList.Add("Left Collar does not match.");
            
            if((biped.rightCollar != null && target.rightCollar == null) || (biped.rightCollar == null && target.rightCollar != null))
                foundProblemsList.Add("Right Collar does not match.");
            
            if((biped.neck == null && target.neck != null) || 
			   (biped.neck != null && target.neck == null) || 
				(biped.neck != null && target.neck != null && biped.neck.Count != target.neck.Count))
                foundProblemsList.Add("Neck does not match.");
        }
        
        return foundProblemsList.ToArray();
    }

    void OnAnimatorIK(int layerIndex)
    {
        if(!enabled || !biped.animator.enabled)
            return;

        foreach(var part in biped.allParts)
            part.mimic.ComputeMimicTransformations();
    }

    void LateUpdate()
    {
        if(biped.animator != null && biped.animator.isHuman && biped.animator.enabled)
        {
            foreach(var part in biped.allParts)
                part.mimic.ApplyMimicTransformations();
        }
        else if(biped.animator == null || !biped.animator.isHuman || !biped.animator.enabled)
        {
            foreach(var part in biped.allParts)
                part.mimic.ApplyMimicTransformationsNow();
        }
    }
}
