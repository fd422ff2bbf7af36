/*
 * Stamps splat textures onto a render texture that maps to the world rectangle
 * minCorner..maxCorner on X and Z; Start clears it.
 */
using UnityEngine;

public class Splatter : MonoBehaviour {

	public Texture2D[] splatTextures;
	
	public RenderTexture renderTexture;
	public Vector2 minCorner;
	public Vector2 maxCorner;


	void Start()
	{
		clearSplats(new Color(0,0,0,0)); // transparent black
	}

	public void clearSplats(Color c)
	{
		// erase previous splats
		Texture2D tempClearTexture = new Texture2D(1,1);
		// The blit stretches the 1x1 texture over the whole target, so every pixel becomes c.
		tempClearTexture.SetPixel(0,0,c);
		tempClearTexture.Apply();
		Graphics.Blit(tempClearTexture, renderTexture); 
		Destroy(tempClearTexture);
	}

	/// <summary>
	/// Linear map from one range to another; remap(5, 0, 10, 0, 100) gives 50.
	/// </summary>
	public static float remap (float value, float from1, float to1, float from2, float to2) {
	    return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	public void splat(Vector3 position, int minTextureID, int maxTextureID, float scale)
	{
		if (minTextureID < 0) {
			minTextureID = 0;
		}

		if (maxTextureID < 0) {
			maxTextureID = splatTextures.Length - 1;
		}

		// Random.Range on ints excludes its upper bound, hence the +1; negative bounds above
		// select the first and last textures.
		int splatTextureID = Random.Range(minTextureID, maxTextureID + 1);			

		var splatWidth = splatTextures[splatTextureID].width * scale;
		var splatHeight = splatTextures[splatTextureID].height * scale;

		// truncate floats to whole pixel coordinates
		var x = (int)(remap(position.x, minCorner.x, maxCorner.x, 0, renderTexture.width-1) - splatWidth/2);
		// World z drives the pixel row; for example, with 512 pixels of width, an x range of
		// -10..10, position.x 0 and a 64-pixel splat, x = (int)(255.5 - 32) = 223, which centres
		// the splat.
		var y = (int)(remap(position.z, minCorner.y, maxCorner.y, 0, renderTexture.height-1) - splatHeight/2);
				
		RenderTexture tempCurrentTexture = RenderTexture.active;
		
		// prepare the splatting
		RenderTexture.active = renderTexture;
		// Puts the pixel origin at top-left; the previously active target is restored after
		// drawing.
		GL.LoadPixelMatrix (0, renderTexture.width, renderTexture.height, 0);
		
		Graphics.DrawTexture(new Rect(x, y, splatWidth, splatHeight), splatTextures[splatTextureID]);
		RenderTexture.active = tempCurrentTexture;
	}	

	void Update () {
	
	}

	void OnApplicationQuit()
	{
	}
}
