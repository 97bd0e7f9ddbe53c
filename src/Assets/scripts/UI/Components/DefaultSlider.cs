/*
 * Builds a horizontal slider from Element2D children: a background, a line container holding the
 * track image and a draggable knob, and, when toggles are given, a row of toggle buttons (or just
 * a minus/plus pair) with a text label. Input reaches it in two ways: handleClick, which receives
 * clicked element nameIDs from the host, and the FingerGestureManager drag handler, which is
 * registered only when sliding is enabled. Dragging moves the knob directly. Releasing the drag or
 * clicking the line calls findNearestToggle to snap the knob, and setToggleValue jumps straight to
 * an index. Snapping only sets the target xLoc, and OnUpdate eases the knob toward it, so the host
 * must call OnUpdate every frame. Each snap redraws the button and label textures and raises
 * OnValueChanged with a 0–1 value whenever that value differs from the last one sent.
 */
using System;
using UnityEngine;

public class DefaultSlider : Element2D
{
	/// <summary>
	/// The knob is a child of lineElement, so its x is relative to the line and is kept between 0
	/// and lineElement.width minus the knob width.
	/// </summary>
	private Element2D sliderElement;
	private Element2D lineElement;
    private Element2D sliderBg;
	/// <summary>
	/// Set when handleClick sees the knob pressed; drag deltas move the knob only while this is
	/// true, and drag end clears it.
	/// </summary>
	private bool isSliding;
	/// <summary>
	/// Number of snap positions; it stays 0 when createSlider gets fewer than 2, which makes
	/// fireDelegate report the raw knob position instead of a snapped one.
	/// </summary>
	private int toggles;
	private Element2D[] buttons;
    private Element2D backgroundElement;
    private Element2D textHolder;
    /// <summary>
    /// Index 0 is the normal button texture and index 1 the selected one; the array has a second
    /// entry only when a selected texture was supplied.
    /// </summary>
    private Texture2D[] states;
    /// <summary>
    /// Slot 0 holds the static label and slots 1..toggles hold one text per toggle, so toggle i
    /// reads slot i + 1.
    /// </summary>
    private string[]  toggleTexts;
	/// <summary>
	/// Target x that OnUpdate eases the knob toward.
	/// </summary>
	private float xLoc;

    /// <summary>
    /// Turns on easing in OnUpdate; drag movement clears it so the easing does not pull against the
    /// finger.
    /// </summary>
    private bool startMoving;
    private bool canSlide;

	private int currentSnapValue = 0;
    private float currentValue = 0;
    /// <summary>
    /// Starts at -1, outside the 0–1 range, so the first value computed is sent.
    /// </summary>
    private float lastSendedValue = -1f;

    /// <summary>
    /// Starts at int.MinValue so the first setToggleValue call never matches it and always runs.
    /// </summary>
    private int currentToggleIdx = int.MinValue;

    private bool _onlyPlusAndMinus;
	public delegate void SliderValueChanged(float newValue);
    public event SliderValueChanged OnValueChanged;

