using System;
using UnityEngine;

/// <summary>
/// Customized text element with fontsettings. These settings are used when a new texture is generated.
/// </summary>
public struct CustomStyle {
	public Color color;
	public LCFontSize fontSize;
	public LCFont font;
	public int wordWrap;
	public bool onlyPOT, noLongerRead;
	public bool centerAlign;

    public CustomStyle (Color color, LCFontSize fontSize, LCFont font, int wordWrapWidth, bool onlyPOT, bool makeNoLongerReadable, bool centerAlign) {
		this.color = color;
		this.fontSize = fontSize;
		this.font = font;
		wordWrap = wordWrapWidth;
		this.onlyPOT = onlyPOT;
		noLongerRead = makeNoLongerReadable;
		this.centerAlign = centerAlign;
	}
};

/// <summary>
/// Used to link a text field inside an InputTextContainer to a text element.
/// Linking a text field with a text field enables a designer to edit the text on the fly and update the UI.
/// </summary>
public class TextElementLinkedWithInputField : Element2D {
	
	InputTextElement textField;
	StringReturner callback;
	Texture2D textTexture;
	string oldTextNotModified;
	CustomStyle style;
	
	public TextElementLinkedWithInputField (Vector2 position, InputTextElement linkedTextField, StringReturner callback, Color color, LCFontSize fontSize = LCFontSize._24, LCFont font = LCFont.Noa, int wordWrapWidth = -1, bool onlyPOT = true, bool makeNoLongerReadable = true, bool centerAlign = false) {
		textField = linkedTextField;
		style = new CustomStyle(color, fontSize, font, wordWrapWidth, onlyPOT, makeNoLongerReadable, centerAlign);
		this.callback = callback;
		
		Texture2D tempTexture = null;
		if (textField!=null) {
			string format = textField.text;
			oldTextNotModified = format;
			if (callback!=null) format = callback(format);
			tempTexture = GRPCore.Instance.textureUtility.TextToTexture2D(format, style.color, style.fontSize, style.font, style.wordWrap, style.onlyPOT, style.noLongerRead, style.centerAlign);
		}
		
		if (DebugMaster.LOGS_LEVEL >= 2 && textField!=null) {
			Debug.LogWarning("Newly created text element linked to: "+textField.uid+" ("+textField.text+")");
		}

		InitElement2D(position, tempTexture);
	}
	
	public override void DrawGUI (float posX, float posY, float alpha) {
       	// Only check when repaint event.
		if (Event.current.type==EventType.Repaint && textField!=null) {
			string format = textField.text;
			if (oldTextNotModified!=format) { // No point in regenerating a texture if the text hasn't changed...
				oldTextNotModified = format; // copy over
				
				try {
					if (callback!=null) format = callback(format);
					if (GRPCore.Instance.textureUtility!=null) 
						this.texture = GRPCore.Instance.textureUtility.TextToTexture2D(format, style.color, style.fontSize, style.font, style.wordWrap, true, true, style.centerAlign);
					if (texture!=null) {
						width = texture.width;
						height = texture.height;
					}
				} catch (Exception ex) {
					if (DebugMaster.LOGS_LEVEL >= 1) Debug.LogError(ex.Message+ex.StackTrace);
				}
			}
		}
		base.DrawGUI(posX, posY, alpha);
	}
	
	public override void Dispose(bool unloadAllResources = false) {
		if (isDisposed) return;
		base.Dispose(unloadAllResources);
	}
	
	
}
