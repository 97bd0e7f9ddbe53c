/*
 * Builds a timeline decoration: a poster sprite plus optional sticker sprites, taken from the
 * decoration data of an Objective. The items are built only while the decoration is in view and
 * torn down when it leaves. The isInView setter drives loading and unloading. loadDecoration fills
 * the container, records the poster's base size and resting y, and can add a two-layer history
 * caption. Callers move through animation phases with setAnimStep and call update each frame: step
 * 1 centres the poster and can spin it, step 2 fades the stickers in, and step 3 returns the
 * poster to its timeline place and angle. setScale resizes the poster and stickers together, and
 * setAlpha fades the whole item by view state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TechtreeDecorationItem: Element2D {

    /// <summary>
    /// update compares these strings by value against ANIM_TYPE, and only the rotate type adds
    /// behaviour there.
    /// </summary>
    public static string ANIM_TYPE_ROTATE = "rotate";
    public static string ANIM_TYPE_SLIDE = "slide";
    public static string ANIM_TYPE_SCALE = "scale";
    public static string ANIM_TYPE_NONE = "none";

    /// <summary>
    /// Defaults to none, so step 1 only centres and scales the poster unless the caller picks
    /// rotate.
    /// </summary>
    public string ANIM_TYPE = ANIM_TYPE_NONE;

    /// <summary>
    /// The offsets are added to data.posterposition to place the poster, so a posterposition of
    /// (20, 30) puts the poster at (170, 80).
    /// </summary>
    public float offsetX = 150;
    public float offsetY = 50;
    /// <summary>
    /// Holds the last scale passed to setScale, and step 3 of update scales on top of it.
    /// </summary>
    public float scaleFactor = 1;

    public TechtreeDecorationData data;

    public Objective obj;

    private bool _unlocked = false;

    /// <summary>
    /// The poster size right after loading, at scale 1; setScale multiplies this, not the current
    /// size, so repeated calls don't compound.
    /// </summary>
    public Vector2 originalSize = new Vector2(0,0);


    private bool _forceShow = false;

    private float prevScale = 1.0f;

	public float fadeSpeed = 2.5f;

    private Element2D background;
    private Element2D poster;
    /// <summary>
    /// stickers and stickerSize are parallel lists that setScale reads by the same index.
    /// </summary>
    private List<Element2D> stickers;
    private List<Vector2> stickerSize;
    private List<Vector2> stickerPos;
    private bool _isInView = false;

    private float _relativePosition;

    private Element2D container;

    /// <summary>
    /// Copied from data on load; unlocked posters take this angle, and step 3 eases back to it.
    /// </summary>
    private float targetRotation;

    /// <summary>
    /// This and rotatedToTimeLine latch once their rotation ease has snapped, so later frames just
    /// pin the angle instead of easing again.
    /// </summary>
    private bool rotatedToInitPosition = false;

    private bool rotatedToTimeLine = false;

	private int offsetTextPoster = 10;

	private string buttonName;

	/// <summary>
	/// The poster's y at load, before step 1 recentres it on screen; step 3 eases back to this
	/// value.
	/// </summary>
	private float rememberPosterY;

	/// <summary>
	/// 0 is idle; update acts on 1, 2 and 3, and setAnimStep is the entry point that also runs each
	/// step's setup.
	/// </summary>
	public int animStep = 0;

	private Element2D historyTextHolder;
	private Element2D historyTextHolderBackground;

	/// <summary>
	/// Only stores the objective and its decoration data; nothing is built until loadDecoration.
	/// Every child later gets the same empty nameID.
	/// </summary>
	public TechtreeDecorationItem (Objective obj = null, int identifier = 0){
		InitElement2D(Vector2.zero, null);
        if (obj != null) {
            this.obj = obj;
            data = obj.techtreeDecorationData;
        }
		
		buttonName = string.Empty;
		nameID = buttonName;
	}
	public bool loaded = false;

	/// <summary>
	/// The isInView setter calls this without arguments, so the history caption is only built when
	/// a caller passes true.
	/// </summary>
	public void loadDecoration (bool loadHistoric = false)
	{
		//Add posters
		

        //Container is also here so that all objects resize
        container = new Element2D();
        // Poster and stickers live under one container, so a single Dispose in unloadDecoration
        // frees them all; the caption is added to the item itself.
        container.InitElement2D(Vector2.zero, null);
        container.nameID = buttonName;
        addChild(container);



        Texture2D posterTex = null;
        if (data != null)
        {
            // Without data the poster is created with no texture.
            posterTex = GRPCore.Instance.textureLoader[data.posterKey];
        }

        poster = new Element2D();
        poster.InitElement2D(new Vector2(offsetX, offsetY), posterTex);
        poster.nameID = buttonName;
        container.addChild (poster);

        if (data != null)
        {
            poster.x = data.posterposition.x + offsetX;
            poster.y = data.posterposition.y + offsetY;

            rememberPosterY = poster.y;

            targetRotation = data.rotation;

            //Set the requested rotation if unlocked
            if (_unlocked || _forceShow)
            {
                poster.rotation = targetRotation;
            }

            if (data.stickerKeys != null)
            {
                stickers = new List<Element2D>();
                stickerSize = new List<Vector2>();
                // count advances only for stickers whose texture was found, so it indexes
                // stickerpositions by loaded sticker rather than by key.
                int count = 0;
                foreach (string stickerKey in data.stickerKeys)
                {
                    Texture2D stickerTex = GRPCore.Instance.textureLoader[stickerKey];
                    if (stickerTex != null)
                    {
                        Element2D stickerElem = new Element2D();
                        stickerElem.InitElement2D(Vector2.zero, stickerTex);
                        stickerElem.nameID = buttonName;
                        stickers.Add(stickerElem);

                        // Stickers start hidden and transparent so step 2 can fade them in;
                        // unlocked or forced items show them at once below.
                        stickerElem.visible = false;
                        stickerElem.alpha = 0;

                        if (data.stickerpositions != null)
                        {
                            stickerElem.x = data.stickerpositions[count].x;
                            stickerElem.y = data.stickerpositions[count].y;
                            // The size is recorded at the texture's native scale and becomes the
                            // base that setScale multiplies.
                            Vector2 stickerSiz = new Vector2(stickerElem.width, stickerElem.height);
                            stickerSize.Add(stickerSiz);
                        }

                        count++;

                        container.addChild(stickerElem);

                        if (_unlocked || _forceShow)
                        {
                            stickerElem.visible = true;
                            stickerElem.alpha = 1;
                        }
                    }
                }
            }
        }

        // Captured before setScale runs, so it is the unscaled poster size.
        originalSize.x = poster.width;
        originalSize.y = poster.height;

        // overrideMe is false, so this resizes only when the item is already unlocked.
        setScale(1, false, true);

        loaded = true;

        //Always start from 0 so we can fade in to 1
        alpha = 0;


		//Add history text if available
		if (obj != null && obj.tip_description != null && loadHistoric) {
			makeHistoricText();
		}
	}

	/// <summary>
	/// Builds the caption text keys from the objective's year; two specific objective IDs get their
	/// own key names instead.
	/// </summary>
	private void makeHistoricText()
	{
        if (obj.tip_title != string.Empty && obj.tip_title != string.Empty)
        {
            float spacing = 10;


            // The caption spans the poster plus its left inset on both sides; a poster 300 wide at
            // x 150 gives a width of 600.
            float historyTextWidth = poster.width + poster.x * 2;
            string objName = "Objective" + obj.year;
            if (obj.ID == 19190)
            {
                objName = "Objective1919_1";
            }
            else if (obj.ID == 19191)
            {
                objName = "Objective1919_2";
            }
            string titleStr = objName + "TimelineTitle";
            string textStr = objName + "TimelineDescription";

            string fullText = DictionaryDeserializer.GetText(titleStr) + "\n" + DictionaryDeserializer.GetText(textStr);

            int realWidthT = 0;
            int realHeightT = 0;
            if (!string.IsNullOrEmpty(titleStr) && !string.IsNullOrEmpty(textStr))
            {
                // The text is rendered twice, in white and in black. The black copy is placed at
                // (1, 1) and added first, so it sits one pixel below-right, behind the white text.
                Texture2D historyTextTex = GRPCore.Instance.textureUtility.TextToTexture2D(fullText, out realWidthT, out realHeightT,
                    ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, (int)historyTextWidth, true, true);
                Texture2D historyTextTex2 = GRPCore.Instance.textureUtility.TextToTexture2D(fullText, out realWidthT, out realHeightT,
                    ColorHelper.HexToColor("#000000"), LCFontSize._24, LCFont.Noa, (int)historyTextWidth, true, true);

                historyTextHolder = new Element2D();
                Element2D textElement = new Element2D();
                Element2D textElement2 = new Element2D();

                historyTextHolder.InitElement2D(Vector2.zero, null);
                textElement.InitElement2D(Vector2.zero, historyTextTex);
                textElement2.InitElement2D(new Vector2(1, 1), historyTextTex2);

                historyTextHolder.addChild(textElement2);
                historyTextHolder.addChild(textElement);

                // Narrows the clickable width to the measured text width.
                historyTextHolder.clickableArea = new Rect(historyTextHolder.clickableArea.x, historyTextHolder.clickableArea.y,
                                                           realWidthT, historyTextHolder.clickableArea.height);
                historyTextHolder.x = spacing;
                historyTextHolder.y = spacing;

                this.x = 0;

                historyTextHolder.visible = false;

                addChild(historyTextHolder);

                historyTextHolder.y = spacing;

                // Centres the caption over historyTextWidth, using integer halving of realWidthT.
                // Width 600 and text 400 give x 100; text wider than the span is clamped to 0.
                historyTextHolder.x = historyTextWidth / 2 - realWidthT / 2;
                if (historyTextHolder.x < 0)
                {
                    historyTextHolder.x = 0;
                }


                //Extend Slot if needed
                float minY = historyTextHolder.y + historyTextTex.height + offsetTextPoster - poster.y;
                if (minY > 0)
                {
                    minY += 50;
                    float posterScale = (poster.height - minY) / poster.height;
                }
            }
            else
            {
                // The warning is logged only at log level 2 or above.
                if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("No text was drawn for this objective because there was no text in the Dictionary.");
            }
        }
	}
    /// <summary>
    /// Disposing the container also disposes the poster and stickers. Resetting loaded lets the
    /// next entry into view rebuild everything.
    /// </summary>
    private void unloadDecoration()
    {
        if (stickers != null)
        {
            stickers.Clear();
        }

        if (container != null)
        {
            container.Dispose(true);
        }

        if (historyTextHolder != null)
        {
            historyTextHolder.Dispose(true);

            if (contains(historyTextHolder)){
                removeChild(historyTextHolder, false);
            }
        }

        historyTextHolder = null;

        prevScale = 1;

        loaded = false;
    }

    /// <summary>
    /// scaleFactor is stored even when locked, but sizes change only when unlocked or overridden.
    /// With compensate false, the poster's y moves by half the height change to keep its vertical
    /// centre: a 200 px poster at scale 1.2 becomes 240 px, yDif is -20, and the poster moves up
    /// 20.
    /// </summary>
    public void setScale(float s, bool overrideMe = false, bool compensate = true)
    {
        Element2D elem = poster;

        scaleFactor = s;

        if(_unlocked || overrideMe) {

            float oldWidth = elem.width;
            float oldHeight = elem.height;

            elem.width = originalSize.x * scaleFactor;
            elem.height = originalSize.y * scaleFactor;


            float xDif = (oldWidth - elem.width) / 2;
            float yDif = (oldHeight - elem.height) / 2;

            if (!compensate)
            {
                elem.y += yDif;
            }

            if (data != null && data.stickerKeys != null && data.stickerpositions != null)
            {
                // Stickers are placed from the poster's top-left plus their data offsets scaled by
                // the same factor, so they stay pinned to the same spot on the poster.
                for (int i = 0; i < stickers.Count; i++)
                {
                    Element2D stickerElem = stickers[i];
                    stickerElem.width = stickerSize[i].x * scaleFactor;
                    stickerElem.height = stickerSize[i].y * scaleFactor;
                    stickerElem.x = elem.x + data.stickerpositions[i].x * scaleFactor;
                    stickerElem.y = elem.y + data.stickerpositions[i].y * scaleFactor;
                }
            }

            prevScale = scaleFactor;
        }
    }


    private float defaultScale;

    private float extraScale = 0;


    /// <summary>
    /// Called each frame; the animation phase comes from animStep.
    /// </summary>
    public void update()
    {
        //Check logic to change flag
        if (poster != null)
        {
            //Animations from fromStep to toStep
            if (animStep == 1)
            {
                alpha = 1;

                //Screen size is too small
                if (Screen.height < 700)
                {
                    poster.y = Screen.height - poster.height;
                }
                else
                {
                    poster.y = (Screen.height - poster.height) / 2;
                }



                if (historyTextHolder != null)
                {
                    historyTextHolder.visible = true;
                }

                if (ANIM_TYPE == ANIM_TYPE_ROTATE)
                {
                    //Rotate poster until it straighens up
                    float rotTarget = 360 * 6;
                    if (poster.rotation != rotTarget && !rotatedToInitPosition)
                    {
                        poster.rotation += (rotTarget - poster.rotation) / 20f * (Time.deltaTime * 100);
                        if (Math.Abs(poster.rotation - rotTarget) < 1.0f)
                        {
                            poster.rotation = 0;
                            rotatedToInitPosition = true;

                            if (historyTextHolder != null)
                            {
                                historyTextHolder.visible = true;
                            }
                        }
                    }
                    else if (rotatedToInitPosition)
                    {
                        poster.rotation = 0;
                    }
                }
                else if (ANIM_TYPE == ANIM_TYPE_NONE)
                {
                    
                }

                //Explode in time with the anim
                extraScale -= extraScale / 20f * (Time.deltaTime * 100);
                if (extraScale < 0)
                {
                    extraScale = 0;
                }
                // extraScale decays toward 0 by the same 1/20 easing; at 100 fps a value of 0.5
                // becomes 0.475 on the next frame. Passing compensate false keeps the poster
                // vertically centred while it shrinks.
                setScale(1 + extraScale, true, false);
            }
            else if(animStep == 2 && stickers != null) {
                //Make stickers appear
                foreach (Element2D stickerElem in stickers)
                {
                    // Alpha eases toward 1 and snaps to 1 once above 0.9.
                    stickerElem.alpha += (1 - stickerElem.alpha) / 20f * (Time.deltaTime * 100);

                    if (stickerElem.alpha > 0.9f)
                    {
                        stickerElem.alpha = 1;
                    }
                }
            }
            else if (animStep == 3) {
                //Explode in time with the anim
				extraScale -= extraScale / 20f * (Time.deltaTime * 100);
                if (extraScale < 0)
                {
                    extraScale = 0;
                }
                // setScale overwrites scaleFactor with this sum, so any remaining extraScale adds
                // onto the previous frame's scale until it reaches 0.
                setScale(scaleFactor + extraScale, true);

                if (historyTextHolder != null)
                {
                    historyTextHolder.visible = false;
                }

                //Move back to original position
                if (poster.y != rememberPosterY)
                {
                    // Closes 1/5 of the gap each frame (at 100 fps) and snaps once within 5 px.
                    poster.y += (rememberPosterY - poster.y) / 5f * (Time.deltaTime * 100);
                    if (Math.Abs(poster.y - rememberPosterY) < 5f)
                    {
                        poster.y = rememberPosterY;
                    }
                }

                //Rotate into place
                if (poster.rotation != targetRotation && !rotatedToTimeLine)
                {
                    // Snaps and latches once within 0.5 degrees of the timeline angle.
                    poster.rotation += (targetRotation - poster.rotation) / 20f * (Time.deltaTime * 100);
                    if (Math.Abs(poster.rotation - targetRotation) < 0.5f)
                    {
                        poster.rotation = targetRotation;
                        rotatedToTimeLine = true;
                    }
                }
                else if(rotatedToTimeLine)
                {
                    poster.rotation = targetRotation;
                }
            }
        }
    }

    /// <summary>
    /// Runs one-off setup for the chosen step before update starts animating it.
    /// </summary>
    internal void setAnimStep(int step)
    {
        currentStep = step;

        //Animation entry points / init calls
        if (step == 2)
        {
            if (hasStickers)
            {
                // hasStickers checks the data keys, and the stickers are then reset to visible but
                // transparent so update's step 2 can fade them in.
                GRPCore.Instance.simpleAudioManager.Play(4, "SlappingSticker", 0.7f, false, 0f, 1f, false);
                //Reset stickers
                foreach (Element2D stickerElem in stickers)
                {
                    stickerElem.visible = true;
                    stickerElem.alpha = 0;
                }
            }
        }
        else if (step == 3)
        {
            //Add complete stickers (not neccessary to do step 2 first)
            if (hasStickers) {
                foreach (Element2D stickerElem in stickers)
                {
                    stickerElem.visible = true;
                    stickerElem.alpha = 1;
                }
            }
            // Resets scale to 1 and the pose to upright. Setting rotatedToInitPosition keeps a
            // later step 1 from restarting the spin.
            setScale(1, true, false);
            poster.rotation = 0;
            rotatedToInitPosition = true;
        }

        animStep = step;
    }

    /// <summary>
    /// update decays this value toward 0 each frame during steps 1 and 3.
    /// </summary>
    internal void setExtraScale(float scale = 0)
    {
        extraScale = scale;
    }


    /// <summary>
    /// Snaps a loaded poster to its timeline angle without animation. It sets the flag directly, so
    /// forceShow is left as it is.
    /// </summary>
    public void unlockDirectly()
    {
        if (poster != null)
        {
            poster.rotation = targetRotation;
            
        }
        _unlocked = true;
    }

	/// <summary>
	/// fadeSpeed is alpha per second, so 2.5 gives a full fade in 0.4 s. Nothing changes until data
	/// and a container exist.
	/// </summary>
	public void setAlpha(){

		if (data != null && container != null){
			
            //Fade in
            if (isInView){
                if (alpha<1){
					alpha+=fadeSpeed*Time.deltaTime;
                } else {
                    alpha = 1;
                }
            } else {
                if (alpha>0){
					alpha-=fadeSpeed*Time.deltaTime;
                } else {
                    alpha = 0;
                }
            }
        }	
	}

    public int currentStep;

    /// <summary>
    /// Unlike the unlocked setter, this leaves forceShow untouched.
    /// </summary>
    public void unlock()
    {
        _unlocked = true;
    }

    public float getWidth()
    {
        float objWidth = 0;
        if (poster != null)
        {
            objWidth = poster.width;
        }

        return objWidth;
    }

    /// <summary>
    /// Acts only on transitions. Entering view builds the decoration only if unlocked or forced, so
    /// a locked item becomes visible but empty; leaving view unloads it.
    /// </summary>
    public bool isInView{
        get
        {
            return _isInView;
        }
        set
        {
            //Check if current save is not in view anymore
            if (!_isInView && value){
                if (!loaded) {
                    if (_unlocked || _forceShow)
                    {
                        loadDecoration();
                    }
                }
                visible = true;
            } else if (_isInView && !value) {
                if (loaded) {
                    unloadDecoration();
                }
                visible = false;
            }
            _isInView = value;
        }
    }

    public float relativePosition
    {
        get
        {
            return _relativePosition;
        }
        set
        {
            _relativePosition = value;
        }
    }

    public float xPos{
        get {
			return x;         
        }
        set
        {
            x = value;
        }
    }

    public float focusValue { get; set; }

    public int numberInList { get; set; }

    /// <summary>
    /// Based on the data's keys, not on how many sticker textures actually loaded.
    /// </summary>
    public bool hasStickers{
        get
        {
            if (data == null || data.stickerKeys == null) return false;
            return (data.stickerKeys.Length > 0);
        }
    }


    /// <summary>
    /// Setting true is ignored once unlocked, while clearing is always allowed. Whenever the flag
    /// ends up true, the item jumps straight to step 3.
    /// </summary>
    public bool forceShow{
        get{
            return _forceShow;
        }
        set
        {
            //Can only force while not yet unlocked
            if ((value && !unlocked) || !value) {
                _forceShow = value;
            }
            if (_forceShow) {
                animStep = 3;
            }
        }
    }

    /// <summary>
    /// Setting true also clears forceShow through its setter.
    /// </summary>
    public bool unlocked
    {
        get
        {
            return _unlocked;
        }
        set
        {
            _unlocked = value;
            //Turn off force show when unlocked
            if (value)
            {
                forceShow = false;
            }
        }
    }

    /// <summary>
    /// Releases the poster and sticker textures by name through the texture loader before the base
    /// Element2D disposal.
    /// </summary>
    public override void Dispose(bool unloadAllResources = false)
    {
        if (poster != null && !poster.isDisposed && poster.texture != null)
            GRPCore.Instance.textureLoader.DisposeAsset(poster.texture.name);
        if (stickers != null && stickers.Count > 0)
        {
            foreach (Element2D elem in stickers)
            {
                if (!elem.isDisposed)
                    GRPCore.Instance.textureLoader.DisposeAsset(elem.texture.name);
            }
        }
        base.Dispose(unloadAllResources);
    }
}
