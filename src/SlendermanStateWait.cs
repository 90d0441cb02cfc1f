/*
 * Respawn timer. On entry it hides the tentacles, disables the agent and parks the object at the
 * origin. It then counts fixed updates down; at zero it picks a spawn point around the player,
 * snaps it to the terrain, re-enables the agent and moves to Active. Spawn and stopping distances
 * shrink as the game manager's found-object fraction grows.
 */
using UnityEngine;
using System;

[Serializable]
public class SlendermanStateWait : FSMState {

    [NonSerialized]
    public SlendermanBasic parent;

    float minStoppingDist = 5.0f;
    int cnt;

    // Use this for initialization
    public override void OnEnter() {
        if (parent.debug) {
            Debug.Log(string.Format("{0}: Entering", this));
        }
        // Integer Range excludes its upper bound, so the defaults of 10 and 30 give a wait of 150
        // to 449 fixed-update ticks.
        cnt = UnityEngine.Random.Range(parent.minWait * 15, parent.maxWait * 15);
        parent.tentacleSkinnedMeshRenderer.enabled = false;
        parent.navMeshAgent.enabled = false;
        parent.gameObject.transform.position = Vector3.zero;

    }

    public override void OnFixedUpdate() {
        if (--cnt <= 0) {
            // Spawn distance falls with progress. With maxDistance 20 and half the objects found,
            // it is 20 - 10 + 4 = 14. With all objects found it is 4, which the check below raises
            // to the 5-unit floor.
            float dist = parent.maxDistance - parent.maxDistance * parent.gameManager.getPercentageOfObjectsFound() + 4.0f;
            if (dist < minStoppingDist) {
                dist = minStoppingDist;
            }
            Vector3 posPoint;
            // Integer Range(0, 2) yields 0 or 1, so each spawn side is chosen about half the time.
            if (UnityEngine.Random.Range(0, 2) == 0) {
                Debug.Log("Spawn behind");
                posPoint = SpawnPoint.GetRandomPointNotInFront(Camera.main.transform, dist);
            }
            else {
                Debug.Log("Spawn infront");
                posPoint = SpawnPoint.GetPointOffToSide(Camera.main.transform, dist);
            }

            Vector3 posOnSurface;
            if(TALVOLIOUtils.PlaceObject(parent.terrain, posPoint, out posOnSurface)) {
                posPoint = posOnSurface;
            }

            // The agent is switched off while the transform moves and switched back on at the new
            // point.
            parent.navMeshAgent.enabled = false;
            parent.gameObject.transform.position = posPoint;
            parent.navMeshAgent.enabled = true;

            parent.navMeshAgent.stoppingDistance = getStoppingDistance();
            Debug.Log("Stopping distance: " + parent.navMeshAgent.stoppingDistance);
            if (!parent.navMeshAgent.enabled) {
                Debug.Log("Couldn't place agent. Trying aging");
                parent.GoToState(parent.slendermanStateIdle);
                return;
            }
            parent.slendermanSkinnedMeshRenderer.enabled = true;
            if (parent.gameManager.getPercentageOfObjectsFound() > 0.5f) {
                parent.tentacleSkinnedMeshRenderer.enabled = true;
                parent.tentacles.animation.clip = parent.tentaclesIdleAnim;
            }
            parent.GoToState(parent.slendermanStateActive);
        }
    }
    public override void OnExit() {
        Debug.Log(string.Format("{0}: Exiting", this));
    }

    float getStoppingDistance()
    {
        float dist = parent.maxStoppingDistance * (1.0f - parent.gameManager.getPercentageOfObjectsFound());

        if (parent.debug)
        {
            Debug.Log("---------------> stoppingDist = " + dist);
        }

        if (dist < minStoppingDist)
        {
            dist = minStoppingDist;
        }

        return dist;
    }
}
