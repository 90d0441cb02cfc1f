using UnityEngine;

public class GLEffects : MonoBehaviour
{

	
	public bool on = false;
	public float intensity;
	public Material mat;
	public AudioClip staticSound;
     
 
    private Vector2 offset;
    private float lowerLimit;
    private float texCoordWidth;
    private float range = 0.4f;  //play a little with this to vary different static effects.

    float volume;
    private float volumeSlew = 0.1f;

	float scanLine;
	
	void Start()
	{
			Debug.Log("OnStart");
			//constants
		texCoordWidth = ((float)Screen.width) / ((float)Screen.height);
    	volume = 0;
	}

    /// <summary>
    /// Runs only on a component attached to a camera.
    /// </summary>
    void OnPostRender()
    {
	    if(!on) return;
        if (!mat)
        {
            Debug.LogError("Please Assign a material on the inspector");         
            return;
        }
		// Each frame the effect shows with probability equal to intensity. Otherwise the volume
		// drops by volumeSlew, not going below 0.
		if (Random.Range(0f,1f) > this.intensity)
		{
			this.volume -= this.volumeSlew;
			if (this.volume<0)
			this.volume =0;
				return;
		}
		
		// increase the volume depending on the intensity
		if (this.intensity>1)
			this.intensity = 1;
		// Volume rises by volumeSlew each shown frame, capped at intensity. Intensity is first
		// clamped to 1.
		this.volume += volumeSlew;
		if (this.volume > this.intensity)
			this.volume = this.intensity;

        GL.PushMatrix();    
        //random pattern
        
 
        offset.x = Random.Range( 0f, 1f);
        // The vertical offset is always scanLine, and nothing here changes that value.
        offset.y = this.scanLine;
        mat.SetTextureOffset("_Texture0",offset);
        mat.SetPass(0);
 
        //start quad render
        GL.LoadOrtho();
        GL.Begin(GL.QUADS);
			
        //glitchiness
        lowerLimit = intensity - range;
        if (lowerLimit <0)
            lowerLimit = 0f; 
 
        //color varience. Try playing with different values of color to get different static effects :)
        GL.Color(new Color(1f,1f,1f, this.intensity));
 
            //A
            GL.TexCoord2(0,0);
            GL.Vertex3(0,0,0);
            //B
            GL.TexCoord2(0,1);
            GL.Vertex3(0,1,0);
            //C
            GL.TexCoord2(texCoordWidth,1);
            GL.Vertex3(1,1,0);
            //D
            GL.TexCoord2(texCoordWidth,0);
            GL.Vertex3(1,0,0);

        //end quad render
        GL.End(); 
        GL.PopMatrix();
 
    }
 
}
