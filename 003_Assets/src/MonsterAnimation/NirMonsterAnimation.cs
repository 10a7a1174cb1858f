/*
 * Sets up animation events for a monster with two attack chains and four skills. Each attack stage
 * runs ClearAll on entry and calls ApplyCommand at point 0.4 to 0.5. The skills and the four
 * jump-move states only clear on entry.
 */
using UnityEngine;

public class NirMonsterAnimation : MonsterAnimation {

	protected override void SetTransitionEvents () {

		states["Base Layer.Attack.Attack_1_1"]
			.TransitionIn(ClearAll)
				.At(0.5f, ApplyCommand);

		states["Base Layer.Attack.Attack_1_2"]
			.TransitionIn(ClearAll)
				.At(0.5f, ApplyCommand);

		states["Base Layer.Attack.Attack_1_3"]
			.TransitionIn(ClearAll)
				.At(0.5f, ApplyCommand);

		states["Base Layer.Attack.Attack_2_1"]
			.TransitionIn(ClearAll)
				.At(0.45f, ApplyCommand);

		states["Base Layer.Attack.Attack_2_2"]
			.TransitionIn(ClearAll)
				.At(0.4f, ApplyCommand);

		states["Base Layer.Skill1"]
			.TransitionIn(ClearAll);
		
		states["Base Layer.Skill2"]
			.TransitionIn(ClearAll);
		
		states["Base Layer.Skill3"]
			.TransitionIn(ClearAll);
		
		states["Base Layer.Skill4"]
			.TransitionIn(ClearAll);
		
		states["Base Layer.JumpMove_Front", "Base Layer.JumpMove_Back", "Base Layer.JumpMove_Left", "Base Layer.JumpMove_Right"]
			.TransitionIn(ClearAll);
	}
}
