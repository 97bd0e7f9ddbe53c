/*
 * Node of a 2D IMGUI element tree, where each node holds a position relative to its parent, a
 * size, up to three textures and its children. Alpha flows downward: each child stores the product
 * of all its ancestors' local alphas. Adding or removing children or changing the texture marks
 * this node and every ancestor dirty, and the bounding extents are recomputed lazily on the next
 * read. When autoDisposeTextures is on, the texture setters destroy a replaced texture unless
 * another slot still holds it, and button presses swap the texture between the pressed and
 * original slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Element2D
{
	/// <summary>
	/// Set by addChild and addChildAt0 and cleared by Dispose; removeChild leaves it as it is.
	/// </summary>
	public Element2D parent;
	/// <summary>
	/// Becomes null after Dispose.
	/// </summary>
	public List<Element2D> children = new List<Element2D>();
	/// <summary>
	/// Written by Element2DRenderer on repaint with the element's absolute position.
	/// </summary>
	public Vector2 screenCoordinates = Vector2.zero;
	
	private Texture2D _texture;
	private Texture2D _pressedStateTexture;
	private Texture2D _originalTexture;
	
	public string nameID = string.Empty;
	/// <summary>
	/// Relative to the element's own x and y.
	/// </summary>
	public Rect clickableArea;

	public bool isTappable = true;
	public bool autoDisposeTextures = true;
	/// <summary>
	/// The renderer copies this into its isMouseOver result when the pointer hits this element.
	/// </summary>
	public bool toggleMouseOver = true;
	
	public Material material;
	/// <summary>
	/// A group is drawn inside GUI.BeginGroup of groupWidth by groupHeight. Its children are
	/// clipped to that rect and are not hit-tested while the pointer is outside it.
	/// </summary>
	public bool isGroup = false;
	public float groupWidth;
	public float groupHeight;

	public Vector2 originalPosition = Vector2.zero;
	/// <summary>
	/// x and y are relative to the parent. Changing x, y, width or height directly does not mark
	/// the cached extents dirty.
	/// </summary>
	public float x, y, width, height;
	
	/// <summary>
	/// Cached extents of this element and its whole subtree, in the same coordinate space as x and
	/// y.
	/// </summary>
	private float _minX, _minY; 
	private float _maxX, _maxY; 
	private float _maxWidth;
	private float _maxHeight;
	
	/// <summary>
	/// Text that is centered causes the texture objects to not be on integer coordinates.
	/// This causes blurring.
	/// As UV are stored in floats, a lot of precision is lost over a little while. Just keep an eye on that.
	/// The solution, textToTextureSize, is to just make the texture object a tiny bit bigger than it would normally be.
	/// </summary>
	public Vector2 textToTextureSize = Vector2.zero;
	
	public float rotation;
	public bool isButton;
	public bool isPressed;
	public bool visible = true;
	public bool isDisposed;
	/// <summary>
	/// Starts true so that the first read of an extent computes it.
	/// </summary>
	private bool childrenDirty = true;

	public Vector2 scale = Vector2.one;
	public ScaleMode scaleMode;

	private float _localAlpha = 1.0f;
	/// <summary>
	/// Product of all ancestors' local alphas, pushed down by UpdateChildRecursiveAlphas.
	/// </summary>
	private float _recursiveParentAlpha = 1.0f;
	private Color _color = Color.white;
	
	/// <summary>
	/// Frame number of the last time the renderer found the pointer inside clickableArea.
	/// </summary>
	public int currentMouseDownFrameNumber = 0;
	
	/// <summary>
	/// Offsets from the element's top-left corner; the renderer adds the absolute position.
	/// </summary>
	public Vector2 rotationPivot;
	public Vector2 scalingPivot;
	
	public Element2D()
	{
	}

	public static Rect rectZero = new Rect();
	
	public void InitElement2D()
	{
		InitElement2D(Vector2.zero,null);
	}

	/// <summary>
	/// Takes its size from the texture, with zero size when there is none. It puts both pivots at
	/// the centre and makes the whole size clickable, so a 64x32 texture gives pivots (32,16) and a
	/// clickable area of (0,0,64,32).
	/// </summary>
	public void InitElement2D(Vector2 position, Texture2D bkgTexure = null)
	{
		
		//ASSUME TEXTURE IS POT
		if (bkgTexure == null)
		{
			width = 0;
			height = 0;
		}
		else
		{
			width = bkgTexure.width;
			height = bkgTexure.height;
		}
		
		x = position.x;
		y = position.y;

		originalPosition = position;
		
		this.texture = bkgTexure;
		// Both slots hold the same texture, so neither setter destroys it while the other still
		// refers to it.
		this.originalTexture = bkgTexure;
		
		rotationPivot = scalingPivot = new Vector2(width / 2, height / 2);
        
		clickableArea = new Rect(0, 0, width, height);
		setChildrenDirty();
	}
	
	public override string ToString()
	{
		return this.GetType().FullName + " [" + nameID + "] x: " + x + ", y: " + y + ", w: " + width + ", h: " + height;
	}
	
	/// <summary>
	/// Walks up to the root, so every ancestor's cached extents are recomputed on the next read.
	/// </summary>
	private void setChildrenDirty()
	{
		childrenDirty = true;
		if (parent != null)
		{
			parent.setChildrenDirty();
		}
	}
	
	public Texture2D texture
	{
		get
		{
			return _texture;
		}
		set
		{	
			// Only a texture being replaced by a different one, and held by neither the original
			// nor the pressed slot, is destroyed. Pressed and unpressed swaps therefore never
			// destroy what they swap to.
			if (autoDisposeTextures && _texture != value && _texture != null && _texture != _originalTexture && _texture != _pressedStateTexture)
			{
				GRPCore.Instance.textureUtility.TryDestroySafely(ref _texture, false);
			}
			_texture = value;
			setChildrenDirty();
		}
	}

	public Texture2D pressedStateTexture
	{
		get
		{
			return _pressedStateTexture;
		}
		set
		{
			if (autoDisposeTextures && _pressedStateTexture != value && _pressedStateTexture != null)
			{
				GRPCore.Instance.textureUtility.TryDestroySafely(ref _pressedStateTexture, false);
			}
			_pressedStateTexture = value;
		}
	}

	public Texture2D originalTexture
	{
		get
		{
			return _originalTexture;
		}
		set
		{
			// Not destroyed while it is still the current texture.
			if (autoDisposeTextures && _originalTexture != value && _originalTexture != null && _originalTexture != texture)
			{
				GRPCore.Instance.textureUtility.TryDestroySafely(ref _originalTexture, false);
			}
			_originalTexture = value;
		}
	}
	
	public float alpha
	{
		get
		{
			return _localAlpha;
		}
		set
		{
			// Does nothing when the element is disposed or the value is unchanged.
			if (isDisposed || _localAlpha == value)
			{
				return;
			}
			_localAlpha = value;
			UpdateChildRecursiveAlphas();
		}
	}
	
	public float recursiveParentAlpha
	{
		get
		{
			return _recursiveParentAlpha;
		}
		set
		{
			// Has no equality check, so each assignment re-propagates through the whole subtree.
			_recursiveParentAlpha = value;
			UpdateChildRecursiveAlphas();
		}
	}
	
	private void UpdateChildRecursiveAlphas()
	{
		if (children != null)
		{
			// For example, local 0.5 under a parent product of 0.8 gives children 0.4.
			float newRecursiveParentAlphaValue = _localAlpha * _recursiveParentAlpha;
			foreach (Element2D child in children)
			{
				child.recursiveParentAlpha = newRecursiveParentAlphaValue;
			}
		}
	}

	public void removeChild(Element2D child, bool disposeChild = false)
	{
		if (isDisposed || child == null)
		{
			return;
		}
		
		// The child is disposed before removal; the child's parent field and inherited alpha are
		// left as they are.
		if (disposeChild)
		{
			child.Dispose();
		}
		children.Remove(child);
		setChildrenDirty();
	}

	public void addChild(Element2D child)
	{
		if (child == null || child.isDisposed)
		{
			return;
		}
		if (isDisposed)
		{
			return;
		}
		child.parent = this;
		// The child takes the current alpha product at once, so it draws with the right alpha
		// before any later alpha change.
		child.recursiveParentAlpha = _localAlpha * _recursiveParentAlpha;
		children.Add(child);
		
		setChildrenDirty();
	}
	
	/// <summary>
	/// Puts the child first, and the renderer draws children in list order, so this child is drawn
	/// before its siblings.
	/// </summary>
	public void addChildAt0(Element2D child)
	{
		if (child == null || child.isDisposed)
		{
			return;
		}
		if (isDisposed)
		{
			return;
		}
		
		child.parent = this;
		child.recursiveParentAlpha = _localAlpha * _recursiveParentAlpha;
		
		if (children.Count > 0)
		{
			// Shifts every entry right by one. [A,B] becomes [A,B,B], then [A,A,B], and then C is
			// written at index 0, giving [C,A,B].
			children.Add(children[children.Count - 1]);
			int i = children.Count - 1;
			while(--i > -1)
			{
				children[i + 1] = children[i];
			}
			children[0] = child;
		}
		else
		{
			children.Add(child);
		}
		
		setChildrenDirty();
	}

	/// <summary>
	/// This and the other extent getters recompute through updateMaxSizes only when dirty.
	/// </summary>
	public float maxX
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _maxX;
		}
	}
	
	public float maxY
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _maxY;
		}
	}

	public float minX
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _minX;
		}
	}

	public float minY
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _minY;
		}
	}

	public float maxWidth
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _maxWidth;
		}
	}
    
	public float maxHeight
	{
		get
		{
			if (childrenDirty)
			{
				updateMaxSizes();
			}
			return _maxHeight;
		}
	}
	
	/// <summary>
	/// Disposes each child, including its subtree, and then empties the list.
	/// </summary>
	public void removeAllChildren(bool unloadAllResources = false)
	{
		if (children != null)
		{
			foreach (Element2D element2D in children)
			{
				if (element2D != null)
				{
					element2D.Dispose(unloadAllResources);					
				}
			}
			children.Clear();
		}
	}
	
	/// <summary>
	/// Depth-first pre-order list of all descendants, not including this element. It needs a
	/// non-null children list, so it cannot be used on a disposed element.
	/// </summary>
	public List<Element2D> getAllChildren()
	{
		List<Element2D> allChildren = new List<Element2D>();
		foreach (Element2D child in children)
		{
			allChildren.Add(child);
			List<Element2D> newList = child.getAllChildren();
			foreach (Element2D element2D in newList)
			{
				allChildren.Add(element2D);
			}
		}
		return allChildren;
	}
	
	/// <summary>
	/// Checks this element first, then the direct children front to back, then each child's subtree
	/// from last to first. A direct child is therefore found before any deeper match.
	/// </summary>
	public Element2D getObjectByname(string name)
	{
		if (isDisposed)
		{
			return null;
		}
		if (nameID == name)
		{
			return this;
		}
		Element2D button = children.Find(item => item.nameID == name);
		if (button != null)
		{
			return button;
		}
		int i = children.Count;
		while(--i > -1)
		{
			button = children[i].getObjectByname(name);
			if (button != null)
			{
				return button;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks only at direct children, not at deeper descendants.
	/// </summary>
	public bool contains(Element2D child)
	{
		Element2D element = children.Find(item => item == child);
		return element != null;
	}
	
	/// <summary>
	/// Clearing texture first lets a texture shared with the pressed or original slot be handled by
	/// those slots' setters.
	/// </summary>
	public virtual void Dispose(bool unloadAllResources = false)
	{
		if (children != null)
		{
			removeAllChildren(unloadAllResources);
		}
		
		this.texture = null;
		this.pressedStateTexture = null;
		this.originalTexture = null;
		
		parent = null;
		children = null;
		isDisposed = true;
	}
	
	public void updateSize(bool adjustClickableArea = false)
	{
		if (texture != null)
		{
			width = texture.width;
			height = texture.height;
			if (adjustClickableArea)
			{
				clickableArea = new Rect(0, 0, texture.width, texture.height);
			}
		}
	}

	/// <summary>
	/// Passing null makes the element stop being a button.
	/// </summary>
	public void SetIsButton(Texture2D t)
	{
		pressedStateTexture = t;
		this.isButton = pressedStateTexture != null ? true : false;
	}

	/// <summary>
	/// Only recurses when this element is a button, so non-button children block the pressed look
	/// for their subtrees.
	/// </summary>
	public virtual void AppearPressed()
	{
		if (isButton)
		{
			if (pressedStateTexture != null)
			{
				texture = pressedStateTexture;
			}
            

			if (children != null && children.Count > 0)
			{
				for (int i = 0; i < children.Count; i++)
				{
					children[i].AppearPressed();
				}
			}
		}
	}

	public void AppearUnpressed()
	{
		if (isButton)
		{
			// Restores originalTexture even when no pressed texture was ever shown.
			texture = originalTexture;

			if (children != null && children.Count > 0)
			{
				for (int i = 0; i < children.Count; i++)
				{
					children[i].AppearUnpressed();
				}
			}
		}
	}

	/// <summary>
	/// Starts from this element's own rect and widens it by every descendant. For x=10 and width 20
	/// with a child at x=-5 and width 50, this gives minX 5, maxX 55 and maxWidth 50.
	/// </summary>
	public void updateMaxSizes(bool adjustClickableArea = false)
	{
		_minX = x;
		_minY = y;
		_maxX = x + width;
		_maxY = y + height;
		recalcTotalSizesRecursive(this, ref _minX, ref _minY, ref _maxX, ref _maxY, x, y);
		_maxWidth = _maxX - _minX;
		_maxHeight = _maxY - _minY;
		childrenDirty = false;
		
		if (adjustClickableArea)
		{
			clickableArea = new Rect(0, 0, _maxWidth, _maxHeight);
		}
	}
	
	/// <summary>
	/// Child positions accumulate their ancestors' offsets. Invisible children are still counted,
	/// and disposed subtrees are skipped.
	/// </summary>
	private void recalcTotalSizesRecursive(Element2D element, ref float xMin, ref float yMin, ref float xMax, ref float yMax, float recursiveX, float recursiveY)
	{
		if (element == null || element.isDisposed)
		{
			return;
		}
		if (element.children == null || element.children.Count == 0)
		{
			return;
		}
		
		int d = element.children.Count;
		while (--d > -1)
		{
			Element2D child = element.children[d];
			float currentChildXPosition = recursiveX + child.x;
			float currentChildYPosition = recursiveY + child.y;
			xMin = Math.Min(xMin, currentChildXPosition);
			yMin = Math.Min(yMin, currentChildYPosition);
			xMax = Math.Max(xMax, currentChildXPosition + child.width);
			yMax = Math.Max(yMax, currentChildYPosition + child.height);
			recalcTotalSizesRecursive(child, ref xMin, ref yMin, ref xMax, ref yMax, currentChildXPosition, currentChildYPosition);
		}
	}
	
	/// <summary>
	/// Called before rendering.
	/// </summary>
	public virtual void Update()
	{
	}
	
	public virtual void DrawGUI(float posX, float posY, float alpha)
	{
		if (texture != null)
		{
			Rect rect = new Rect(posX, posY, width, height);
			if (material != null)
			{
				// Alpha reaches the shader only through its _Alpha property.
				material.SetFloat("_Alpha", alpha);
				Graphics.DrawTexture(rect, texture, material);
			}
			else
			{
				if (alpha != 1f)
				{
					GUI.color = new Color(1, 1, 1, alpha);
				}

				GUI.DrawTexture(rect, texture, scaleMode);
				
				if (alpha != 1f)
				{
					GUI.color = Color.white;
				}
			}
		}
	}
	
	/// <summary>
	/// True only in the same frame in which the renderer hit-tested this element under the pointer.
	/// </summary>
	public bool IsMouseOverCurrently()
	{
		return this.currentMouseDownFrameNumber == Time.frameCount;
	}

	public void SetMaterialRecursive(Material material)
	{
		if (isDisposed)
		{
			return;
		}
		this.material = material;
		if (children != null)
		{
			int i = children.Count;
			while(--i > -1)
			{
				children[i].SetMaterialRecursive(material);
			}
		}
	}

	internal void EnlargeClickableArea(int extraX, int extraY)
	{
		// Integer division shifts by half of the extra, rounded down. With extraX 5 the area moves
		// left by 2 and grows by 5, so the right edge gains 3.
		this.clickableArea = new Rect(clickableArea.x-extraX/2, clickableArea.y-extraY/2, clickableArea.width+extraX, clickableArea.height+extraY);
	}
}
