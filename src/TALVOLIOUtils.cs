using UnityEngine;

public class TALVOLIOUtils : MonoBehaviour
{
		/// <summary>
		/// A point passes when |x| and |y| in the transform's local space are each at most half its
		/// local z, so z must be positive. Example: local (1, 0, 2) passes, (1.1, 0, 2) fails.
		/// </summary>
		public static bool isPointInSimpleFrustum45(Transform xform, Vector3 point)
		{
				Vector3 localPos = xform.InverseTransformPoint(point);
				if (Mathf.Abs(localPos.x) > localPos.z / 2)
						return false;
				if (Mathf.Abs(localPos.y) > localPos.z / 2)
						return false;
				return true;
		}
	
		/// <summary>
		/// Same test with the half removed: |x| and |y| may each be up to local z. Example: local
		/// (2, 2, 2) passes.
		/// </summary>
		public static bool isPointInSimpleFrustum90(Transform xform, Vector3 point)
		{
				Vector3 localPos = xform.InverseTransformPoint(point);
				if (Mathf.Abs(localPos.x) > localPos.z)
						return false;
				if (Mathf.Abs(localPos.y) > localPos.z)
						return false;
				return true;
		}
		/// <summary>
		/// Finds the vertex of the object's mesh that is nearest to point, in world space.
		/// </summary>
		/// <returns>
		/// The nearest vertex.
		/// </returns>
		/// <param name='xform'>
		/// Xform.
		/// </param>
		/// <param name='point'>
		/// Point.
		/// </param>
		public static Vector3 NearestVertexTo(Transform xform, Vector3 point) 
		{
				// convert point to local space
				point = xform.InverseTransformPoint(point);
			
				// Requires a MeshFilter on the same object. Reading mesh gives this renderer its
				// own mesh instance.
				Mesh mesh= xform.gameObject.GetComponent<MeshFilter>().mesh;
				float minDistanceSqr = Mathf.Infinity;
				Vector3 nearestVertex = Vector3.zero;
			
				// Distances are compared in local space, so a scaled transform can rank vertices
				// differently from world distance. With no vertices the result is the transform's
				// origin.
				foreach (Vector3 vertex in mesh.vertices) 
				{	
						Vector3 diff = point - vertex;
						float distSqr = diff.sqrMagnitude;
						if (distSqr < minDistanceSqr)
						{
								minDistanceSqr = distSqr;
								nearestVertex = vertex;        
						}
				}
				// convert nearest vertex back to world space
				return (xform.TransformPoint(nearestVertex));
		}
	
	
	/// <summary>
	/// Casts straight down from height 10000 at the point's x and z. On a miss outPt keeps the
	/// input point and the result is false.
	/// </summary>
	public  static bool PlaceObject( GameObject dest, Vector3 pt, out  Vector3 outPt)
	{
			outPt = pt;
			
			// currently not adjusting rotation
			
			pt.y = 10000;
			RaycastHit hit;
			if (Physics.Raycast(pt, -Vector3.up, out hit))
			{
					outPt = hit.point;
				return true;
			}	
			else
			{
				return false;

			}
	}
		
	public static Bounds GetRendererBoundsOfObjectByTag( string tagName )
	{
			// A zero-size bounds at the origin is returned when no object carries the tag.
			Bounds groundBound = new Bounds( Vector3.zero, Vector3.zero );
		print("Finding bounds of : "+tagName );
		GameObject go = GameObject.FindGameObjectWithTag(tagName);
		if( go!=null)
		{
				print("Bounds = "+go.renderer.bounds );
				groundBound = go.renderer.bounds;
				print("min = "+groundBound.min );
				print("max = "+groundBound.max );
		}
		else
		{
				print("Could not find object with tag "+tagName);
		}
		
		return groundBound;
	}
}
