/*
 * Sets up animation events for a monster whose three attack states and six skill states all run
 * ClearAll on entry. Each then calls ApplyCommand at point 0.3 or 0.5, so it can chain into the
 * next queued command.
 */
using UnityEngine;

public class HellhoundMonsterAnimation : MonsterAnimation {
	
	protected override void SetTransitionEvents() {

		// This does not call base, which throws.
		states["Base Layer.Attack.Attack_1_1"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
		
		states["Base Layer.Attack.Attack_1_2"]
			.TransitionIn(ClearAll)
				.At(0.5f, ApplyCommand);

		states["Base Layer.Attack.Attack_2"]
			.TransitionIn(ClearAll)
				.At(0.5f, ApplyCommand);
		
		states["Base Layer.Skill1"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
		
		states["Base Layer.Skill2"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
		
		states["Base Layer.Skill3"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
		
		states["Base Layer.Skill4"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
		
		states["Base Layer.Skill5"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
				
		states["Base Layer.Skill6"]
			.TransitionIn(ClearAll)
				.At(0.3f, ApplyCommand);
	}
}
