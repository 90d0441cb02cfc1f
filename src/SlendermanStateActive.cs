/*
 * Chase state: plays the walk clip and starts the audio item, keeps the agent heading toward the
 * player, and hands off to Watch or Attack once the game manager reports that the player can see
 * the enemy.
 */
using UnityEngine;
using System;

[Serializable]
public class SlendermanStateActive : FSMState
{

    [NonSerialized]
    public SlendermanBasic parent;

    float dist;

    // Use this for initialization
    public override void OnEnter()
    {
        if (parent.debug)
        {
            Debug.Log(string.Format("{0}: Entering", this));
        }
        parent.animation.clip = parent.walkAnim;
        parent.animation.Play();
        // Checked first so that re-entering this state does not restart an audio item that is
        // already playing.
        if (!AudioController.IsPlaying(parent.audioItemName))
        {
            AudioController.Play(parent.audioItemName, parent.transform);
        }
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        if (!parent.navMeshAgent.hasPath && parent.navMeshAgent.enabled)
        {
            // Set only when the agent has no path, and aimed two units ahead along the camera's
            // forward vector.
            parent.navMeshAgent.destination = 
                Camera.main.transform.position + Camera.main.transform.forward * 2;
        }

        if (parent.gameManager.canSeeSlenderman)
        {
            Debug.Log("palyer can see slendy");
            dist = parent.GetDistanceToPlayer();
            if (dist < 2.0f)
            {
                parent.PushState(parent.slendermanStateAttack);
            }
            else
            {
                parent.GoToState(parent.slendermanStateWatch);
            }
        }
        
    }
    public override void OnExit()
    {
    }
}
