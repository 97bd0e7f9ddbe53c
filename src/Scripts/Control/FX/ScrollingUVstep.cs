/*
 * Steps a texture offset on the shared material by the whole rate each time more than interval
 * seconds pass.
 */
using UnityEngine;

public class ScrollingUVstep : MonoBehaviour 
{
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public float interval;
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;
	
	float time;
	
	void LateUpdate() 
	{
		
		time+=Time.deltaTime;
		
		if(time>interval)
		{
			time = 0;
			uvOffset += uvAnimationRate;
			if(renderer.enabled)
			{
				renderer.sharedMaterial.SetTextureOffset( textureName, uvOffset );
			}
			// With rate (0, 0.25) the offset reaches y 1 after four steps and restarts.
			if(uvOffset.y==1)uvOffset = Vector2.zero;
		}
	}
}