    public DefaultSlider()
    {
    }
    /// <summary>
    /// Must run before the other members, because it creates every element they use;
    /// numberOfToggles below 2 only logs a warning and leaves toggles unchanged.
    /// </summary>
    public void createSlider(Texture2D background, Texture2D line, Texture2D slider, bool enableSliding,
						             int numberOfToggles = 0, Texture2D toggleButton = null, Texture2D toggleSelected = null,
						             bool onlyPlusAndMinus = false)
    {
    	if (numberOfToggles > 1)
    	{
    		toggles = numberOfToggles;
    	}
    	else
    	{
    		if (DebugMaster.LOGS_LEVEL >= 2)
    			Debug.LogWarning("Cannot create defaultslider with less then 2 toggles");
    	}

        _onlyPlusAndMinus = onlyPlusAndMinus;
        
        backgroundElement = new Element2D();
        backgroundElement.InitElement2D(new Vector2(0, 0), background);
        // Initializes this element itself without a texture; its size is then copied from the
        // background image.
        InitElement2D(Vector2.zero, null);
        addChild(backgroundElement);
        width = background.width;
        height = background.height;

        lineElement = new Element2D();
        // Centres the line container on the background, using the line texture's size.
        lineElement.InitElement2D(new Vector2(background.width / 2 - line.width / 2, background.height / 2 - line.height / 2), null);
        // The random suffix makes the name differ between instances, and handleClick matches
        // clicks against it.
        lineElement.nameID = "lineElement_" + UnityEngine.Random.Range(0f,1f);
        addChild(lineElement);

        sliderBg = new Element2D();
    sliderBg.InitElement2D(new Vector2(0, 0), line);
    // The container takes the size of the track image, so every position computed against
    // lineElement.width spans the full track.
    lineElement.width = sliderBg.width;
        lineElement.height = sliderBg.height;
        lineElement.addChild(sliderBg);

        sliderElement = new Element2D();
        // The knob starts centred on the track, both horizontally and vertically.
        sliderElement.InitElement2D(new Vector2(line.width / 2 - slider.width / 2, 0 + line.height / 2 - slider.height / 2), slider);
        sliderElement.nameID = "sliderElement_" + UnityEngine.Random.Range(0f,1f);
        lineElement.addChild(sliderElement);
        canSlide = enableSliding;


    	if (toggles > 1 && toggleButton != null)
    	{
            if (toggleSelected != null)
            {
                states = new Texture2D[2];
                states[0] = toggleButton;
                states[1] = toggleSelected;
            }
            else
            {
                states = new Texture2D[1];
                states[0] = toggleButton;
            }
	    

    		float xDiff = (lineElement.width - toggleButton.width * toggles) / toggles;

            if (onlyPlusAndMinus)
            {
                buttons = new Element2D[2];

                for (int i = 0; i < 2; i++)
                {
                    Element2D toggle = new Element2D();
                    // In plus/minus mode only two buttons exist, one at the left edge and one
                    // flush with the right edge, 5 px below the line.
                    toggle.InitElement2D(new Vector2(i * (lineElement.width - toggleButton.width), lineElement.height + 5),
                        toggleButton);
                    toggle.nameID = "button_" + i + "_" + UnityEngine.Random.Range(0f, 1f);
                    buttons[i] = toggle;
                    lineElement.addChild(toggle);
                }
            }
            else
            {
                buttons = new Element2D[toggles];

                for (int i = 0; i < toggles; i ++)
                {
                    Element2D toggle = new Element2D();
                    toggle.InitElement2D(new Vector2(i * (xDiff + toggleButton.width), lineElement.height + 5), toggleButton);
                    toggle.nameID = "button_" + i + "_" + UnityEngine.Random.Range(0f, 1f);
                    buttons[i] = toggle;
                    lineElement.addChild(toggle);
                }
            }

            // Left empty here; updateToggleText gives it the rendered label texture.
            textHolder = new Element2D();
            lineElement.addChild(textHolder);
        }
            

        if (canSlide)
        {
            // The drag handler is attached only for sliding sliders; Dispose detaches it.
            FingerGestureManager.Instance.OnDrag += OnDrag;
        }

    }

    public override void Dispose(bool unloadAllResources = false)
    {
        base.Dispose(unloadAllResources);
        // Detaches the handler so the gesture manager no longer calls into a disposed slider.
        FingerGestureManager.Instance.OnDrag -= OnDrag;
    }

    public void backgroundSliderOffset(Vector2 offset)
    {
        backgroundElement.x += offset.x;
        backgroundElement.y += offset.y;
    }

    /// <summary>
    /// Assign text to each toggle states. First parameter is the text related to the entire slider. (Ex Quality : LOW)
    /// Quality is first parameter and LOW is second 
    /// </summary>
    /// <param name="staticText">Static text added in front of other texts</param>
    /// <param name="dynamicText">Toggle text which changes when slider is used</param>
    public void setToggleText(string staticText, params string[] dynamicText)
    {
        // Reads toggles, so it must be called after createSlider; extra texts are ignored, and too
        // few leave any earlier texts in place.
        if (dynamicText.Length >= toggles)
        {
            toggleTexts = new string[toggles + 1];
            toggleTexts[0] = staticText;

            for (int i = 0; i < toggles; i++)
            {
                toggleTexts[i + 1] = dynamicText[i];
            }
        }
        else
        {
            if (DebugMaster.LOGS_LEVEL >= 2)
                Debug.LogWarning("DefaultSlider.setToggleText: Not enough texts added for the toggle states");
        }
        
    }
    /// <summary>
    /// Sets the slider value depending on the toggle that "should" be pressed. (starts with index 0)
    /// Ex with three toggles. setToggleValue(0); To set all the way to the left (first) toggle position be it.
    /// </summary>
    /// <param name="toggleIndex"></param>
	public void setToggleValue(int toggleIndex)
	{
        // A repeated index does nothing; an out-of-range index changes nothing but is still stored
        // as currentToggleIdx.
        if (currentToggleIdx != toggleIndex)
        {
            if (toggleIndex >= 0 && toggleIndex < toggles)
            {
                startMoving = true;

                xLoc = (lineElement.width - sliderElement.width) / (toggles - 1) * toggleIndex;

                currentSnapValue = toggleIndex;

                if (states != null && (states.Length > 1) && !_onlyPlusAndMinus)
                {
                    for (int i = 0; i < toggles; i++)
                    {
                        buttons[i].texture = states[0];
                    }

                    buttons[toggleIndex].texture = states[1];
                }

                updateToggleText(toggleIndex);
                // Runs after xLoc is set, because in toggle mode the reported value is computed
                // from xLoc.
                fireDelegate();
            }
            currentToggleIdx = toggleIndex;
        }
	}

