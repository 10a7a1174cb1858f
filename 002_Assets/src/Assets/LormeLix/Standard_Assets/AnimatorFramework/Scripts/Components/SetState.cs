/*
 * Click handler that switches target's state to the configured name.
 */
using UnityEngine;


public class SetState : MonoBehaviour {

	public GameObject target;
	public string state;

	void OnClick () {
		StateControllerHelper.SetState (target.transform, state);
	}
}
