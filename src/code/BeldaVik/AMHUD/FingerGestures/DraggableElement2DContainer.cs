/*
 * Moves a horizontal strip of 2D content in response to finger drags, then lets it coast and
 * spring back inside its borders. OnDrag receives FingerGestureManager drag events, stores the
 * latest per-update delta while a drag is in progress, and turns that delta into a velocity when
 * the gesture ends. UpdateDragging runs as a coroutine on one shared hidden helper object and
 * applies that state to x at the end of every frame. The two halves communicate only through
 * dragState, dragDelta and dragVelocity. dragEnabled starts false, so no drag has any effect until
 * Activate is called.
 */
using System;
using System.Collections;

using UnityEngine;

public class DraggableElement2DHelper : MonoBehaviour {}

public class DraggableElement2DContainer : Element2D 
{
	public enum DragState
	{
		idle = 0,
		dragging = 1,
		velocityMovement = 2,
		bounceLeft,
		bounceRight
	}
	
	/// <summary>
	/// The movement phase that UpdateDragging acts on. idle means the coroutine skips the frame.
	/// </summary>
	public DragState					dragState;
	/// <summary>
	/// When set, every Updated drag phase forces the state back to idle with no delta, so the
	/// content stays where it is.
	/// </summary>
	public bool							dragBlocked;
    
    /// <summary>
    /// One helper is shared by every container and created on first construction. DontDestroyOnLoad
    /// keeps it alive across scene loads, so the coroutines it hosts keep running.
    /// </summary>
    private static DraggableElement2DHelper helper = null;
    
	private bool						dragEnabled;
	private float 						dragOutOfRangeState;
	private Vector2 					dragPos;
	private Vector2						dragDelta = Vector2.zero;
	private Vector2 					dragVelocity = Vector2.zero;
	/// <summary>
	/// Speed in x units per second, used as the cut-off below which coasting stops.
	/// </summary>
	private float						dragMinVelocity = 0.5f;
	private float						dragDampingSpeed = 3.0f;
    private float                       dragOutOfRangeSpeed = 12.0f;
    /// <summary>
    /// With dragBorderRight, this defines the range that coasting content is pulled back into.
    /// dragMaxReach limits how far narrow content can be dragged from the left border.
    /// </summary>
    private float						dragBorderLeft = 5.0f;
	private float						dragBorderRight = 100.0f;
	private float						dragMaxReach = 300.0f;
    
