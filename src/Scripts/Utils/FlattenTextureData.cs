/*
 * Holds one item to draw at pixel position x, y. The item is either a texture with its size and
 * alpha, or a text label with font, size, colour, alignment and wrap settings. Each constructor
 * fills one kind, and the other kind's fields keep their defaults.
 */
using UnityEngine;

public class FlattenTextureData {

	public int labelWordWrapWidth = -1;

	public int x;
	public int y;
	public float alpha;

	public string labelText;
	public LCFont labelFont;
	public LCFontSize labelFontSize;
	public FontStyle labelFontStyle;
	public Color labelColor;
	public TextAnchor labelAlignment;
	public bool labelCenterAlign;

	public bool hasTexture;
	public Texture2D texture;
	public string textureName;

	public int alignmentWidth;
	public int alignmentHeight;

	public int textureWidth;
	public int textureHeight;

	public bool needsToRenderText;

	public FlattenTextureData (int x, int y, Texture2D texture, float alpha = 1f) 
	{
		this.x = x;
		this.y = y;


		// default values for additional arguments
		this.labelText = null;
		this.labelFont = LCFont.Verdana;
		this.labelFontSize = LCFontSize._16;
		this.labelFontStyle = FontStyle.Normal;
		this.labelColor = Color.white;
		this.labelAlignment = TextAnchor.UpperLeft;

		// The assignment inside the condition records whether a texture was passed. With null,
		// hasTexture stays false, and alpha and the size fields stay 0, so alpha is 0 rather than
		// the argument.
		if (this.hasTexture = texture != null) 
		{
			this.texture = texture;
			this.textureName = texture.name;
			alignmentWidth = textureWidth = texture.width;
			alignmentHeight = textureHeight = texture.height;
			this.alpha = alpha;
		}
	}

	public FlattenTextureData (int x, int y, string text, Color color, LCFont font = LCFont.Verdana, 
		LCFontSize size = LCFontSize._16, TextAnchor alignment = TextAnchor.UpperLeft, int wordWrapWidth = -1, bool centerAlign = false) 
	{
		this.x = x;
		this.y = y;

		this.labelText = text;
		this.labelFont = font;
		this.labelFontSize = size;
		this.labelFontStyle = FontStyle.Normal;
		this.labelColor = color; 
		this.labelAlignment = alignment;
		this.labelWordWrapWidth = wordWrapWidth;
		this.labelCenterAlign = centerAlign;
		this.needsToRenderText = true;
		// set to null so this is considered a text alignment and not an image
		this.texture = null;
		// Text entries also report hasTexture true. They are told apart from images by a null
		// texture and needsToRenderText, and their alignment and texture sizes stay 0.
		this.hasTexture = true;
		this.alpha = 1;
		this.textureName = string.Empty;
	}
}
