/*
 * Offsets every animation state on the skeleton child to a random start time, so guards don't
 * animate in step.
 */
using UnityEngine;

public class GuardAnimationHandler : MonoBehaviour
{
	void Start()
	{
		Transform modelTransform = gameObject.transform.Find("SM2_Marine_Skeleton");
		Animation anim = modelTransform.GetComponent<Animation>();

		foreach (AnimationState animState in anim)
		{
			// A random offset of 0 to 10 seconds.
			animState.time = Random.Range(0f, 10f);
		}
	}
}
