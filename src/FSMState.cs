using UnityEngine;
using System;

/// <summary>
/// Base of the Slenderman states. Each callback does nothing unless a state overrides it.
/// </summary>
[Serializable]
public class FSMState {

    public virtual void OnEnter() {
    }

    public virtual void OnUpdate() {
    }

    public virtual void OnFixedUpdate() {
    }

    public virtual void OnExit() {
    }
}
