/*
 * Builds the 2D overlay for a world event and moves it through its phases by fading one container
 * out and the next one in. InitScreen must run first, since it creates every container and the
 * skip button that the phase methods and Dispose use. The fades are coroutines hosted on the HUD
 * manager, and each phase change first stops all of that manager's coroutines. Tapping the skip
 * button asks the world event manager to advance the event's state and logs the step to analytics.
 */
using UnityEngine;
using System.Collections;

public class BaseWorldEventScreen : Element2D {
	public Element2D counterMeasuresContainer;
	
	protected Element2D notificationContainer;
	protected Element2D preparationContainer;
	protected Element2D turnApplyContainer;
	protected Element2D turnResultContainer;
	protected Element2D completeContainter;
	
	protected Element2D deckContainer;
	protected Element2D activeCardsContainer;
	protected Element2D BtnSkipTurn;

	protected BaseWorldEvent worldEvent;
	
	
	public virtual void InitScreen(BaseWorldEvent worldEvent) {
		this.worldEvent = worldEvent;
		
		toggleMouseOver = false;		
		nameID = this.GetType().ToString();

		counterMeasuresContainer = new Element2D();
		counterMeasuresContainer.nameID = "counterMeasuresContainer";
		counterMeasuresContainer.toggleMouseOver = false;
		addChild(counterMeasuresContainer);
		
		notificationContainer = new Element2D();
		notificationContainer.nameID = "notificationContainer";
		notificationContainer.toggleMouseOver = false;
		// Phase containers start hidden and transparent; counterMeasuresContainer and
		// activeCardsContainer are not set hidden here.
		notificationContainer.alpha  = 0f;
		notificationContainer.visible = false;
		addChild(notificationContainer);
		
		preparationContainer = new Element2D();
		preparationContainer.nameID = "preparationContainer";
		preparationContainer.toggleMouseOver = false;
		preparationContainer.alpha  = 0f;
		preparationContainer.visible = false;
		addChild(preparationContainer);
		
		turnApplyContainer = new Element2D();
		turnApplyContainer.nameID = "turnApplyContainer";
		turnApplyContainer.toggleMouseOver = false;
		turnApplyContainer.alpha  = 0f;
		turnApplyContainer.visible = false;
		addChild(turnApplyContainer);
		
		turnResultContainer = new Element2D();
		turnResultContainer.nameID = "turnResultContainer";
		turnResultContainer.toggleMouseOver = false;
		turnResultContainer.alpha  = 0f;
		turnResultContainer.visible = false;
		addChild(turnResultContainer);
		
		completeContainter = new Element2D();
		completeContainter.nameID = "completeContainter";
		completeContainter.toggleMouseOver = false;
		completeContainter.alpha  = 0f;
		completeContainter.visible = false;
		addChild(completeContainter);
		
		deckContainer = new Element2D();
		deckContainer.nameID = "cardContainer";
		deckContainer.toggleMouseOver = false;
		// The deck sits inside turnApplyContainer rather than the screen, so it belongs to the
		// apply phase's container.
		turnApplyContainer.addChild(deckContainer);
		
		activeCardsContainer = new Element2D();
		activeCardsContainer.nameID = "activeCardsContainer";
		activeCardsContainer.toggleMouseOver = false;
		addChild(activeCardsContainer);

		BtnSkipTurn = new Element2D();
		// HandleClick matches on this nameID, so the two strings must stay equal.
		BtnSkipTurn.nameID = "btn_SkipTurn";
		// Placed 75 pixels in from the right and bottom edges, using the screen size at init time.
		BtnSkipTurn.InitElement2D(new Vector2(Screen.width - 75, Screen.height - 75), GRPCore.Instance.textureLoader["Event_ok_btn"]);
		BtnSkipTurn.visible = false;
		addChild(BtnSkipTurn);
	}
	
	public virtual void InitActiveCounterMeasures() {}
	public virtual void StartFase_Notification() {
		FadeContainer(notificationContainer, true);
	}
	
	public virtual void StartFase_PrepareCountermeasures() {
		FadeOutInContainer(notificationContainer, preparationContainer);	
		BtnSkipTurn.visible = true;		
	}
	
	public virtual void StartTurn_ApplyCountermeasures() {
		// On the first turn the preparation panel is showing; on later turns the previous turn's
		// result panel is.
		if(preparationContainer.visible) {
			FadeOutInContainer(preparationContainer, turnApplyContainer);
			// Started after FadeOutInContainer, whose StopAllCoroutines would otherwise cancel
			// this fade.
			AMCore.Instance.hudManager.StartCoroutine(DoFadeContainer(activeCardsContainer, true));
		}else {
			FadeOutInContainer(turnResultContainer, turnApplyContainer);
		}
		BtnSkipTurn.visible = true;
	}
	
	public virtual void StartTurn_Result() {
		AMCore.Instance.hudManager.topbar.objectiveBar.SetCountdownText(DictionaryDeserializer.GetText("TapAirplanesToTurnAround", true), Color.white);
		BtnSkipTurn.visible = false;
		// visible stays true while a container is fading out, so this picks whichever panel is
		// shown or leaving; if neither is, nothing fades in.
		if(turnApplyContainer.visible) {
			FadeOutInContainer(turnApplyContainer, turnResultContainer);
		}else if(preparationContainer.visible) {
			FadeOutInContainer(preparationContainer, turnResultContainer);
		}
	}
	
