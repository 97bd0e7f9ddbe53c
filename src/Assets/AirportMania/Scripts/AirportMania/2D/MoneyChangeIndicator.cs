/*
 * Builds a 256x64 HUD badge that shows a signed credit amount, a green or red icon and an optional
 * category icon, then animates it frame by frame. The constructor flattens the three layers into
 * one texture and passes it to InitElement2D. After that, update must be called each frame, moving
 * a phase counter from -1 up to 3 until animating becomes false. Gains slide in from the left,
 * wait, then fade out; losses fade in, wait, then slide out left. Destroy destroys the collected
 * textures and disposes the element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoneyChangeIndicator : Element2D
{
	public bool animating = true;
	public bool stacking = true;
	public bool doFade;
	public int animType = 2;
	
	/// <summary>
	/// Phase -1 means the animation has not started; the first update call sets the starting
	/// position and alpha and moves to phase 0.
	/// </summary>
	private int phase = -1;
	private int _amount = 0;
	private float animateTime;
	private Vector2 startSize;
	private List<Texture2D> textureCollector = new List<Texture2D>();
	
	private float targetX = 0;
	private float targetY = 0;
	private float prevX = 0;
	private float prevY = 0;
	private float targetAlpha = 0;
	private float prevAlpha = 0;
	
	private float delay = 0f;
	private float visibleX = 70;
	private float visibleY = 50;
	private float moveSpeed = 1.05f;
	private float myWidth;
	private float easeFactor = 0;
	private double animTime = 0.2;
	private double easeStrength = 2;
	private float alphaSpeed = 1.1f;
	private float wait = 2f;
	private ChangeCreditsType type;
	private bool isStack;
	private float startTime;
	private float origValue;
	private float targetValue;

	public MoneyChangeIndicator(int amount, ChangeCreditsType type, bool isStack, float lifetimeDevider = 1)
	{
		this.type = type;
		this.isStack = isStack;
		_amount = amount;
		// The lifetime divisor shortens the pause between entry and exit, and rounding keeps two
		// decimals, e.g. 2 / 3 becomes 0.67 seconds.
		wait /= lifetimeDevider;
		wait = (float)Math.Round(wait, 2);
		
		string s = amount.ToString();
		// An amount of zero takes the negative branch here, in the icon choice below and in
		// update: no plus sign, a red icon and the fade-in/slide-out animation.
		if(amount > 0)
			s = "+" + s;
		
		TextureResourceLoader resourceLoader = GRPCore.Instance.textureLoader;
		Texture2D textureImage = null;
		if(amount > 0)
		{
			textureImage = isStack ? resourceLoader["MoneyIndicatorIcon_Green_Triple"] : resourceLoader["MoneyIndicatorIcon_Green_Single"];
		}
		else
		{
			textureImage = isStack ? resourceLoader["MoneyIndicatorIcon_Red_Triple"] : resourceLoader["MoneyIndicatorIcon_Red_Single"];
			
		}
		
		Texture2D textureType = null;
		// The generic type, and any type not listed, leaves textureType null, so the third layer
		// carries no category icon.
		switch (type) 
		{
		case ChangeCreditsType.generic:
			break;
		case ChangeCreditsType.tickets:
			textureType = resourceLoader["MoneyIndicatorIcon_Tickets"];
			break;
		case ChangeCreditsType.reward:
			textureType = resourceLoader["MoneyIndicatorIcon_Reward"];
			break;
		case ChangeCreditsType.fuel:
			textureType = resourceLoader["MoneyIndicatorIcon_Fuel"];
			break;
		case ChangeCreditsType.maintenance:
			textureType = resourceLoader["MoneyIndicatorIcon_Maintenance"];
			break;
		case ChangeCreditsType.fuelPenalty:
			textureType = resourceLoader["MoneyIndicatorIcon_ExtraFuel"];
			break;
		case ChangeCreditsType.happinessPenalty:
			textureType = resourceLoader["MoneyIndicatorIcon_Unhappy"];
			break;
		}
		
		FlattenTextureData[] ft = 
		{ 
			new FlattenTextureData(0,0,textureImage, 1f),
			new FlattenTextureData(0,0,s, Color.white, LCFont.Verdana, LCFontSize._24,  TextAnchor.UpperLeft),
			new FlattenTextureData(0,0,textureType, 1f)
		};
		
		// The label is measured so it can be right-aligned: its right edge lands at x 130 on
		// stacked badges and 145 on single ones, so a 40-pixel label starts at 90 or 105.
		Rect now = GRPCore.Instance.textureUtility.CalcLabelRect(ft[1]);
		if (isStack)
		{
			ft[1].x = 130 - (int)now.width;
			ft[1].y = 6;
			ft[2].x = 10;
			ft[2].y = 1;
		} 
		else 
		{
			ft[1].x = 145 - (int)now.width;
			ft[1].y = 6;
			ft[2].x = 18;
			ft[2].y = 1;
		}
		myWidth = 256;
		InitElement2D(Vector2.zero, GRPCore.Instance.textureUtility.FlattenTexture(256, 64, ft, true, true, true));
	}

	/// <summary>
	/// nr is the badge's slot in the stack; each slot sits 45 pixels below the previous one.
	/// </summary>
	public void update(int nr= 0)
	{
		if(animating == false)
			return;
		
		if(animType == 2) // clever animation
		{
			if(_amount > 0)	// pos
			{
				if(phase == -1)
				{
					alpha = 1;
					animateTime = Time.time;
					y = visibleY;
					visible = true;
					phase = 0;
				}
				else if(phase == 0)
				{
					if(Time.time - animateTime > delay)
					{
						x = -myWidth-10;
						startTime = Time.time;
						origValue = x;
						targetValue = visibleX;
						phase = 1;
					}
				}
				else if(phase == 1)
				{
					// With easeStrength 2 this is 1 - (1 - t/T)^2, so halfway through (0.1 of 0.2
					// seconds) the badge has already covered 75% of the distance.
					easeFactor = (float)easeOut(Time.time - startTime, animTime);
					x = origValue + (targetValue - origValue) * easeFactor;
					if(Time.time - startTime > animTime)
					{
						animateTime = Time.time;
						x = prevX;
						phase = 2;
						easeFactor = 1;
					}
					prevX = x;
				}
				else if(phase == 2)
				{
					if(Time.time - animateTime > wait)
					{
						if(doFade == false)
							alpha = targetAlpha;
						
						alpha = 1;
						startTime = Time.time;
						origValue = alpha;
						targetValue = 0;
						phase = 3;
					}
				}
				else if(phase == 3)
				{
					easeFactor = (float)easeOut(Time.time - startTime, animTime);
					alpha = origValue + (targetValue - origValue) * easeFactor;
					if(Time.time - startTime > animTime)
					{
						alpha = prevAlpha;
						animating = false;
					}
					prevAlpha = alpha;
				}
			}
			else	// neg
			{
				if(phase == -1)
				{
					animateTime = Time.time;
					visible = true;
					x = visibleX;
					y = visibleY;
					alpha = 0;
					phase = 0;
				}
				else if(phase == 0)
				{
					if(Time.time - animateTime > delay)
					{
						visible = true;
						
						if(doFade == false)
							alpha = targetAlpha;
						
						alpha = 0;
						startTime = Time.time;
						origValue = alpha;
						targetValue = 1;
						phase = 1;
					}
				}
				else if(phase == 1)
				{
					easeFactor = (float)easeOut(Time.time - startTime, animTime);
					alpha = origValue + (targetValue - origValue) * easeFactor;
					if(Time.time - startTime > animTime)
					{
						animateTime = Time.time;
						alpha = prevAlpha;
						phase = 2;
					}
					prevAlpha = alpha;
				}
				else if(phase == 2)
				{
					if(Time.time - animateTime > wait)
					{
						// The HUD manager is told to stop blinking this element's nameID as soon
						// as the loss badge starts to leave.
						AMCore.Instance.hudManager.stopBlinking(this.nameID, false);
						x = visibleX;
						startTime = Time.time;
						origValue = x;
						targetValue = -myWidth-20;
						phase = 3;
					}
				}
				else if(phase == 3)
				{
					easeFactor = (float)easeIn(Time.time - startTime, animTime);
					x = origValue + (targetValue - origValue) * easeFactor;
					// This slide-out ends on position rather than time; it stops once the badge is
					// wholly past the left edge.
					if(x < -myWidth)
					{
						x = prevX;
						animating = false;
					}
					prevX = x;
				}
			}	
		}
		
		if (stacking)
		{
			targetY = visibleY + (nr * 45);
			// Each call divides the remaining gap to the slot by 2.1 plus deltaTime, so a 45-pixel
			// gap shrinks to about 21 pixels on the next frame.
			y = targetY - (targetY - y) / (moveSpeed * 2f + Time.deltaTime);
		}
	}
	
	private double easeOut(double currentTime, double totalTime)
	{
		return (1 - Math.Pow(1 - (currentTime / totalTime), easeStrength));
	}
	
	/// <summary>
	/// Computes (t/T)^2, which starts slowly and speeds up; the result is not clamped, so it keeps
	/// growing past 1 after animTime.
	/// </summary>
	private double easeIn(double currentTime, double totalTime)
	{
		return (Math.Pow(currentTime / totalTime, easeStrength));
	}
	
	/// <summary>
	/// Each texture in textureCollector is destroyed through Unity, the list is cleared, and then
	/// the element is disposed with false.
	/// </summary>
	public void Destroy()
	{
		foreach (Texture2D texture in textureCollector)
		{
			UnityEngine.Object.Destroy(texture);
		}
		
		textureCollector.Clear();
		this.Dispose(false);
	}
	
	public void checkValue()
	{
	}
}
