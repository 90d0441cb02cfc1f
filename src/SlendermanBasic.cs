/*
 * Finite-state controller for the enemy. Awake registers five state objects with the FSMSystem
 * base and gives each a back-reference. Those states then drive the NavMeshAgent, renderers,
 * animations and audio through the public fields here. They share the sight and distance queries
 * in this class, both measured from the head transform to the main camera.
 */
using UnityEngine;

public class SlendermanBasic : FSMSystem
{

    public bool debug = false;

    public SlendermanStateIdle slendermanStateIdle;
    public SlendermanStateActive slendermanStateActive;
    public SlendermanStateWatch slendermanStateWatch;
    public SlendermanStateWait slendermanStateWait;
    public SlendermanStateAttack slendermanStateAttack;

    public NavMeshAgent navMeshAgent;
    public SkinnedMeshRenderer slendermanSkinnedMeshRenderer;
    public SkinnedMeshRenderer tentacleSkinnedMeshRenderer;

    public Transform headXform;
    private Vector3 direction;
    private float dist;

    public float maxDistance = 20f;
    public float maxStoppingDistance;

    public int minWait = 10;
    public int maxWait = 30;

    public GameManager gameManager;

    public AnimationClip idleAnim;
    public AnimationClip walkAnim;
    public AnimationClip attackAnim;

    public GameObject tentacles;

    public AnimationClip tentaclesIdleAnim;
    public AnimationClip tentaclesAttackAnim;
    public AnimationClip tentaclesGrowAnim;
    public AnimationClip tentaclesShrinkAnim;

    public string audioItemName;
    public GameObject terrain;

    // Use this for initialization
    void Awake() {
        AddState(slendermanStateIdle);
        // parent is NonSerialized in each state, so it has to be set here at runtime before any
        // state callback reads it.
        slendermanStateIdle.parent = this;
                
        AddState(slendermanStateActive);
        slendermanStateActive.parent = this;

        AddState(slendermanStateWatch);
        slendermanStateWatch.parent = this;

        AddState(slendermanStateWait);
        slendermanStateWait.parent = this;

        AddState(slendermanStateAttack);
        slendermanStateAttack.parent = this;

        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();

        // Found by a fixed bone path in the rig hierarchy; the sight and distance methods both
        // measure from this transform.
        headXform = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Anchor");
        if (headXform == null)
        {
            Debug.Log("Could not find head transform on Slenderman");
        }

        animation.clip = idleAnim;
        animation.Play();
    }

    /// <summary>
    /// Runs two checks. First, the camera must lie inside a simple 90-degree frustum from the head.
    /// Then a ray from the head toward the camera, capped at their distance, must either hit
    /// nothing or first hit an object with one of the three player controller names.
    /// </summary>
    public bool canSlendermanSeePlayer() {
        if (TALVOLIOUtils.isPointInSimpleFrustum90(headXform, Camera.main.transform.position)) {
            direction = Camera.main.transform.position - headXform.position;
            dist = Vector3.Distance(Camera.main.transform.position, headXform.position);
            RaycastHit hit;
            if (!Physics.Raycast(headXform.position, direction, out hit, dist)) {
                return true;
            }
            if (hit.collider.gameObject.name == "First Person Controller" ||
                hit.collider.gameObject.name == "Character Controller" ||
                hit.collider.gameObject.name == "TALVOLIO Character Controller") {
                return true;
            }
        }
        return false;
    }

    public float GetDistanceToPlayer() {
        return Vector3.Distance(Camera.main.transform.position, headXform.position);
    }

    public void ChangeStateToIdle() {
        GoToState(slendermanStateIdle);
    }

    /// <summary>
    /// When no terrain is assigned, this only logs the renderer bounds of the object tagged
    /// Terrain; the terrain field itself stays unset.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        if (terrain == null)
        {
            Bounds b = TALVOLIOUtils.GetRendererBoundsOfObjectByTag("Terrain");
            Debug.Log("Bounds = " + b);
            Debug.Log("min = " + b.min);
            Debug.Log("max = " + b.max);
        }
    }

}
