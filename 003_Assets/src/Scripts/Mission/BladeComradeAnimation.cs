/*
 * Sets up blade-specific comrade animation on top of ComradeAnimation: it adds element particle
 * prefabs from the blade folder and wires transition events for attack, skill, guard, evade and
 * potion states.
 */
using UnityEngine;

public class BladeComradeAnimation : ComradeAnimation
{
	public override void SetParticlePrefabs()
	{
		base.SetParticlePrefabs ();

		// For each name in elementParticlePrefabs that the base setup has not already registered,
		// loads the prefab from the folder for the owner's element type; names whose resource
		// fails to load are skipped.
		foreach (var i in elementParticlePrefabs)
		{
			if(!particlePrefabList.ContainsKey(i))
			{
				string path = Util.AppendString("Particle/Blade/", owner.ElementType, "/", i);
				var res = ResourcesMgr.LoadResource (path) as GameObject;
				if (res != null) {
					AddParticlePrefab (i, res);
				}
			}
		}
	}
    protected override void SetTransitionEvents()
    {
        base.SetTransitionEvents();

        // Each listed state runs ClearAll on entry and then ApplyCommand at 0.3 into the state.
        states["Base Layer.Attack.Vertical_Cut_01"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Vertical_Cut_02"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Vertical_Cut_03"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Horizontal_Cut_04"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Horizontal_Cut_05"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Fail_Combo"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Horizontal_Cut_01"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Vertical_Cut_05"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Vertical_Cut_04"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Horizontal_Cut_02"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Attack.Horizontal_Cut_03"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);

        states["Base Layer.Skill1"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Skill2"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        states["Base Layer.Skill3"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
        // Guard idle and the three evade steps call ApplyCommand later, at 0.5 instead of 0.3.
        states["Base Layer.GuardIdle"].TransitionIn(ClearAll).At(0.5f, ApplyCommand);

        states["Base Layer.Evade.ForwardStep"].TransitionIn(ClearAll).At(0.5f, ApplyCommand);
        states["Base Layer.Evade.EvadeStep"].TransitionIn(ClearAll).At(0.5f, ApplyCommand);
        states["Base Layer.Evade.BackStep"].TransitionIn(ClearAll).At(0.5f, ApplyCommand);

        states["Base Layer.UsePortion"].TransitionIn(ClearAll).At(0.3f, ApplyCommand);
    }
}
