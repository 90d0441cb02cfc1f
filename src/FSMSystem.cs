using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A stack of states. The top one is current and gets Update and FixedUpdate. There is none until the
/// first GoToState.
/// </summary>
public class FSMSystem : MonoBehaviour {

    private List<FSMState> states = new List<FSMState>();
    private List<FSMState> stack = new List<FSMState>();

    public void AddState(FSMState state) {
        states.Add(state);
    }

    /// <summary>
    /// The current state and any under it exit, then the given state enters.
    /// </summary>
    public void GoToState(FSMState state) {
        while (stack.Count > 0) {
            ExitTop();
        }
        stack.Add(state);
        state.OnEnter();
    }

    /// <summary>
    /// The given state enters on top. The current one stays under it without exiting.
    /// </summary>
    public void PushState(FSMState state) {
        stack.Add(state);
        state.OnEnter();
    }

    /// <summary>
    /// The top state exits, and the one under it enters again.
    /// </summary>
    public void PopState() {
        ExitTop();
        if (stack.Count > 0) {
            stack[stack.Count - 1].OnEnter();
        }
    }

    private void ExitTop() {
        FSMState top = stack[stack.Count - 1];
        stack.RemoveAt(stack.Count - 1);
        top.OnExit();
    }

    void Update() {
        if (stack.Count > 0) {
            stack[stack.Count - 1].OnUpdate();
        }
    }

    void FixedUpdate() {
        if (stack.Count > 0) {
            stack[stack.Count - 1].OnFixedUpdate();
        }
    }
}
