/*
 * Gives the gauntlet comrade its element-specific particle prefabs and its per-state animation
 * callbacks. SetParticlePrefabs adds prefabs from a gauntlet folder chosen by the owner's element
 * type on top of whatever the base class already loaded. SetTransitionEvents adds this weapon's
 * attack, skill, guard and evade states after the base registrations. Each state gets ClearAll
 * through TransitionIn and ApplyCommand through At.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using KGFUtils;

public class GauntletComradeAnimation : ComradeAnimation
{
    public GauntletComradeAnimation ()
    {
    }

    public override void SetParticlePrefabs ()
    {
        base.SetParticlePrefabs ();

        // Names already in particlePrefabList are skipped, whether the base call or an earlier
        // pass put them there, so an existing prefab is never replaced.
        foreach (string name in elementParticlePrefabs) {
            if (particlePrefabList.ContainsKey(name) == false) {
                // For example, an element type of Fire and a name of Hit give the path
                // "Particle/Gauntlet/Fire/Hit".
                string path = Util.AppendString("Particle/Gauntlet/", owner.ElementType, "/", name);
                GameObject go = ResourcesMgr.LoadResource(path) as GameObject;
                // A resource that is missing or is not a GameObject adds no entry, so the name
                // stays absent and a later call will try to load it again.
                if(go != null)
                {
                    AddParticlePrefab(name, go);
                }
            }
        }
    }

    /// <summary>
    /// The base registrations run first, and then each state below is looked up by its full "Base
    /// Layer." path.
    /// </summary>
    protected override void SetTransitionEvents ()
    {
        base.SetTransitionEvents ();
        //BASE
        //==========================================================================================================
        //FORWARD
        states["Base Layer.Run"].TransitionIn (new Action (ClearAll)).At (0.1f, new Action (ApplyCommand));

        //------------------------WEAPON SKILL-----------------------//
        states["Base Layer.Attack.Right Hook"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states["Base Layer.Attack.Left_BodyBlow"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states["Base Layer.Attack.Right_Straight"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states["Base Layer.Attack.Right_InstantImpact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Right_BackSpinBlow"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Right_FinishUppercut"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        //-----------------------Impact-----------------------------//
        states ["Base Layer.Attack.Double_Impact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Right Impact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Left_Impact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Left_Compression"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Left_ShoulderCharge"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Left_InstantImpact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Jump_Impact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Ground_Impact"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        //-----------------------skill------------------------------//
        states["Base Layer.Skill1"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states["Base Layer.Skill2"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states["Base Layer.Skill3"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        //GUARD
        //==========================================================================================================

        states["Base Layer.GuardIdle"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        //EVADE
        //==========================================================================================================
        states["Base Layer.Evade.EvadeStep"].TransitionIn (new Action (ClearAll)).At (0.1f, new Action (ApplyCommand));
        // The forward and back steps wait until 0.7f before ApplyCommand, while EvadeStep uses
        // 0.1f.
        states["Base Layer.Evade.ForwardStep"].TransitionIn (new Action (ClearAll)).At (0.7f, new Action (ApplyCommand));
        states["Base Layer.Evade.BackStep"].TransitionIn (new Action (ClearAll)).At (0.7f, new Action (ApplyCommand));
        //OTHER
        //==========================================================================================================

        states["Base Layer.UsePortion"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
    }
}
