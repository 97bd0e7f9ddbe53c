/*
 * Shows a full-screen help overlay of three images laid side by side in one container, which the
 * player swipes between and dismisses with a close button. Show starts a fade in or out, and
 * Update advances it. Page slides run only once a fade has finished, because isBusy takes
 * priority. Drag gestures come from the finger gesture singleton: the constructor subscribes and
 * Dispose unsubscribes. Each drag handler checks visibility, because the subscription stays live
 * while the screen is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HelpScreen : Element2D
{
	private Element2D mainContainer;

	private List<Element2D> pages = new List<Element2D>();

	private Element2D closeScreenButton;

	/// <summary>
	/// True while a fade is running. Show and the close button both ignore requests until it
	/// clears.
	/// </summary>
	private bool isBusy;

	private bool isSliding;

	private float fadeSpeed = 10f;

	private float targetAlpha;

	private float slideSpeed = 10f;

	/// <summary>
	/// Only the last drag movement is kept; OnDragEnd treats it as the flick speed.
	/// </summary>
	private float oldDeltaX;

	private int currentPageIndex;

	private float targetX;

	public HelpScreen()
	{
		this.visible = false;
		this.InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.Black_2x2);
		this.width = (float)Screen.width;
		this.height = (float)Screen.height;
		this.mainContainer = new Element2D();
		this.mainContainer.InitElement2D(Vector2.zero, null);
		this.addChild(this.mainContainer);
		Texture2D pageTexture1 = AMCore.Instance.libraries.airportGUI.HelpScreen_page1;
		Element2D page1 = new Element2D();
		page1.InitElement2D(Vector2.zero, pageTexture1);
		page1.scaleMode = ScaleMode.ScaleAndCrop;
		page1.width = (float)Screen.width;
		page1.height = (float)Screen.height;
		this.mainContainer.addChild(page1);
		Texture2D pageTexture2 = AMCore.Instance.libraries.airportGUI.HelpScreen_page2;
		Element2D page2 = new Element2D();
		page2.InitElement2D(Vector2.zero, pageTexture2);
		page2.scaleMode = ScaleMode.ScaleAndCrop;
		page2.width = (float)Screen.width;
		page2.height = (float)Screen.height;
		this.mainContainer.addChild(page2);
		Texture2D pageTexture3 = AMCore.Instance.libraries.airportGUI.HelpScreen_page3;
		Element2D page3 = new Element2D();
		page3.InitElement2D(Vector2.zero, pageTexture3);
		page3.scaleMode = ScaleMode.ScaleAndCrop;
		page3.width = (float)Screen.width;
		page3.height = (float)Screen.height;
		this.mainContainer.addChild(page3);
		this.pages.Add(page1);
		this.pages.Add(page2);
		this.pages.Add(page3);
		page1.clickableArea = (page2.clickableArea = (page3.clickableArea = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height)));
		for (int i = 0; i < this.pages.Count; i++)
		{
			// Page i starts one screen-width further right, shifted 1 px left. moveToPage adds 1
			// px back, so a page that has settled lines up with x 0.
			this.pages[i].x = (float)(Screen.width * i) - 1f;
		}
		this.closeScreenButton = new Element2D();
		this.closeScreenButton.InitElement2D(new Vector2((float)(Screen.width - AMCore.Instance.libraries.airportGUI.Button_Sluiten.width - 10), 10f), AMCore.Instance.libraries.airportGUI.Button_Sluiten);
		this.closeScreenButton.SetIsButton(AMCore.Instance.libraries.airportGUI.Button_Sluiten_Down);
		this.closeScreenButton.nameID = "HP_close";
		this.addChild(this.closeScreenButton);
		// The handler is attached to a singleton, so Dispose must remove it; otherwise the manager
		// keeps calling into this disposed screen.
		FingerGestureManager.Instance.OnDrag += this.OnDrag;
	}

	public override void Dispose(bool unloadAllResources = false)
	{
		base.Dispose(unloadAllResources);
		FingerGestureManager.Instance.OnDrag -= this.OnDrag;
	}

	public void Show(bool val)
	{
		if (!this.isBusy)
		{
			if (val)
			{
				this.targetAlpha = 1f;
				// Alpha is reset to the starting value so that each fade runs its full range.
				this.alpha = 0f;
				this.visible = true;
				this.currentPageIndex = 0;
				this.targetX = (this.mainContainer.x = 0f);
				// Sets the game audio channels to 0 while help is open; the close path sets them
				// back to 1.
				AEAudioChannel.SetGameAudioChannels(0f);
				AnalyticsBinding.doPageVisit("/Game/Help/Page 1");
				if (AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.currentArrow != null)
				{
					AMCore.Instance.hudManager.showArrow(false);
				}
			}
			else
			{
				this.targetAlpha = 0f;
				this.alpha = 1f;
				AEAudioChannel.SetGameAudioChannels(1f);
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Close", "Help", 0L);
				AMCore.Instance.gameLayerManager.ReturnedToGame();
				if (AMCore.Instance.hudManager != null && AMCore.Instance.hudManager.currentArrow != null)
				{
					AMCore.Instance.hudManager.showArrow(true);
				}
			}
			this.isSliding = false;
			// The element stays visible until Update finishes the fade out.
			this.isBusy = true;
		}
	}

	private void OnDrag(DragGesture gesture)
	{
		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			this.OnDragBegin();
			break;
		case ContinuousGesturePhase.Updated:
			this.OnDragMove(((Gesture)gesture).Position, gesture.DeltaMove);
			break;
		case ContinuousGesturePhase.Ended:
			this.OnDragEnd();
			break;
		}
	}

	private void OnDragBegin()
	{
		if (this.visible)
		{
			this.isSliding = false;
		}
	}

	private void OnDragMove(Vector2 fingerPos, Vector2 delta)
	{
		if (this.visible)
		{
			this.oldDeltaX = delta.x;
			this.isSliding = false;
			this.mainContainer.x = this.mainContainer.x + delta.x;
			// With a 1024-wide screen and 3 pages, the container may move between 0 and -2047, so
			// the last page can be dragged into view but no further.
			float maxScroll = (float)(Screen.width * (this.pages.Count - 1)) - 1f;
			if (this.mainContainer.x >= 0f)
			{
				this.mainContainer.x = 0f;
			}
			else if (this.mainContainer.x <= -maxScroll)
			{
				this.mainContainer.x = -maxScroll;
			}
		}
	}

	private void OnDragEnd()
	{
		if (this.visible)
		{
			// A last movement of 10 px or more counts as a flick to the neighbouring page, and a
			// negative (leftward) movement advances. A flick past the first or last page is
			// refused by moveToPage, which leaves the container where it was dragged.
			if (Mathf.Abs(this.oldDeltaX) >= 10f)
			{
				if (this.oldDeltaX < 0f)
				{
					this.moveToPage(this.currentPageIndex + 1);
				}
				else
				{
					this.moveToPage(this.currentPageIndex - 1);
				}
			}
			else
			{
				// A slow release snaps to the nearest page. At x -1600 on a 1024-wide screen,
				// -1600 / 1024 = -1.56, which rounds to -2, giving page 2.
				int pageNumber = Mathf.RoundToInt(this.mainContainer.x / (float)Screen.width);
				this.moveToPage(-pageNumber);
			}
		}
	}

	private void moveToPage(int pageNumber)
	{
		// Indexes outside the page list are ignored, and sliding is not started for them.
		if (pageNumber >= 0 && pageNumber < this.pages.Count)
		{
			this.currentPageIndex = pageNumber;
			this.targetX = (float)(Screen.width * -this.currentPageIndex) + 1f;
			this.isSliding = true;
			AnalyticsBinding.doPageVisit("/Game/Help/Page " + (pageNumber + 1));
		}
	}

	public override void Update()
	{
		if (this.visible)
		{
			if (this.isBusy)
			{
				float alphaDifference = this.targetAlpha - this.alpha;
				// Closes a fixed fraction of the gap each frame, so the fade slows as it nears the
				// target. It snaps once the gap falls below 0.05.
				this.alpha += alphaDifference * Time.deltaTime * this.fadeSpeed;
				if (Mathf.Abs(alphaDifference) < 0.05f)
				{
					if (this.targetAlpha == 1f)
					{
						this.isBusy = false;
						this.alpha = this.targetAlpha;
					}
					else if (this.targetAlpha == 0f)
					{
						this.isBusy = false;
						this.alpha = this.targetAlpha;
						this.visible = false;
					}
				}
			}
			else if (this.isSliding)
			{
				float xDifference = this.targetX - this.mainContainer.x;
				this.mainContainer.x = this.mainContainer.x + xDifference * Time.deltaTime * this.slideSpeed;
				// Snaps within 1 px, because the proportional step never reaches the target
				// exactly.
				if (Mathf.Abs(xDifference) < 1f)
				{
					this.mainContainer.x = this.targetX;
					this.isSliding = false;
				}
			}
		}
	}

	public bool handleClick(string elementName)
	{
		bool handled = false;
		// Matches by substring, so any element name containing this text closes the screen.
		if (!this.isBusy && elementName.Contains("HP_close"))
		{
			GameTime.Resume();
			GRPCore.Instance.simpleAudioManager.Play(4, "PlayButton", 0.3f, false, 0f, 1f, false);
			this.Show(false);
			handled = true;
		}
		return handled;
	}
}
