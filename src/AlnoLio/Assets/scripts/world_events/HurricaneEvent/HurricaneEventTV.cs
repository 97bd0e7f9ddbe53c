/*
 * Shows pictures as a timed cross-fading slideshow inside a 2D element, with an optional frame and
 * ticker bar as child elements. The constructor adds one hidden, transparent child per picture.
 * Each DrawGUI call fades the pictures and advances the current index on a real-time timer. At the
 * end it either wraps to the first picture or, when loop is false, fades the whole element out and
 * disposes it.
 */
using UnityEngine;

public class HurricaneEventTV : Element2D
{
	public float transitionDuration = 0.5f;
	public float swapInterval = 4;
	
	public bool loop = true;
	private bool fadeOut = false;
	

	public Texture2D[] pictures;
	
	private Element2D frameHolder;
	private Element2D[] pictureHolders;
	private Element2D tickerbar;
	
	private int currentIdx;
	private float updateTimestamp;
	
	
	public HurricaneEventTV(Vector2 pos, Texture2D[] pictures, Texture2D frame = null)
	{

		this.pictures = pictures;
		updateTimestamp = Time.realtimeSinceStartup;
		
		InitElement2D(pos, null);

		toggleMouseOver = false;
		
		
		pictureHolders = new Element2D[pictures.Length];
		for(int i=0; i<pictures.Length; ++i)
		{
			Element2D picHolder = new Element2D();
			picHolder.InitElement2D(Vector2.zero, pictures[i]);
			picHolder.alpha = 0;
			
			picHolder.visible = false;
			
			picHolder.toggleMouseOver = false;
			
			pictureHolders[i] = picHolder;
			
			addChild(picHolder);
		}

		// if we send in one of the anchor tv's we can't show the framk
		if(frame != null)
		{
			frameHolder = new Element2D();
			frameHolder.InitElement2D(Vector2.zero, frame);
			
			frameHolder.toggleMouseOver = false;
			
			addChild(frameHolder);
		}
		else if(DebugMaster.LOGS_LEVEL >= 1)
		{
			Debug.LogError ("TV FRAME IS NULL!");
		}
		
	}
	
	public void InitTickerbar(Vector2 pos, Texture2D texture)
	{
		if(tickerbar == null)
		{
			tickerbar = new Element2D();
			tickerbar.toggleMouseOver = false;
			addChild(tickerbar);
		}
		else
		{
			// clear
			Object.Destroy(tickerbar.texture);
		}
		
		tickerbar.InitElement2D(pos, texture);
	}
	
	public override void DrawGUI(float posX, float posY, float alpha)
	{
		if(!isDisposed && pictureHolders != null && pictureHolders.Length > 0)
		{
			if(!fadeOut)
			{
				int i = pictureHolders.Length;
				while(--i > -1)
				{
					Element2D pic = pictureHolders[i];
					if(i == currentIdx)
					{
						// Fades in over transitionDuration seconds; with 0.5, each 1/60 s frame
						// adds about 0.033 alpha.
						if(pic.alpha < 1f) pic.alpha = Mathf.Clamp01(pictureHolders[i].alpha + Time.deltaTime/transitionDuration);
					}
					else
					{
						if(pic.alpha > 0) pic.alpha = Mathf.Clamp01(pictureHolders[i].alpha - Time.deltaTime / transitionDuration);
					}
					// Fully faded-out pictures are hidden rather than drawn at zero alpha.
					pic.visible = pic.alpha > 0;
				}
				// Swaps are timed on unscaled real time, while fades use Time.deltaTime.
				if(Time.realtimeSinceStartup - updateTimestamp > swapInterval)
				{
					updateTimestamp = Time.realtimeSinceStartup;
					currentIdx++;
					if(currentIdx >= pictureHolders.Length)
					{
						if(!loop)
						{
							// currentIdx stays one past the last picture here; the fade-out branch
							// never reads it.
							fadeOut = true;
						}
						else
						{
							currentIdx = 0;
						}
					}
				}
			}
			else
			{
				// Starting from alpha 1, the fade-out lasts about one second of
				// Element2DRenderer.deltaTime.
				this.alpha-= Element2DRenderer.deltaTime;
				if(this.alpha <= 0)
				{
					if(parent != null) parent.removeChild(this, false);
					Dispose();
				}
			}
		}
		
		base.DrawGUI(posX,posY,alpha);
	}
	
}
