using UnityEngine;

public class FootstepSoundTerrain : FootstepSound
{
	public Texture2D textureMap;

	/// <summary>
	/// This method hides the base method instead of overriding it. FootstepController calls it
	/// through a FootstepSound reference, so the base version runs.
	/// </summary>
	void PlayFootstep( RaycastHit hit)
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
