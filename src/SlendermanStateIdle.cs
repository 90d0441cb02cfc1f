/*
 * Transitional state that hides the body and tentacle renderers and moves the object to the world
 * origin. On its first update it sends the machine to Wait, which starts a new respawn countdown.
 */
using UnityEngine;
using System;

[Serializable]
public class SlendermanStateIdle : FSMState {

    [NonSerialized]
    public SlendermanBasic parent;

    // Use this for initialization
    public override void OnEnter() {
        if (parent.debug) {
            Debug.Log(string.Format("{0}: Entering", this));
        }
    }

    // Update is called once per frame
    public override void OnUpdate() {
        parent.GoToState(parent.slendermanStateWait);
        parent.slendermanSkinnedMeshRenderer.enabled = false;
        parent.tentacleSkinnedMeshRenderer.enabled = false;
        parent.transform.position = Vector3.zero;
    }
    public override void OnExit() {
        if (parent.debug) {
            Debug.Log(string.Format("{0}: Exiting", this));
        }
    }
}