    public DraggableElement2DContainer ()
	{
        if ( helper == null )
        {
            GameObject go = new GameObject("DraggableElement2DHelper");
            
            helper = go.AddComponent<DraggableElement2DHelper>();
            
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        
        // The coroutine loops for as long as isDisposed is false, and it is not tied to this
        // object's own lifetime.
        helper.StartCoroutine(UpdateDragging());
        
        FingerGestureManager.Instance.OnDrag           += OnDrag;
	}


	public override void Dispose( bool unloadAllResources = false )
	{
		base.Dispose( unloadAllResources );
	
		// Unsubscribing here stops the manager from calling OnDrag on a disposed instance.
		FingerGestureManager.Instance.OnDrag   -= OnDrag;
	}
	
	//
	// Functionality
	//

	public void ResetDragging()
	{
		dragState                    = DragState.idle;
		dragDelta                    = Vector2.zero;
		dragVelocity                 = Vector2.zero;
		
		// Unlike KillVelocity, this also snaps the content back to x = 0.
		x                            = 0;
	}
	
	internal void KillVelocity()
	{
		dragState                    = DragState.idle;
		dragDelta                    = Vector2.zero;
		dragVelocity                 = Vector2.zero;
	}
    
    public void Activate()
    {
        visible = true;
        
        x = 0;
        
        dragEnabled = true;
    }
    
    public void Deactivate()
    {
        visible = false;
        
        dragEnabled = false;
    }
	
	//
	// Event handling
	//

	private void OnDrag (DragGesture gesture)
	{
        if ( ! dragEnabled ) return;
        
		switch (gesture.Phase)
		{
			case ContinuousGesturePhase.Updated:
                if ( ! dragBlocked )
                {
				    if ( IsMouseOverCurrently() )
				    {
					    // DeltaMove is the movement since the previous update. dragDelta keeps
					    // this value until the next event, so UpdateDragging adds it to x on every
					    // frame in between.
					    dragDelta = gesture.DeltaMove;
					    dragState = DragState.dragging;
				    }
				    else
				    {
					    dragState = DragState.idle;
					    dragDelta = Vector2.zero;
				    }
				}else
				{
					dragState = DragState.idle;
				    dragDelta = Vector2.zero;
				}
				break;
				
			case ContinuousGesturePhase.Ended:
    
				// Velocity is only derived while the pointer is still over the element. Otherwise
				// dragVelocity keeps its previous value, which is zero after any idle reset.
				// Example: a last delta of 6 px at deltaTime 0.02 gives 300 px/s.
				dragState = DragState.velocityMovement;

				if ( IsMouseOverCurrently() )
				{
					dragVelocity = dragDelta / Time.deltaTime;
				}
				break;
		}
	}
	
	//
	// Dragging updates
	//
	
	public IEnumerator UpdateDragging ()
	{
	    while( !isDisposed )
	    {
	        yield return new WaitForEndOfFrame();
          
          // Frames are skipped while the container is hidden, disabled or idle, but the loop keeps
          // waiting.
          if ( ! dragEnabled || !visible || dragState == DragState.idle ) continue;
            
          if ( parent == null || parent.isDisposed || isDisposed ) continue;
    				
          if ( parent.groupWidth <= 0 )
          {
              if ( DebugMaster.LOGS_LEVEL >= 1 )
              {
                  Debug.LogError("DraggableElement2DContainer Error: please set parent groupWidth!");
              }
              continue;
          }
          
          if ( width <= 0 ) continue;
		    
		    // The tappable area is resized every frame to match the current width and height.
		    clickableArea = new Rect( 0, 0, width, height );
    			
    		// Dragging / velocity
    		if (dragState == DragState.dragging)
    		{
	      	    // Content narrower than its parent is clamped during the drag. With the defaults,
	      	    // moveMin = 5 − 300 = −295 and moveMax = 5 + 300 = 305.
	      	    if  ( width < parent.groupWidth )
		        {
    		        // enable dropmenu dragging
    		        float moveMin = dragBorderLeft - dragMaxReach;
    		        float moveMax = dragBorderLeft + dragMaxReach;
    		        x = Mathf.Clamp ( x + dragDelta.x , moveMin, moveMax );
    		    }else{
    			    // Wider content moves freely while the finger is down. The borders only pull
    			    // it back once the state leaves dragging.
    			    x += dragDelta.x;
                }
			}
		    else
		    {
    			// apply "damping"
				if ( dragVelocity != Vector2.zero && dragVelocity.sqrMagnitude > dragMinVelocity * dragMinVelocity )
				{
					// The lerp factor is deltaTime × 3, which is about 0.05 at 60 fps, so the
					// speed drops by roughly 5% per frame until it falls under dragMinVelocity and
					// is zeroed.
					dragVelocity = Vector2.Lerp ( dragVelocity, Vector2.zero , Time.deltaTime * dragDampingSpeed );
				}else
				{
				    dragVelocity = Vector2.zero;
				}
    			
    		    // xinc is this frame's displacement. targetX stays at the current x unless a
    		    // border is crossed.
    		    float xinc    = dragVelocity.x * Time.deltaTime;
    		    float targetX = x;

    			// check left border
                float maxRight = dragBorderLeft;
                // maxLeft is the lowest allowed x. For a 1024-wide screen and 1500-wide content it
                // is 1024 − 100 − 1500 = −576. For 400-wide content it is min(5, 524) = 5, so both
                // limits are 5 and the content settles at x = 5.
                float maxLeft  = Mathf.Min( dragBorderLeft, Screen.width - dragBorderRight - width);
                
    			// The bounce states stop a single bounce from switching to the opposite border.
    			// The pull grows with the distance. Example: at x = 105 with deltaTime 0.02, (5 −
    			// 105) × 0.24 = −24 is added to xinc.
    			if ( dragState != DragState.bounceLeft && x > maxRight )
    			{
					// need to drag it back
					xinc += (maxRight - x) * (Time.deltaTime * dragOutOfRangeSpeed);
    			    targetX = maxRight;
    				dragState = DragState.bounceRight;
    			}
    			else if ( dragState != DragState.bounceRight && x < maxLeft  )
    			{
					// need to drag it back
					xinc += (maxLeft - x) * (Time.deltaTime * dragOutOfRangeSpeed);
    			    targetX = maxLeft;
    				dragState = DragState.bounceLeft;
    			}
    			//Velocity
    			
    			if ( Mathf.Abs(xinc) / Time.deltaTime >= dragMinVelocity )
    			{
		    
    			    x              += xinc;
				}else
				{
					x = targetX;
					dragState = DragState.idle;
				}
			}
		}
	}
}
