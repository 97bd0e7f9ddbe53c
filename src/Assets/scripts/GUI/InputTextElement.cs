/*
 * Shows text as a GUI label inside a fixed rectangle and edits it through the device's on-screen
 * keyboard. DrawGUI opens the keyboard, seeded with the current text, on a mouse-down inside the
 * rectangle while no keyboard is visible, and on every later draw copies the keyboard's text back;
 * CloseInput and Dispose deactivate and release that keyboard.
 */
using UnityEngine;

public class InputTextElement : Element2D {

	public bool enabled=true;
	
	GUIStyle myStyle;
	
	string inputText = string.Empty;
	private int maxCharLength=0;
	
	private int maskingWidth, maskingHeight;
	public string uid;

    TouchScreenKeyboard keyboard;

    
	
	public InputTextElement(GUIStyle style,int maxWidth,int maxHeight, int maxChars, string initialText="")
	{
		enabled=true;
		inputText=initialText;
		myStyle=style;
		maxCharLength=maxChars;
		
		maskingHeight=maxHeight;
		maskingWidth=maxWidth;
		
		// The resulting name is given to the control drawn in DrawGUI through
		// GUI.SetNextControlName.
		uid = "text_field_"+Random.Range (0, 100);
		if(DebugMaster.LOGS_LEVEL>=2)
			Debug.LogWarning ("Newly created: " + uid + ". With content: " + inputText);
		InitElement2D (Vector2.zero,null);
	}
	
	
	public override void DrawGUI(float posX, float posY, float alpha)
	{
		// GUI.enabled is global GUI state, so it is saved here and restored at the end to keep
		// controls drawn after this one unaffected.
		bool previousState=GUI.enabled;
		GUI.enabled=enabled;

		GUI.SetNextControlName(uid);
		Rect maskingRect = new Rect (posX, posY, maskingWidth, maskingHeight);
		GUI.Label(maskingRect, inputText, myStyle);
        if (maskingRect.Contains(Event.current.mousePosition) && !TouchScreenKeyboard.visible && Event.current.type==EventType.MouseDown)
        {
            keyboard = TouchScreenKeyboard.Open(inputText);
        }


        if (keyboard != null)
            inputText = keyboard.text;
		GUI.enabled=previousState;
	}
	
	public void CloseInput()
    {
        if (keyboard != null)
        {
            keyboard.active = false;
            keyboard = null;
        }
	}

	public string text
	{
		get{return inputText;}
	}

	public override void Dispose(bool unloadAllResources=false)
	{
		// Repeat calls return early; the keyboard is closed before the base class disposes.
		if(isDisposed)
			return;
		
		myStyle=null;
		inputText=string.Empty;
		uid=string.Empty;
		enabled=false;
		
		CloseInput();
		base.Dispose(unloadAllResources);
	}

}
