/*
 * Renders store items into a render texture through a child camera and animates them while the
 * viewer is enabled. Items sit in an ordered list where the last entry is the current one, and
 * earlier entries are still finishing an exit, buy or sell animation. Each frame, Update drives
 * every item through a small state machine: a delay, an optional ease back to the rest pose, then
 * transition in, idle, and transition out, buy or sell. It also slides the decor backdrop matching
 * the current item into view and turns horizontal mouse drags into a shared Y rotation with
 * inertia. Awake must find the named children and create the texture, Start switches everything
 * off, and ActivateStoreItem turns rendering back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RenderToTextureViewer : MonoBehaviour 
{
	/// <summary>
	/// Size of the render texture. GetResult compares these on every call, so changing them at
	/// runtime makes InitTargetTexture rebuild the texture.
	/// </summary>
	public int captureWidth = 256;
	public int captureHeight = 256;
	public float renderTargetFrameRate = 30;

	/// <summary>
	/// While false, Update does nothing and GetResult returns null.
	/// </summary>
	public bool isEnabled { get; private set; }


	/// <summary>
	/// Ordered stack of items. Only the last entry takes input and picks the decor. Earlier entries
	/// are removed and disposed by RemoveItem once their exit, buy or sell animation ends.
	/// </summary>
	private List<VisualizedStoreItem> activeItems = new List<VisualizedStoreItem>();

	/// <summary>
	/// Filled once by InitDecors. Each backdrop slides between decorInPosition and decorOutPosition
	/// in ApplyDecorTransition.
	/// </summary>
	private Dictionary<VisualizedStoreItem.DecorType, Transform> decors = new Dictionary<VisualizedStoreItem.DecorType, Transform>();

	private RenderTexture resultTexture;
	private Camera renderCamera;
	private Transform snapPointAir;
	private Transform snapPointFloor;
	/// <summary>
	/// World-space Y at which every item's shadow is placed in ApplyVisualStyle.
	/// </summary>
	private float shadowHeight;

	private ParticleSystem buyItemParticles;
	private ParticleSystem sellItemParticles;

	private Vector3 decorInPosition = new Vector3(0f, 0f, 155f);
	private Vector3 decorOutPosition = new Vector3(0f, -700f, 450f);

	/// <summary>
	/// Horizontal mouse speed in pixels per second, captured on release and decayed in Update to
	/// keep the item spinning after a drag.
	/// </summary>
	private float dragVelocity;
	/// <summary>
	/// Horizontal pixel distance from the press point that must be passed before a held drag starts
	/// rotating the item.
	/// </summary>
	private float dragMinDistance = 10f;
	private float dragSpeed = 0.65f;
	/// <summary>
	/// Accumulated yaw in degrees, read by the idle styles. It is reset to 0 whenever a new item
	/// becomes current.
	/// </summary>
	private float dragRotationY;
	/// <summary>
	/// Vector2.zero means no drag is in progress, so a press at exactly the screen origin counts as
	/// no drag.
	/// </summary>
	private Vector2 dragMouseDownPos = Vector2.zero;
	private Vector2 dragMouseMovePosOld = Vector2.zero;
	private Vector2 dragMouseMovePosNew = Vector2.zero;
	/// <summary>
	/// Rectangle in top-left-origin coordinates, compared against flipped mouse positions in
	/// ValidateDragRect.
	/// </summary>
	private Rect dragRect;

	public bool DebugMode = false;
	#region Init
	/// <summary>
	/// The particle emitters and camera are looked up by child name and may stay null. The camera
	/// lookup has to come before InitTargetTexture, which assigns the texture to it.
	/// </summary>
	private void Awake()
	{
		Transform particleTransform = transform.Find ("ParticleEmitters");
		if (particleTransform != null) 
		{
			Transform particle = particleTransform.Find ("SellItemParticleEmitter");
			if (particle != null) 
			{
				sellItemParticles = particle.GetComponentInChildren<ParticleSystem> ();
			}
			particle = particleTransform.Find ("BuyItemParticleEmitter");
			if (particle != null) 
			{
				buyItemParticles = particle.GetComponentInChildren<ParticleSystem> ();
			}
		}

		snapPointAir = transform.FindChild ("SnapPointAir");
		snapPointFloor = transform.FindChild ("SnapPointFloor");

		Transform cameraTransform = transform.Find ("RenderToTextureCamera");
		if (cameraTransform != null) 
		{
			renderCamera = cameraTransform.gameObject.GetComponent<Camera>();
		}

		InitTargetTexture ();

		InitDecors ();
	}

	/// <summary>
	/// isEnabled is forced true first because Disable only acts when enabled. This way the camera,
	/// particles and decors start switched off.
	/// </summary>
	private void Start()
	{
		isEnabled = true;
		Disable ();
	}

	/// <summary>
	/// Releases the render texture this component created.
	/// </summary>
	public void OnDestroy()
	{
		if (resultTexture != null) 
		{
			Destroy (resultTexture);
		}
		resultTexture = null;
	}
	#endregion


	#region Display Logic
	/// <summary>
	/// Turns rendering on and makes a new item current. Any previous current item starts leaving
	/// through ActivateGameObject.
	/// </summary>
	public void ActivateStoreItem(AEStoreItemType itemType, string Key, bool specialDecor)
	{
		Enable ();
		ActivateGameObject (new VisualizedStoreItem (itemType, Key, specialDecor));
	}
	
	/// <summary>
	/// Only the current item is told to leave. It stays in activeItems until its exit animation
	/// finishes.
	/// </summary>
	public void DeactivateActiveItem()
	{
		if (activeItems.Count > 0) 
		{
			DeactivateItem(activeItems[activeItems.Count - 1]);
		}
	}
	#endregion


	#region State Logic
	/// <summary>
	/// Decors are reset to the out position and hidden, so the matching one slides in from
	/// decorOutPosition once Update runs.
	/// </summary>
	private void Enable()
	{
		if (isEnabled == false) 
		{
			isEnabled = true;
			if (renderCamera != null) 
			{
				renderCamera.gameObject.SetActive (true);
			}
			if (buyItemParticles != null) 
			{
				buyItemParticles.gameObject.SetActive (true);
			}
			if (sellItemParticles != null) 
			{
				sellItemParticles.gameObject.SetActive (true);
			}
			foreach (KeyValuePair<VisualizedStoreItem.DecorType, Transform> decor in decors) 
			{
				decor.Value.transform.localPosition = decorOutPosition;
				decor.Value.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Disposes every item at once, including those still mid-animation, and clears any live
	/// particles.
	/// </summary>
	public void Disable()
	{
		if (isEnabled == true) 
		{
			isEnabled = false;
			if (renderCamera != null) 
			{
				renderCamera.gameObject.SetActive (false);
			}
			foreach(VisualizedStoreItem item in activeItems)
			{
				item.Dispose();
			}
			activeItems.Clear ();
			foreach (KeyValuePair<VisualizedStoreItem.DecorType, Transform> decor in decors) 
			{
				decor.Value.transform.localPosition = decorOutPosition;
				decor.Value.gameObject.SetActive (false);
			}
			if (renderCamera != null) 
			{
				renderCamera.gameObject.SetActive (false);
			}
			if (buyItemParticles != null) 
			{
				buyItemParticles.Clear();
				buyItemParticles.gameObject.SetActive(false);
			}
			if (sellItemParticles != null) 
			{
				sellItemParticles.Clear();
				sellItemParticles.gameObject.SetActive(false);
			}
		}
	}
	#endregion


	#region Buy/Sell Item Logic
	public VisualizedStoreItem BuyActiveItem(bool specialDecor)
	{
		return BuyOrSellItemActiveItem (VisualizedStoreItem.VisualizeState.buyItem, specialDecor);
	}

	public VisualizedStoreItem SellActiveItem(bool specialDecor)
	{
		return BuyOrSellItemActiveItem (VisualizedStoreItem.VisualizeState.sellItem, specialDecor);
	}

	/// <summary>
	/// Starts a buy or sell only if no item in the list is already buying or selling; otherwise it
	/// just updates the current item's decor. On start, the current item switches state with
	/// stateDirty set, so it first eases back to its rest pose. A clone with the same type and key
	/// is added under the same parent and becomes the new current item, appearing after its 2.5
	/// second stateOffset runs down. Returns the item being bought or sold, or null when the list
	/// is empty.
	/// </summary>
	private VisualizedStoreItem BuyOrSellItemActiveItem(VisualizedStoreItem.VisualizeState state, bool specialDecor)
	{
		if (activeItems.Count > 0) 
		{
			VisualizedStoreItem result = activeItems[activeItems.Count - 1];
			if (activeItems.FindIndex (delegate(VisualizedStoreItem obj) { return obj.state == VisualizedStoreItem.VisualizeState.buyItem || obj.state == VisualizedStoreItem.VisualizeState.sellItem;}) == -1)
			{		
				ChangeState(result, state, true, true);

				VisualizedStoreItem clonedResult = new VisualizedStoreItem(result.itemType, result.itemKey, specialDecor);
				clonedResult.stateOffset = 2.5f;
				// Without a transform on the original, the clone is never added to activeItems.
				if(result.transform != null)
				{
					InitNewItem(clonedResult, result.transform.parent);
				}
				dragRotationY = 0f;
				isEnabled = true;
				return result;
			}
			else
			{
				result.SetDecorType(specialDecor);
				return result;
			}
		}
		return null;
	}
	#endregion


	#region Rendering
	/// <summary>
	/// Returns null while disabled. Otherwise it makes sure the texture still matches captureWidth
	/// and captureHeight before returning it.
	/// </summary>
	public RenderTexture GetResult()
	{
		if (isEnabled == false) 
		{
			return null;
		}

		InitTargetTexture ();

		return resultTexture;
	}

	/// <summary>
	/// Builds a texture with a 16-bit depth buffer and the RGB565 colour format, and points the
	/// camera at it.
	/// </summary>
	private void InitTargetTexture()
	{
		if (resultTexture == null || resultTexture.width != captureWidth || resultTexture.height != captureHeight) 
		{
			if (resultTexture != null) 
			{
				Destroy (resultTexture);
			}

			resultTexture = new RenderTexture(captureWidth, captureHeight, 16, RenderTextureFormat.RGB565);
			renderCamera.targetTexture = resultTexture;
		}
	}
	#endregion

	#region Input
	public void SetDragRect (Rect drawRect)
	{
		dragRect = drawRect;
	}
	
	/// <summary>
	/// Only one of press, release or hold is handled per frame, so the press frame does not also
	/// record a move.
	/// </summary>
	private void UpdateDraggingInput()
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			MouseDown (Input.mousePosition);
		}
		else if (Input.GetMouseButtonUp(0)) 
		{
			MouseUp (Input.mousePosition);
		} 
		else if (Input.GetMouseButton (0)) 
		{
			MouseMove (Input.mousePosition);
		}
	}

	/// <summary>
	/// A drag only begins inside dragRect. Otherwise dragMouseDownPos stays zero and Update ignores
	/// any movement.
	/// </summary>
	private void MouseDown(Vector2 mouseScreenPos)
	{
		if (ValidateDragRect(mouseScreenPos))
		{
			dragMouseDownPos = dragMouseMovePosOld = dragMouseMovePosNew = mouseScreenPos;
		}
	}
	
	/// <summary>
	/// Movement is recorded only when there is no item or the current item is idle. This keeps the
	/// item from rotating during transitions.
	/// </summary>
	private void MouseMove(Vector2 mouseScreenPos)
	{
		if ((activeItems.Count == 0 || activeItems[activeItems.Count - 1].state == VisualizedStoreItem.VisualizeState.idle) == false)
		{
			return;
		}

		dragMouseMovePosOld = dragMouseMovePosNew;
		dragMouseMovePosNew = mouseScreenPos;
	}
	
	/// <summary>
	/// Velocity comes from the last frame's movement, taken as old minus new. For example, moving
	/// from x=100 to x=110 in 0.02 s gives -500 px/s, which has the same sign as the held-drag
	/// rotation step in Update.
	/// </summary>
	private void MouseUp(Vector2 mouseScreenPos)
	{
		if (dragMouseDownPos != Vector2.zero)
		{
			dragVelocity = (dragMouseMovePosOld.x - dragMouseMovePosNew.x) / Time.deltaTime;
		}

		ResetDragging ();
	}
	
	private void ResetDragging()
	{
		dragMouseMovePosOld = Vector2.zero;
		dragMouseMovePosNew = Vector2.zero;
		dragMouseDownPos = Vector2.zero;
	}
	
	/// <summary>
	/// Screen positions have their origin at the bottom, so y is flipped to match the top-down
	/// rect. The parameter is a struct copy, so the caller's value is not changed.
	/// </summary>
	private bool ValidateDragRect (Vector2 mouseScreenPos)
	{
		mouseScreenPos.y = Screen.height - mouseScreenPos.y;
		return (dragRect.Contains (mouseScreenPos));
	}
	#endregion


	#region Item Logic
	/// <summary>
	/// Staggers the new item behind the previous one. It inherits the previous item's remaining
	/// stateOffset plus 0.75 s if that item was idle, or 0.25 s otherwise; an idle item with offset
	/// 0 gives the new item 0.75 s. Airplane-default items snap to the air point, and all other
	/// decor types snap to the floor point.
	/// </summary>
	private VisualizedStoreItem ActivateGameObject (VisualizedStoreItem activeItem)
	{
		if (activeItems.Count > 0)
		{
			VisualizedStoreItem lastItem = activeItems[activeItems.Count - 1];
			activeItem.stateOffset = lastItem.stateOffset;

			if (lastItem.state == VisualizedStoreItem.VisualizeState.idle)
			{
				activeItem.stateOffset += 0.75f;
			}
			else
			{
				activeItem.stateOffset += 0.25f;
			}

			DeactivateItem(lastItem);
		}

		if (activeItem.decorType == VisualizedStoreItem.DecorType.airplaneDefault)
		{
			InitNewItem(activeItem, snapPointAir);
		}
		else
		{
			InitNewItem(activeItem, snapPointFloor);
		}

		dragRotationY = 0f;
		return activeItem;
	}
	
	/// <summary>
	/// If the item has no transform or the parent is null, it is not added to activeItems at all.
	/// Otherwise both the root and the body are reset to the parent's origin before the transition
	/// in starts.
	/// </summary>
	private void InitNewItem(VisualizedStoreItem item, Transform parent)
	{
		// Reset visualizer
		if (item == null || item.transform == null || parent == null)
		{
			return;
		}
		
		item.transform.parent = parent;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;

		item.bodyTransform.localPosition = Vector3.zero;
		item.bodyTransform.localRotation = Quaternion.identity;

		item.state = VisualizedStoreItem.VisualizeState.transitionIn;
		activeItems.Add (item);
	}
	
	/// <summary>
	/// stateDirty is set only for an idle item, so it eases back to rest before its exit animation.
	/// An item still transitioning in goes straight into the exit.
	/// </summary>
	private void DeactivateItem(VisualizedStoreItem activeItem)
	{
		if (activeItem != null)
		{
			ChangeState(activeItem, VisualizedStoreItem.VisualizeState.transitionOut, activeItem.state == VisualizedStoreItem.VisualizeState.idle, true);
		}
	}
	
	/// <summary>
	/// The item is disposed even if it is no longer in activeItems.
	/// </summary>
	private void RemoveItem(VisualizedStoreItem item)
	{
		if (item == null)
		{
			return;
		}

		if (activeItems.Contains (item))
		{
			activeItems.Remove (item);
		}

		item.Dispose ();
	}

	/// <summary>
	/// With forceUpdate, stateOffset is zeroed and the current state is advanced one frame before
	/// the body's pose is captured. That captured pose becomes the starting point of the new state.
	/// </summary>
	private void ChangeState(VisualizedStoreItem item, VisualizedStoreItem.VisualizeState visualizeState, bool stateDirty, bool forceUpdate)
	{
		if (item == null)
		{
			return;
		}

		if (forceUpdate)
		{
			item.stateOffset = 0f;
			ApplyVisualStyle(item);
		}

		item.state = visualizeState;
		item.statePosition = 0f;
		item.stateStartPos = item.bodyTransform.localPosition;
		item.stateStartScale = item.bodyTransform.localScale;
		item.stateStartRotation = item.bodyTransform.localRotation;
		item.stateDirty = stateDirty;
	}
	#endregion


	#region Visualizer Update
	/// <summary>
	/// Items are walked from last to first because ApplyVisualStyle can remove the item it is
	/// processing, and walking backwards keeps the remaining indices valid.
	/// </summary>
	private void Update()
	{
		if (isEnabled == true) 
		{
			if (resultTexture != null) 
			{
				// Marks the texture's previous contents as not needing to be kept before the
				// camera renders again.
				resultTexture.DiscardContents ();
			}

			int itemIndex = activeItems.Count;
			while (--itemIndex > -1)
			{
				ApplyVisualStyle(activeItems[itemIndex]);

				if (DebugMode)
				{
					Vector3[] vertices = GameObjectHelper.GetAllVerticesWorldSpace (activeItems[itemIndex].gameObject, null, false);

					for (int i = 0; i < vertices.Length; i++)
					{
						Debug.DrawRay(vertices[i], vertices[i].normalized, Color.red);
					}
				}
			}

			// With no current item, the decor type is none, which InitDecors never adds as a key,
			// so every decor slides out.
			VisualizedStoreItem item = null;
			if (activeItems.Count > 0)
			{
				item = activeItems[activeItems.Count - 1];
			}
			VisualizedStoreItem.DecorType decorType = VisualizedStoreItem.DecorType.none;
			if (item != null)
			{
				decorType = item.decorType;
			}
			foreach (KeyValuePair<VisualizedStoreItem.DecorType, Transform> decor in decors) 
			{
				ApplyDecorTransition (decor.Value, decor.Key == decorType);
			}

			UpdateDraggingInput();

			// While the button is held past dragMinDistance, yaw follows each frame's x delta
			// times dragSpeed. After release, dragVelocity keeps adding yaw and is lerped toward
			// zero by deltaTime*5, about 8% less per frame at 60 fps, until it snaps to 0 below
			// 0.1.
			if (item != null && item.dragAllowed == true)
			{
				if (dragMouseDownPos != Vector2.zero)
				{
					if (Mathf.Abs(dragMouseMovePosNew.x - dragMouseDownPos.x) > dragMinDistance)
					{
						dragRotationY += -(dragMouseMovePosNew.x - dragMouseMovePosOld.x) * dragSpeed;
					}
				}
				else if (Mathf.Abs(dragVelocity) > 0f)
				{
					dragRotationY += dragVelocity * Time.deltaTime * dragSpeed;
					dragVelocity = Mathf.Lerp(dragVelocity, 0f, Time.deltaTime * 5f);
					if (Mathf.Abs(dragVelocity) < 0.1f)
					{
						dragVelocity = 0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs in three phases. First it waits out stateOffset, with the item hidden until it first
	/// becomes visible. Then, if stateDirty is set, it eases the body back to rest. Finally it runs
	/// the animation for the current state. The shadow is updated on every call.
	/// </summary>
	private void ApplyVisualStyle(VisualizedStoreItem item)
	{
		if (item == null)
		{
			return;
		}

		if (item.stateOffset > 0f)
		{
			item.stateOffset -= Time.deltaTime;
		}
		else
		{
			if (item.isFirstTimeVisible == true)
			{
				item.gameObject.SetActive(true);
				item.isFirstTimeVisible = false;
			}

			if (item.stateDirty)
			{
				// The ease takes the longest of 0.35 s, the distance from rest divided by 200, and
				// the angle to the air snap point divided by 180. For example, 300 units away and
				// 90° off gives max(0.35, 1.5, 0.5), so it lasts 1.5 s.
				item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / Mathf.Max(new float[]{ 0.35f, item.stateStartPos.magnitude / 200f, Vector3.Angle(item.bodyTransform.forward, snapPointAir.forward) / 180f }));
				float statePosition = MathHelper.EaseInOutQ(item.statePosition, 0f, 1f, 1f);
				item.bodyTransform.localPosition = Vector3.Lerp(item.stateStartPos, Vector3.zero, statePosition);
				item.bodyTransform.localRotation = Quaternion.Slerp(item.stateStartRotation, Quaternion.identity, statePosition);

				// On completion the pose is set exactly to rest, so the next state starts from
				// zero.
				if (item.statePosition == 1f)
				{
					item.statePosition = 0f;
					item.stateDirty = false;
					item.bodyTransform.localPosition = item.stateStartPos = Vector3.zero;
					item.bodyTransform.localRotation = item.stateStartRotation = Quaternion.identity;
				}
			}
			else
			{
				switch(item.state)
				{
				case VisualizedStoreItem.VisualizeState.idle:
					ApplyIdleStyle(item);
					break;
				case VisualizedStoreItem.VisualizeState.transitionIn:
					if (ApplyTransitionIn(item))
					{
						// statePosition restarts at 0, so the idle style ramps drag rotation in
						// over its first second.
						ChangeState(item, VisualizedStoreItem.VisualizeState.idle, false, false);;
					}
					break;
				case VisualizedStoreItem.VisualizeState.transitionOut:
					if (ApplyTransitionOut(item))
					{
						RemoveItem(item);
					}
					break;
				case VisualizedStoreItem.VisualizeState.buyItem:
					if (ApplyBuyItem(item))
					{
						RemoveItem(item);
					}
					break;
				case VisualizedStoreItem.VisualizeState.sellItem:
					if (ApplySellItem(item))
					{
						RemoveItem(item);
					}
					break;
				}
			}
		}

		// The shadow follows the body's x and z plus its initial offset at a fixed height. Its
		// scale follows the body's scale, and its yaw follows the body's forward with the vertical
		// part removed, plus the initial euler angles.
		if (item.shadowTransform != null && item.bodyTransform != null)
		{
			item.shadowTransform.position = new Vector3(item.bodyTransform.position.x + item.shadowInitalPos.x, shadowHeight, item.bodyTransform.position.z + item.shadowInitalPos.z);
			item.shadowTransform.localScale = Vector3.Scale(item.bodyTransform.localScale, item.shadowInitalScale);
			Vector3 forward = item.bodyTransform.forward;
			forward.y = 0f;
			item.shadowTransform.forward = forward;
			item.shadowTransform.localEulerAngles += item.shadowInitalEuler;
		}
	}
	#endregion


	#region Visual Transition In Styles
	/// <summary>
	/// Returns true when the entry animation has finished; without a camera it counts as finished
	/// at once. flyIn lasts 2.5 s. Its unrotated offset starts at minus the camera-to-snap vector,
	/// the point mirrored away from the camera, and reaches zero at the end. The pitch swing of 15°
	/// fades out over the first half.
	/// </summary>
	private bool ApplyTransitionIn(VisualizedStoreItem item)
	{
		if (renderCamera == null)
		{
			return true;
		}

		switch(item.transitionInStyle)
		{
		case VisualizedStoreItem.TransitionInStyle.none:
			return true;
		case VisualizedStoreItem.TransitionInStyle.flyIn:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 2.5f);
			Vector3 fromGapTotarget = renderCamera.transform.position - snapPointAir.position;
			float fromGapProgressL = 1f - MathHelper.EaseInExpo(item.statePosition, 0f, 1f, 1f);
			float fromGapProgressR = MathHelper.EaseInExpo(item.statePosition, 0f, 1f, 1f);
			item.bodyTransform.localPosition = fromGapTotarget + Quaternion.Euler((1f - Mathf.Clamp01(item.statePosition * 2f)) * 15f, fromGapProgressL * 25f, 0f) * -Vector3.Lerp(fromGapTotarget * 2f, fromGapTotarget, fromGapProgressR);
			item.bodyTransform.localRotation = Quaternion.Euler(fromGapProgressL * 10f, fromGapProgressL * 65f, fromGapProgressL * 65f);

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		case VisualizedStoreItem.TransitionInStyle.scaleIn:
		{
			// scaleIn grows the body from zero to its start scale over 1 s.
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime);
			item.bodyTransform.localPosition = item.stateStartPos;
			item.bodyTransform.localScale = item.stateStartScale * item.statePosition;

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		// dropIn lasts 1.5 s. The body falls from 200 units above with a bouncing ease, unwinds
		// 25° of yaw, and reaches full scale a third of the way through.
		case VisualizedStoreItem.TransitionInStyle.dropIn:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 1.5f);
			float statePositionBounceLerp = MathHelper.LerpBounce(item.statePosition, 4, false, true);
			item.bodyTransform.localPosition = item.stateStartPos + Vector3.Lerp(new Vector3(0f, 200f, 0f), Vector3.zero, statePositionBounceLerp);
			item.bodyTransform.localRotation = item.stateStartRotation * Quaternion.Euler(0f, 25f - item.statePosition * 25f, 0f);
			item.bodyTransform.localScale = item.stateStartScale * Mathf.Clamp01(item.statePosition * 3f);
			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		}
		return false;
	}
	#endregion


	#region Visual Idle Styles
	/// <summary>
	/// statePosition counts seconds since idle began. Clamping it to 0..1 makes drag rotation and
	/// wobble ramp in over the first second instead of snapping. slowSpin adds 15°/s directly into
	/// the shared dragRotationY.
	/// </summary>
	private void ApplyIdleStyle(VisualizedStoreItem item)
	{
		float rotationPercent = 0f;
		
		switch (item.idleStyle)
		{
		case VisualizedStoreItem.IdleStyle.none:
			{
				item.statePosition += Time.deltaTime;
				rotationPercent = Mathf.Clamp01(item.statePosition);
				item.bodyTransform.localRotation = item.stateStartRotation * Quaternion.Euler(0f, dragRotationY * rotationPercent, 0f);
			}
			break;
		case VisualizedStoreItem.IdleStyle.hover:
			{
				item.statePosition += Time.deltaTime;
				rotationPercent = Mathf.Clamp01(item.statePosition);
				// Bobs up and down by up to 5 units, with a 4° pitch wobble offset in phase.
				item.bodyTransform.localPosition = new Vector3(0f, Mathf.Sin(item.statePosition) * 5f * rotationPercent, 0f);
				item.bodyTransform.localRotation = item.stateStartRotation * Quaternion.Euler(Mathf.Sin(item.statePosition + 4.5f) * 4f * rotationPercent, dragRotationY * rotationPercent, 0f);
			}
			break;
		case VisualizedStoreItem.IdleStyle.slowSpin:
			{
				item.statePosition += Time.deltaTime;
				dragRotationY += Time.deltaTime * 15f * Mathf.Clamp01(item.statePosition);
				item.bodyTransform.localRotation = item.stateStartRotation * Quaternion.Euler(0f, dragRotationY, 0f);
			}
			break;
		}
	}
	#endregion


	#region Visual Transition Out Styles
	/// <summary>
	/// Returns true when the exit has finished. flyOut eases toward (-350, -50, 150) over 1 s while
	/// turning, and scaleOut shrinks the body to zero over 0.65 s.
	/// </summary>
	private bool ApplyTransitionOut(VisualizedStoreItem item)
	{
		switch(item.transitionOutStyle)
		{
		case VisualizedStoreItem.TransitionOutStyle.none:
			return true;
		case VisualizedStoreItem.TransitionOutStyle.flyOut:
			{
				item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime);
				item.bodyTransform.localPosition = Vector3.Lerp(item.stateStartPos, new Vector3(-350f, -50f, 150f), MathHelper.EaseInQ(item.statePosition, 0f, 1f, 1f));
				item.bodyTransform.localRotation = Quaternion.Euler(0f, item.statePosition * -90f, item.statePosition * 45f);
							
				if (item.statePosition == 1f)
				{
					return true;
				}
			}
			break;
		case VisualizedStoreItem.TransitionOutStyle.scaleOut:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 0.65f);
			item.bodyTransform.localPosition = item.stateStartPos;
			item.bodyTransform.localScale = item.stateStartScale * (1f - item.statePosition);

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		}
		return false;
	}
	#endregion


	#region Visual Buy Styles
	/// <summary>
	/// Particles are spawned on the first frame, while statePosition is still 0: up to 150 vertex
	/// positions, 25 per frame. liftOff lasts 1.5 s. spinn lasts 2 s, rising 300 units and spinning
	/// up to 1750°; its scale stays full until halfway, then shrinks, for example to half at 0.75.
	/// </summary>
	private bool ApplyBuyItem(VisualizedStoreItem item)
	{
		if (item.statePosition == 0f) 
		{
			SpawnParticles(item, buyItemParticles, 150, 25);
		}

		switch (item.buyStyle) 
		{
		case VisualizedStoreItem.BuyStyle.none:
		{
			return true;
		}
		case VisualizedStoreItem.BuyStyle.liftOff:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 1.5f);
			item.bodyTransform.localPosition = Vector3.Lerp(item.stateStartPos, new Vector3(0f, 100f, 500f), MathHelper.EaseOutExpo(item.statePosition, 0f, 1f, 1f)); 
			item.bodyTransform.localRotation = Quaternion.Euler(MathHelper.EaseInQ(item.statePosition, 0f, 1f, 1f) * -25f, 0f, 0f); 
			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		case VisualizedStoreItem.BuyStyle.spinn:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 2f);
			float statePositionLerp = MathHelper.EaseInQ(item.statePosition, 0f, 1f, 1f);
			float statePositionTweened = MathHelper.EaseInQ((item.statePosition - 0.5f) * 2f, 0f, 1f, 1f);
			item.bodyTransform.localPosition = item.stateStartPos + new Vector3(0f, 300f, 0f) * statePositionLerp; 
			item.bodyTransform.localRotation = Quaternion.Euler(0f, statePositionLerp * 1750f, 0f);
			item.bodyTransform.localScale = item.stateStartScale * Mathf.Clamp01((1f - item.statePosition) * 2f);

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		}
		return false;
	}
	#endregion


	#region Visual Sell Styles
	private bool ApplySellItem(VisualizedStoreItem item)
	{
		// Not the best way to decide when to spawn particles (frame0 after item spawned)
		if (item.statePosition == 0f) 
		{
			// Up to 75 positions at 75 per frame, so every sell particle comes in a single batch.
			SpawnParticles(item, sellItemParticles, 75, 75);
		}

		// flyBack lasts 2 s toward (350, 150, -1500) and shrinks over its second half. collapse
		// spins and shrinks to zero over 0.75 s.
		switch (item.sellStyle)
		{
		case VisualizedStoreItem.SellStyle.none:
		{
			return true;
		}
		case VisualizedStoreItem.SellStyle.flyBack:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 2f);
			float statePositionLerp = MathHelper.EaseInQ(item.statePosition, 0f, 1f, 1f);
			float statePositionTweened = MathHelper.EaseOutQ(item.statePosition, 0f, 1f, 1f);
			item.bodyTransform.localPosition = Vector3.Lerp(item.stateStartPos, new Vector3(350f, 150f, -1500f), statePositionLerp);
			item.bodyTransform.localRotation = Quaternion.Euler(0f, statePositionTweened * 180f, item.statePosition * -65f);
			item.bodyTransform.localScale = item.stateStartScale * Mathf.Clamp01((1f - item.statePosition) * 2f);

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		case VisualizedStoreItem.SellStyle.collapse:
		{
			item.statePosition = Mathf.Clamp01(item.statePosition + Time.deltaTime / 0.75f);
			float statePositionLerp = MathHelper.EaseInQ(item.statePosition, 0f, 1f, 1f);
			item.bodyTransform.localRotation = Quaternion.Euler(0, statePositionLerp * 1750f, 0);
			item.bodyTransform.localScale = item.stateStartScale * (1f - item.statePosition);

			if (item.statePosition == 1f)
			{
				return true;
			}
		}
			break;
		}
		return false;
	}
	#endregion


	#region Decor Logic
	/// <summary>
	/// Registers the seven named backdrops, but only when a Decors child exists, and parks each one
	/// at the out position. Dictionary.Add throws on a repeated key, so this runs once, from Awake.
	/// </summary>
	private void InitDecors()
	{
		Transform decorParent = transform.Find ("Decors");
		if (decorParent != null) 
		{
			decors.Add(VisualizedStoreItem.DecorType.airplaneDefault, decorParent.Find("Decor_AirplaneDefault"));
			decors.Add(VisualizedStoreItem.DecorType.airplaneUnlocked, decorParent.Find("Decor_AirplaneUnlocked"));
			decors.Add(VisualizedStoreItem.DecorType.buildingDefault, decorParent.Find("Decor_BuildingDefault"));
			decors.Add(VisualizedStoreItem.DecorType.buildingUnlocked, decorParent.Find("Decor_BuildingUnlocked"));
			decors.Add(VisualizedStoreItem.DecorType.airportsForSale, decorParent.Find("Decor_AirportsForSale"));
			decors.Add(VisualizedStoreItem.DecorType.airportsSold, decorParent.Find("Decor_AirportsSold"));
			decors.Add(VisualizedStoreItem.DecorType.miscDefault, decorParent.Find("Decor_MiscDefault"));
		}

		foreach (KeyValuePair<VisualizedStoreItem.DecorType, Transform> decor in decors) 
		{
			decor.Value.localPosition = decorOutPosition;
		}
	}

	/// <summary>
	/// The parameter shadows the component's own transform. A decor that is sliding out stays
	/// active until it arrives, then is hidden. Each step moves by deltaTime*5 of the remaining
	/// distance and snaps once within about 0.71 units (a squared distance of 0.5).
	/// </summary>
	private void ApplyDecorTransition(Transform transform, bool transitionIn)
	{
		Vector3 targetPosition = transitionIn ? decorInPosition : decorOutPosition;
		if (transform.localPosition == targetPosition)
		{
			transform.gameObject.SetActive (transitionIn);
		}
		else
		{
			transform.gameObject.SetActive (true);
			Vector3 newPos = Vector3.Lerp (transform.localPosition, targetPosition, Time.deltaTime * 5f);
			if ((newPos - targetPosition).sqrMagnitude < 0.5f) 
			{
				transform.localPosition = targetPosition;
			}
			else
			{
				transform.localPosition = newPos;
			}
		}
	}
	#endregion


	#region Helper
	/// <summary>
	/// Uses the item's world-space vertices. When there are more than maxParticles, they are
	/// shuffled and truncated to a random subset. The emit delay is 0.5 s when stateDirty is set,
	/// and 0 otherwise.
	/// </summary>
	private void SpawnParticles(VisualizedStoreItem item, ParticleSystem emitter, int maxParticles, int particlesPerFrame)
	{
		if (emitter == null || item == null)
		{
			return;
		}

		Vector3[] positions = GameObjectHelper.GetAllVerticesWorldSpace (item.gameObject);
		if (positions.Length > maxParticles)
		{
			positions.Shuffle();
			System.Array.Resize(ref positions, maxParticles);
		}

		StartCoroutine (SpawnParticlesOverTime (emitter, positions, item.stateDirty ? 0.5f : 0f, particlesPerFrame));
	}

	/// <summary>
	/// After the delay, the emitter is cleared and restarted, then one particle per position is
	/// appended. Each time, the live particles are read back into an array one longer, so existing
	/// particles are kept. Velocity is mostly upward at 75–150 with small sideways noise. The
	/// coroutine yields whenever positionIndex is a multiple of particlesPerFrame; 150 positions at
	/// 25 per frame give six batches of 25.
	/// </summary>
	private IEnumerator SpawnParticlesOverTime(ParticleSystem emitter, Vector3[] positions, float delay, int particlesPerFrame)
	{
		yield return new WaitForSeconds (delay);

		Vector3 emitterPos = emitter.transform.position;
		emitter.Clear ();

		yield return new WaitForEndOfFrame ();
		
		emitter.Play ();
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[0];

		// Sorted in ascending order of coordinate sums, and then emitted from the end, so
		// positions with larger x+y+z come out first.
		System.Array.Sort<Vector3> (positions, Compare);

		int positionIndex = positions.Length;
		while (--positionIndex > -1)
		{
			emitter.GetParticles(particles);
			System.Array.Resize<ParticleSystem.Particle>(ref particles, particles.Length + 1);

			Vector3 noise = new Vector3(UnityEngine.Random.Range(-0.35f, 0.35f), 1f, UnityEngine.Random.Range(-0.35f, 0.35f));
			Vector3 dir = noise.normalized;
			ParticleSystem.Particle particle = new ParticleSystem.Particle();
			particle.position = positions[positionIndex] - emitterPos;
			particle.velocity = dir * UnityEngine.Random.Range(75, 150);
			particle.size = emitter.startSize;
			particle.color = emitter.startColor;
			float life = emitter.startLifetime;
			particle.startLifetime = life;
			particle.lifetime = life;
			particle.rotation = UnityEngine.Random.Range(-180, 180);
			particles[particles.Length - 1] = particle;

			emitter.SetParticles(particles, particles.Length);

			if ((float)positionIndex % (float)particlesPerFrame == 0f)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Difference of coordinate sums, truncated to int. For a=(1,2,3) and b=(0,0,0.5), 5.5 becomes
	/// 5, so a sorts after b; differences under 1 count as equal.
	/// </summary>
	public int Compare(Vector3 a, Vector3 b)
	{               
		return (int)((a.x - b.x) + (a.y - b.y) + (a.z - b.z));
	}
	#endregion


	/// <summary>
	/// Adds each triangle's centroid that lies at least minimumDistance from every original vertex,
	/// then appends all original vertices, and trims the array to the count actually used. For a
	/// triangle at (0,0,0), (3,0,0), (0,3,0), the centroid (1,1,0) is about 1.41 from its nearest
	/// vertex, so it is kept for a minimum of 1 and dropped for 2. Centroids are not checked
	/// against each other.
	/// </summary>
	private Vector3[] SubDivideVertices(Mesh mesh, float minimumDistance)
	{
		float minimumDistanceSquared = minimumDistance * minimumDistance;

		Vector3[] vertices = mesh.vertices;
		int vertCount = mesh.triangles.Length;
		// Room for one centroid per triangle plus every original vertex.
		Vector3[] newVertices = new Vector3[mesh.triangles.Length / 3 + vertices.Length];

		int k = 0;
		int i = 0;
		for (; i < vertCount;)
		{
			Vector3 a = mesh.vertices[mesh.triangles[i++]];
			Vector3 b = mesh.vertices[mesh.triangles[i++]];
			Vector3 c = mesh.vertices[mesh.triangles[i++]];
			Vector3 v = (a + b + c) / 3;

			int index = vertices.Length;
			bool isTooClose = false;
			while (--index > -1)
			{
				if ((vertices[index] - v).sqrMagnitude < minimumDistanceSquared)
				{
					isTooClose = true;
					break;
				}
			}
			if (!isTooClose)
			{
				newVertices [k++] = v;
			}
		}

		vertCount = mesh.vertices.Length;
		i = 0;
		for (; i < vertCount; i++)
		{
			newVertices[k++] = mesh.vertices[i];
		}

		if (k != newVertices.Length)
		{
			System.Array.Resize<Vector3>(ref newVertices, k);
		}

		return newVertices;
	}
}
