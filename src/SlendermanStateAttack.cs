/*
 * Close-range state entered through PushState: it shows the tentacle renderer, switches to the
 * attack clip, and pops itself once the player is more than 2 units away.
 */
using UnityEngine;
using System;

[Serializable]
public class SlendermanStateAttack : FSMState
{
    [NonSerialized]
    public SlendermanBasic parent;
    float dist;

    // Use this for initialization
    public override void OnEnter()
    {
        Debug.Log(string.Format("{0}: Entering", this));
        parent.animation.clip = parent.attackAnim;
        parent.tentacleSkinnedMeshRenderer.enabled = true;
        parent.tentacles.animation.clip = parent.tentaclesIdleAnim;
        parent.animation.Play();
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        dist = parent.GetDistanceToPlayer();
        // Mirrors the 2-unit test that Active and Watch use to push this state.
        if (dist > 2.0f)
        {
            parent.PopState();
        }
    }
    public override void OnExit()
    {
        Debug.Log(string.Format("{0}: Exiting", this));
    }
}