    public void OnUpdate()
    {
		if (startMoving)
		{
            // Lerp factor deltaTime * 5 covers about 8% of the remaining distance per frame at 60
            // fps, so the knob approaches the target ever more slowly, and startMoving stays set.
            sliderElement.x = Mathf.Lerp(sliderElement.x, xLoc, Time.deltaTime * 5);
		}
    }

    /// <summary>
    /// Checks the knob, the line and the buttons separately against the clicked name; the line
    /// check runs even when sliding is disabled.
    /// </summary>
    public void handleClick(string elementName)
    {
        if (canSlide && elementName == sliderElement.nameID)
        {
            if (toggles != 0)
            {
                startMoving = false;
            }
            isSliding = true;
        }

        if(elementName == lineElement.nameID)
        {
            // Centres the knob under the pointer, using the mouse x relative to the line's screen
            // x, and then snaps it to the nearest toggle.
            float value = UnityEngine.Input.mousePosition.x - lineElement.screenCoordinates.x;

            sliderElement.x = value - sliderElement.width / 2;

			findNearestToggle();
        }

        for (int i = 0; buttons != null && i < buttons.Length; i++)
        {
            if (elementName == buttons[i].nameID)
            {
                // In normal mode button i selects toggle i; in plus/minus mode button 0 steps down
                // and button 1 steps up from currentSnapValue, and setToggleValue rejects steps
                // past either end.
                if (!_onlyPlusAndMinus)
                {
                    setToggleValue(i);
                    break;
                }
                else
                {
                    if (i == 0)
                    {
                        setToggleValue(currentSnapValue - 1);
                    }
                    else
                    {
                        setToggleValue(currentSnapValue + 1);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Needs at least the static text and one toggle text. It renders "static: dynamic" into a
    /// background-sized texture placed under the first button, then rebuilds each button texture
    /// from a state background plus its text.
    /// </summary>
    private void updateToggleText(int index)
    {
        if (toggleTexts != null && toggleTexts.Length > 1)
        {
        	FlattenTextureData[] flattenData = new FlattenTextureData[1];
			FlattenTextureData data = new FlattenTextureData(0, 0, toggleTexts[0] + ": " + toggleTexts[index + 1], Color.white, LCFont.Noa, LCFontSize._18, TextAnchor.UpperLeft, -1, false);
			flattenData[0] = data;

        	Texture2D tex = GRPCore.Instance.textureUtility.FlattenTexture((int)backgroundElement.width, (int)backgroundElement.height, flattenData, true);

            if(buttons != null && buttons.Length > 0)
            {
                textHolder.InitElement2D(new Vector2(buttons[0].x + 5, buttons[0].y + buttons[0].height + 2), tex);

                string[] toggleStrings;

                if(_onlyPlusAndMinus)
                {
                    toggleStrings = new string[2];
                    toggleStrings[0] = "-";
                    toggleStrings[1] = "+";
                }
                else
                {
                    // One string per toggle, matching the number of buttons in normal mode.
                    toggleStrings = new string[toggleTexts.Length - 1];

                    for (int i = 0; i < toggleStrings.Length; i++)
                    {
                        toggleStrings[i] = toggleTexts[i + 1];
                    }
                }
                

                if (states != null && states.Length > 0)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        FlattenTextureData[] toggleFlattenData = new FlattenTextureData[2];
                        FlattenTextureData text;
                        FlattenTextureData bg;

                        LCFontSize currentFontSize = LCFontSize._18;

                        if(_onlyPlusAndMinus)
                        {
                            currentFontSize = LCFontSize._32;
                        }

                        // The measured label size is used to position the text inside the button.
                        Vector2 txtLabelSize = GRPCore.Instance.textureUtility.CalcLabelSize(toggleStrings[i], currentFontSize, LCFont.Noa);

                        // Only the selected button gets the selected background and orange text;
                        // in plus/minus mode no button is highlighted.
                        if (i == index && !_onlyPlusAndMinus)
                        {
                            text = new FlattenTextureData(0, 0, toggleStrings[i], ColorHelper.HexToColor("#e47221"), LCFont.Noa, currentFontSize, TextAnchor.UpperLeft, -1, false);
                            bg = new FlattenTextureData(0, 0, states[1], 1f);
                        }
                        else
                        {
                            text = new FlattenTextureData(0, 0, toggleStrings[i], Color.white, LCFont.Noa, currentFontSize, TextAnchor.UpperLeft, -1, false);
                            bg = new FlattenTextureData(0, 0, states[0], 1f);
                        }

                        toggleFlattenData[0] = bg;
                        toggleFlattenData[1] = text;

                        text.x = Mathf.RoundToInt(states[0].width / 2 - txtLabelSize.x / 2f);
                        text.y = Mathf.RoundToInt(states[0].height / 2 - txtLabelSize.y / 2f);

                        Texture2D toggleText = GRPCore.Instance.textureUtility.FlattenTexture(states[0].width, states[0].height, toggleFlattenData, true);
                        buttons[i].texture = toggleText;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Updated phases move the knob and Ended snaps it; all other phases are ignored.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Updated:
                var move = gesture.DeltaMove;
                onDragMove(move);
                break;
            case ContinuousGesturePhase.Ended:
                onDragEnd();
                break;
        }
    }

    private void onDragMove(Vector2 delta)
    {
        if (isSliding)
        {
            startMoving = false;

            sliderElement.x += delta.x;
            // Keeps the knob's left edge within 0..lineWidth - knobWidth so it never leaves the
            // track.
            sliderElement.x = Mathf.Clamp(sliderElement.x, 0, lineElement.width - sliderElement.width);
        }
    }

    private void onDragEnd()
    {
        if (isSliding)
        {
            isSliding = false;
            findNearestToggle();
        }
    }

    /// <summary>
    /// Scans every snap point, e.g. points 0, 140 and 280 with the knob at 180 give distances 180,
    /// 40 and 100, so it picks 1; ties keep the lower index because of the strict &lt;.
    /// </summary>
    private void findNearestToggle()
    {
        int nearestToggle = 0;

        if (toggles > 1)
        {
        	float nearestDist = lineElement.width;

        	for (int i = 0; i < toggles; i ++)
        	{
        		float point = (lineElement.width - sliderElement.width) / (toggles - 1) * i;

                float val = Mathf.Abs((float)sliderElement.x - (float)point);

        		if (val < nearestDist)
        		{
        			nearestDist = val;
        			nearestToggle = i;
        		}

                // Resets every button to normal inside the loop; the chosen one is highlighted
                // after the loop.
                if (states != null && (states.Length > 1) && !_onlyPlusAndMinus)
                {
                    buttons[i].texture = states[0];
                }
        	}

            startMoving = true;

            xLoc = (lineElement.width - sliderElement.width) / (toggles - 1) * nearestToggle;

            currentSnapValue = nearestToggle;
            currentToggleIdx = nearestToggle;
            if (states != null && (states.Length > 1) && !_onlyPlusAndMinus)
            {
                buttons[nearestToggle].texture = states[1];
            }
        }

        // With fewer than 2 toggles index 0 is passed, and the knob stays where it was dropped.
        updateToggleText(nearestToggle);
        fireDelegate();
    }

    private void fireDelegate()
    {
        // Toggle mode reports the snapped target rather than the knob's current animated x, e.g.
        // 140 / 280 = 0.5; free mode reports the knob x over the same track length.
        if (toggles != 0)
        {
            currentValue = (float)xLoc / (float)(lineElement.width - sliderElement.width);
        }
        else
        {
            currentValue = (float)sliderElement.x / (float)(lineElement.width - sliderElement.width);
        }

        if (OnValueChanged != null && lastSendedValue != currentValue)
        {
            OnValueChanged(currentValue);
            lastSendedValue = currentValue;
        }
    }

    /// <summary>
    /// Hides the knob, the label and the track and moves every button to y 20; it needs the buttons
    /// and the label holder, which exist only when createSlider built toggles.
    /// </summary>
    public void hideElementsForDubbleButton()
    {
        sliderElement.visible = false;
        textHolder.visible = false;
        sliderBg.visible = false;


        for(int i = 0; i < buttons.Length; i ++)
        {
            buttons[i].y = 20;
        }
    }
}
