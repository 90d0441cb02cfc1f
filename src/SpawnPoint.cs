using UnityEngine;

/// <summary>
/// A spawn marker. GameManager hides its renderer at start. The static methods place Slenderman
/// around the player's camera, level with it.
/// </summary>
public class SpawnPoint : MonoBehaviour {

    /// <summary>
    /// A point dist away in a random direction more than 90 degrees from where xform faces.
    /// </summary>
    public static Vector3 GetRandomPointNotInFront(Transform xform, float dist) {
        return PointAtAngle(xform, Random.Range(91.0f, 269.0f), dist);
    }

    /// <summary>
    /// A point dist away to the left or the right of xform, chosen at random.
    /// </summary>
    public static Vector3 GetPointOffToSide(Transform xform, float dist) {
        return PointAtAngle(xform, Random.Range(0, 2) == 0 ? -90.0f : 90.0f, dist);
    }

    static Vector3 PointAtAngle(Transform xform, float angle, float dist) {
        Vector3 facing = xform.forward;
        facing.y = 0;
        return xform.position + Quaternion.Euler(0, angle, 0) * facing.normalized * dist;
    }
}
