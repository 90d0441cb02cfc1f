/*
 * Plays its configured audio item where a downward footstep ray hit.
 */
using UnityEngine;

public class FootstepSound : MonoBehaviour{
	public string audioItemName;

	public virtual void PlayFootstep( RaycastHit hit)
	{
		AudioController.Play(audioItemName, hit.point);
	}
}
