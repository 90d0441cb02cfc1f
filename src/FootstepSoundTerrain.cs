using UnityEngine;

public class FootstepSoundTerrain : FootstepSound
{
	public Texture2D textureMap;

	/// <summary>
	/// Overrides the base method, so FootstepController's call through a FootstepSound reference
	/// runs this one.
	/// </summary>
	public override void PlayFootstep( RaycastHit hit)
	{
		Vector2 tPos = hit.textureCoord;
		// textureCoord ranges from 0 to 1, so multiplying by the size gives pixel indices. Reading
		// pixels requires a readable texture.
		tPos.x *= textureMap.width;
		tPos.y *= textureMap.height;
		Debug.Log((int)tPos.x+", "+(int)tPos.y);
		Debug.Log("pixel = "+ textureMap.GetPixel((int)tPos.x,(int)tPos.y));
		AudioController.Play(audioItemName, hit.point);
	}
}
