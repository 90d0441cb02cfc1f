/*
 * Stand-and-stare state: plays the idle clip and clears any agent path on each update, so the body
 * stays put while the player and the enemy can see each other. Losing mutual sight sends it to
 * Active, or to Idle for a respawn when the player is beyond maxDistance. Keeping sight within 2
 * units pushes Attack.
 */
using UnityEngine;
using System;

[Serializable]
public class SlendermanStateWatch : FSMState
{

    [NonSerialized]
    public SlendermanBasic parent;
    
    float dist;

    // Use this for initialization
    public override void OnEnter() {
        if (parent.debug) {
            Debug.Log(string.Format("{0}: Entering", this));
        }
        parent.animation.clip = parent.idleAnim;
        parent.animation.Play();
    }

    // Update is called once per frame
    public override void OnUpdate() {
        if (parent.navMeshAgent.hasPath) {
            if (parent.debug) {
                Debug.Log("Stop navigating");
            }
            parent.navMeshAgent.ResetPath();
        }

        // Either side losing sight ends watching, and the distance then decides between chasing
        // and respawning.
        if (!parent.canSlendermanSeePlayer() || !parent.gameManager.canSeeSlenderman) {
            parent.navMeshAgent.ResetPath();
            dist = parent.GetDistanceToPlayer();
            if (dist > parent.maxDistance) {
                Debug.Log("Player too far away so I'll respawn behind him");
                Debug.Log(dist + " > " + parent.maxDistance);
                parent.GoToState(parent.slendermanStateIdle);
            }
            else {
                parent.GoToState(parent.slendermanStateActive);
            }
        }
        else
        {
            dist = parent.GetDistanceToPlayer();
            if (dist < 2.0f)
            {
                parent.PushState(parent.slendermanStateAttack);                
            }
        }
    }
    public override void OnExit() {
        if (parent.debug) {
            Debug.Log(string.Format("{0}: Exiting", this));
        }
    }
}
