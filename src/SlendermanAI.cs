/*
 * Steers the attached NavMeshAgent toward the main camera, setting a new destination on a timed
 * coroutine loop instead of every frame.
 */
using UnityEngine;
using System.Collections;

public class SlendermanAI : MonoBehaviour {
    private NavMeshAgent navMeshAgent;
    public float framesPerSecond = 1f;
    // Use this for initialization
    void Start () {
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        StartCoroutine(updateAction());
    }

    private IEnumerator updateAction() {
        while (true) {
            navMeshAgent.SetDestination(Camera.main.transform.position);
            // Waits 1/framesPerSecond seconds between updates, for example 0.5 s at a value of 2.
            yield return new WaitForSeconds(1f / framesPerSecond);
        }
    }

}