	public virtual void StartFase_Completion() {
		if(turnResultContainer.visible) {
			FadeOutInContainer(turnResultContainer, completeContainter);
		}else {
			FadeOutInContainer(turnApplyContainer, completeContainter);
		}
		
		if(activeCardsContainer.visible) {
			AMCore.Instance.hudManager.StartCoroutine(DoFadeContainer(activeCardsContainer, false));
		}
	}
	
	public virtual void StopCompleteFase() {
		// Fades the completion panel out and then disposes the whole screen.
		FadeContainer(completeContainter, false, true);
	}

	
	private void FadeContainer(Element2D container, bool visible, bool disposeAllOnComplete = false) {
		AMCore.Instance.hudManager.StartCoroutine(DoFadeContainer(container, visible, disposeAllOnComplete));
	}
	
	IEnumerator DoFadeContainer(Element2D container, bool visible, bool disposeAllOnComplete = false) {
		float fadeSpeed = 5f;
		float targetAlpha = visible ? 1 : 0;
		
		// The fade always restarts from the opposite end, not from the current alpha; at fadeSpeed
		// 5 a full fade takes about 0.2 s.
		container.alpha = visible ? 0 : 1;
		container.visible = true;

		while(container.alpha != targetAlpha) {
			if(visible) {
				container.alpha = Mathf.Clamp01(container.alpha + Time.deltaTime * fadeSpeed);
			}else {
				container.alpha = Mathf.Clamp01(container.alpha - Time.deltaTime * fadeSpeed);
			}
			yield return new WaitForEndOfFrame();
		}
		
		container.alpha = targetAlpha;
		// visible turns false only here, and DoFadeOutInContainer polls it to know that the
		// outgoing fade has finished.
		container.visible = visible;
		
		if(disposeAllOnComplete) {
			Dispose();
		}
	}


	private void FadeOutInContainer(Element2D containerOut, Element2D containerIn) {
		// Stops every coroutine on the HUD manager, not only this screen's fades; a fade cut off
		// here keeps its partial alpha.
		AMCore.Instance.hudManager.StopAllCoroutines();
		AMCore.Instance.hudManager.StartCoroutine(DoFadeOutInContainer(containerOut, containerIn));
	}
	
	IEnumerator DoFadeOutInContainer(Element2D containerOut, Element2D containerIn) {		
		if(containerOut != null) {
			AMCore.Instance.hudManager.StartCoroutine(DoFadeContainer(containerOut, false));
			// Even an already hidden container is faded from 1 to 0 first, so the incoming panel
			// always waits for that fade.
			while(containerOut.visible) {
				yield return new WaitForEndOfFrame();
			}
		}
		
		if(containerIn != null) {
			AMCore.Instance.hudManager.StartCoroutine(DoFadeContainer(containerIn, true));
		}
	}
	
	
	public virtual bool HandleClick(string tappedElementName) {
		if(tappedElementName == "btn_SkipTurn") {
			if(worldEvent != null) {
				// The analytics call reads worldEvent.state after MoveToNextState has been called.
				AMCore.Instance.worldEvents.manager.MoveToNextState(worldEvent);				
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Hurricane - To next turn", translateFaseToString(worldEvent.state), 0L);				
			}
			// The tap counts as handled even when no event is set.
			return true;
		}
		
		return false;
	}
	
	private string translateFaseToString(WorldEventState state) {
		// Any state not listed below is reported as "Unknown".
		string result = "Unknown";
		switch(state) {
		case WorldEventState.idle:
			result = "Idle";
			break;
		case WorldEventState.notification:
			result = "Notification";
			break;
		case WorldEventState.prepareCM:
			result = "Buy countermeasures";
			break;
		case WorldEventState.turn_applyCM:
			result = "Use countermeasures";
			break;
		case WorldEventState.turn_result:
			result = "Turn results";
			break;
		case WorldEventState.completed:
			result = "Completed";
			break;
		}
		
		return result;
	}
	
	
	/// <summary>
	/// Disposes and clears the five phase containers; the phase methods dereference them, so they
	/// must not be called after this.
	/// </summary>
	public override void Dispose(bool unloadAllResources = false) {
		if(notificationContainer != null) {
			notificationContainer.Dispose();
		}
		
		if(preparationContainer != null) {
			preparationContainer.Dispose();
		}
		
		if(turnApplyContainer != null) {
			turnApplyContainer.Dispose();
		}
		
		if(turnResultContainer != null) {
			turnResultContainer.Dispose();
		}
		
		if(completeContainter != null) {
			completeContainter.Dispose();
		}
		
		notificationContainer = null; 
		preparationContainer = null; 
		turnApplyContainer = null; 
		turnResultContainer = null; 
		completeContainter = null;
		
		worldEvent = null;
		
		base.Dispose();
	}
}
