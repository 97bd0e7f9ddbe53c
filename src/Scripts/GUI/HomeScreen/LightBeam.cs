/*
 * Places a beam sprite that ends at a given x, pins it near the screen bottom and swings it about
 * its bottom center.
 */
using UnityEngine;
using System;

public class LightBeam : Element2D
{

	private float randValue = UnityEngine.Random.Range(-1f,1f);
	
	public LightBeam (int xpos, Texture2D beamTexture)
	{
		xpos -= beamTexture.width;
		
		InitElement2D (new Vector2(xpos,0), beamTexture);
	}
	
	public void updateMovement()
	{
		// The swing stays within ±30, and randValue gives each beam its own speed and direction.
		rotation = Mathf.Sin((Time.time) * randValue) * 30;
	}
	
	public void updateInitialPos()
	{
		y = Screen.height-height + 20;
		
		rotationPivot = new Vector2(width/2,height);
	}
}
