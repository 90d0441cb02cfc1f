/*
 * Accumulates the distance moved each physics step and, once it exceeds metersPerStep, raycasts
 * downward to play the ground's footstep sound, falling back to defaultAudioItemName.
 */
using UnityEngine;

public class FootstepController : MonoBehaviour
{
	public float metersPerStep = 4f;
	public string defaultAudioItemName;
	float		delta;
	Vector3		lastPosition = new Vector3();
	RaycastHit hit;
	
	void Start()
	{
		this.delta = 0;
		this.lastPosition = this.transform.position;	
	}

	void FixedUpdate ()
	{
		this.delta += Vector3.Distance( this.transform.position, this.lastPosition );
		this.lastPosition = this.transform.position;
		if (this.delta > this.metersPerStep)
		{
			// The overshoot is dropped: 4.3 m travelled with a 4 m step starts the next count at
			// 0, not 0.3.
			this.delta=0;
			if (Physics.Raycast (this.transform.position, -Vector3.up, out hit))
			{
				FootstepSound footstep = hit.collider.gameObject.GetComponent<FootstepSound>();
				if (footstep!=null)
				{
					footstep.PlayFootstep(hit);
				}
				else
				{
					if (defaultAudioItemName!=null)
						AudioController.Play(defaultAudioItemName, hit.point);
				}
				
			}
		}
	}
}
