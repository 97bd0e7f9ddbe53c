/*
 * Builds a scrolling strip of pictures: each picture sits in a child slider element, placed one
 * after another along one axis, and scrolling moves only the slider's x or y. An InitShower
 * overload must run first; it calls init, which subscribes OnDrag to the gesture manager, and
 * Cleanup unsubscribes it. Each frame the owner calls OnGui, which records whether a press began
 * inside the bounds, and UpdateContent, which applies fling velocity and springs the slider back
 * past its ends. In texture mode with deleteWhenNotVisable, checkContent creates and removes
 * picture elements as they enter and leave the visible length.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PictureShower : Element2D
{
    /// <summary>
    /// Moving container holding every picture element; its x (horizontal) or y (vertical) is the
    /// scroll position.
    /// </summary>
    private Element2D slider;
    /// <summary>
    /// Source textures in texture mode; they stay null in the generic InitShower path.
    /// </summary>
    private List<Texture2D> drawAbleTextures;
    /// <summary>
    /// Indexed like the source list; an entry is null while its picture is culled or not yet
    /// created.
    /// </summary>
    private Element2D[] drawnElements;
    /// <summary>
    /// Set by a drag move and cleared by UpdateContent after roughly one second without the mouse
    /// button held.
    /// </summary>
    public bool isSliding;
    bool deleteAble;
    int entrysNextToEachother;
    string tag;
    /// <summary>
    /// Leading gap before the first picture on the scroll axis.
    /// </summary>
    int additionalOffset;
    int spacing;
    /// <summary>
    /// Total content length on the scroll axis: the starting offset plus every picture's size and
    /// spacing, trailing spacing included.
    /// </summary>
    int picturesWidth;
    /// <summary>
    /// Largest picture size across the scroll axis; this becomes the shower's cross-axis size.
    /// </summary>
    int maxContainerHeight;
    /// <summary>
    /// Visible length along the scroll axis, despite the name.
    /// </summary>
    float containerWidth;

    /// <summary>
    /// Current scroll offset, read from whichever slider axis is scrolled.
    /// </summary>
    public float sliderPos
    {
        get
        {
            if (vertical)
            {
                return slider.y;
            }
            else
            {
                return slider.x;
            }
        }
    }

    public float maskSize
    {
        get
        {
            return containerWidth;
        }
    }

    /// <summary>
    /// True only while a press that began inside this element is held; drag moves and the
    /// spring-back depend on it.
    /// </summary>
    bool isMouseOver;

    /// <summary>
    /// Per-frame scroll step; only the vertical branch of handleMovement applies it and decays it.
    /// </summary>
    float velocityX;
    /// <summary>
    /// Last raw drag delta on the scroll axis, used by onDragEnd to decide on a fling.
    /// </summary>
    float oldDeltaX;
    bool vertical;
    float lockedTappingTime;
    /// <summary>
    /// Shared setup for both InitShower overloads; the drag handler subscribed here must be removed
    /// by Cleanup, or the gesture manager keeps calling OnDrag.
    /// </summary>
    void init(Vector2 position, bool vertical, float maxWidth, int pictureSpacing, string identiefer, bool deleteWhenNotVisable, int offset)
    {
        this.InitElement2D(position, null);
        this.vertical = vertical;
        slider = new Element2D();
        slider.InitElement2D(Vector2.zero, null);

        addChild(slider);

        deleteAble = deleteWhenNotVisable;
        tag = identiefer;
        additionalOffset = offset;
        spacing = pictureSpacing;
        containerWidth = maxWidth;


        FingerGestureManager.Instance.OnDrag += OnDrag;
        // Group size spans the visible length on the scroll axis and the full screen on the other
        // axis.
        isGroup = true;
        if (vertical)
        {
            groupHeight = maxWidth;
            groupWidth = Screen.width;
        }
        else
        {
            groupHeight = Screen.height;
            groupWidth = maxWidth;
        }
    }

    /// <summary>
    /// Lays out already built elements instead of textures; culling is always off here, so every
    /// element stays attached.
    /// </summary>
    public void InitShower<T>(Vector2 position, bool vertical, float maxWidth, List<T> showAblePictures, int pictureSpacing, string identiefer = "", int entrysOnARow = 1, int rowSpacing = 0, int offset = 0) where T : Element2D
    {
        init(position, vertical, maxWidth, pictureSpacing, identiefer, false, offset);

        if (showAblePictures != null)
        {
            // Sized by picture count even when rows are built, so with several entries per row
            // only the first entries.Count slots are filled.
            drawnElements = new Element2D[showAblePictures.Count];

            int currentOffsetPos = additionalOffset;
            int tmpCurrentOffsetPos = 0;
            List<Element2D> entries = showAblePictures.ConvertAll<Element2D>(p => p);

            // Groups pictures into row containers laid out across the scroll axis; e.g. 7 pictures
            // with 3 per row give ceil(7/3) = 3 rows, and the last row holds one picture because
            // the inner loop breaks at index 7.
            if (entrysOnARow != 1)
            {
                List<Element2D> newRows = new List<Element2D>();
                int arrayPos = 0;
                for (int i = 0; i < Mathf.CeilToInt((float)showAblePictures.Count / entrysOnARow); i++)
                {
                    Element2D rowEntry = new Element2D();

                    rowEntry.InitElement2D(Vector2.zero, null);

                    tmpCurrentOffsetPos = 0;
                    for (int j = 0; j < entrysOnARow; j++)
                    {
                        if ((j + arrayPos) >= showAblePictures.Count)
                        {
                            break;
                        }
                        // Sizes must be refreshed before maxWidth/maxHeight are read to advance
                        // the in-row offset.
                        showAblePictures[(j + arrayPos)].updateMaxSizes();
                        Element2D picTmp = (Element2D)showAblePictures[(j + arrayPos)];
                        if (vertical)
                        {
                            picTmp.x = tmpCurrentOffsetPos;
                            picTmp.y = 0;
                            tmpCurrentOffsetPos += Mathf.CeilToInt(picTmp.maxWidth + rowSpacing);
                        }
                        else
                        {
                            picTmp.y = tmpCurrentOffsetPos;
                            picTmp.x = 0;
                            tmpCurrentOffsetPos += Mathf.CeilToInt(picTmp.maxHeight + rowSpacing);
                        }
                        if (tag != string.Empty)
                        {
                            // Names follow tag_row_column, and children copy the name so a hit on
                            // any child reports the same ID.
                            picTmp.nameID = tag + "_" + i + "_" + j;
                            foreach (Element2D child in picTmp.getAllChildren())
                            {
                                child.nameID = picTmp.nameID;
                            }
                        }
                        rowEntry.addChild(picTmp);
                    }
                    arrayPos += entrysOnARow;


                    newRows.Add(rowEntry);
                }


                entries = newRows;
            }

            // Places each entry after the previous one; e.g. offset 10, widths 100 and 120,
            // spacing 5 put entries at 10 and 115 and leave picturesWidth at 240.
            for (int i = 0; i < entries.Count; i++)
            {
                entries[i].updateMaxSizes();
                Vector2 newPos;
                if (vertical)
                {
                    newPos = new Vector2(0, currentOffsetPos);
                }
                else
                {
                    newPos = new Vector2(currentOffsetPos, 0);
                }
                Element2D picTmp = entries[i];
                picTmp.x = newPos.x;
                picTmp.y = newPos.y;
                slider.addChild(picTmp);
                // Row containers are named per picture above, so only single-picture entries are
                // named here.
                if (entrysOnARow == 1)
                {
                    if (tag != string.Empty)
                    {
                        picTmp.nameID = tag + "_" + i;
                        foreach (Element2D child in picTmp.getAllChildren())
                        {
                            child.nameID = picTmp.nameID;
                        }
                    }
                }
                drawnElements[i] = picTmp;
                if (vertical)
                {
                    if (entries[i].maxWidth > maxContainerHeight)
                    {
                        maxContainerHeight = Mathf.CeilToInt(entries[i].maxWidth);
                    }
                    currentOffsetPos += Mathf.CeilToInt(entries[i].maxHeight) + spacing;
                }
                else
                {
                    if (entries[i].maxHeight > maxContainerHeight)
                    {
                        maxContainerHeight = Mathf.CeilToInt(entries[i].maxHeight);
                    }
                    currentOffsetPos += Mathf.CeilToInt(entries[i].maxWidth) + spacing;
                }
            }

            picturesWidth = currentOffsetPos;
        }

        // The element and its hit area take the cross-axis size from the largest picture and the
        // visible length on the scroll axis, swapped for vertical.
        if (vertical)
        {
            clickableArea.width = this.width = maxContainerHeight;
            clickableArea.height = this.height = containerWidth;
        }
        else
        {
            clickableArea.width = this.width = containerWidth;
            clickableArea.height = this.height = maxContainerHeight;
        }
    }

    /// <summary>
    /// Texture mode; with deleteWhenNotVisable only pictures starting inside the visible length are
    /// created now, and checkContent creates the rest while scrolling.
    /// </summary>
    public void InitShower(Vector2 position, bool vertical, float maxWidth, List<Texture2D> showAblePictures, int pictureSpacing, string identiefer = "", bool deleteWhenNotVisable = false, int offset = 0)
    { 
        init(position, vertical, maxWidth, pictureSpacing, identiefer, deleteWhenNotVisable, offset);

        if (showAblePictures != null)
        {
            drawAbleTextures = showAblePictures;
            drawnElements = new Element2D[drawAbleTextures.Count];

            if (!deleteWhenNotVisable)
            {
                createAllContent();
            }
            else
            {
                createFirstContent();
            }
        }

        if (vertical)
        {
            clickableArea.width = this.width = maxContainerHeight;
            clickableArea.height = this.height = containerWidth;
        }
        else
        {
            clickableArea.width = this.width = containerWidth;
            clickableArea.height = this.height = maxContainerHeight;
        }
    }

    /// <summary>
    /// The faders are added to this element rather than the slider, so they stay fixed while
    /// content scrolls; the right one is placed using width, so this needs InitShower to have run
    /// first.
    /// </summary>
    public void addFadePictures(Texture2D leftFaderTex, Texture2D rightFaderTex)
    {
        Element2D leftFader = new Element2D();
        Element2D rightFader = new Element2D();
        leftFader.InitElement2D(Vector2.zero, leftFaderTex);
        rightFader.InitElement2D(new Vector2(width - rightFaderTex.width, 0), rightFaderTex);
        addChild(leftFader);
        addChild(rightFader);
    }

    /// <summary>
    /// Creates elements only for pictures whose start offset is below the visible length, but still
    /// advances the offset over every texture so picturesWidth covers the full content.
    /// </summary>
    void createFirstContent()
    {

        int currentOffsetPos = additionalOffset;

        for (int i = 0; i < drawAbleTextures.Count; i++)
        {
            if (currentOffsetPos < containerWidth)
            {
                Element2D elementtoAdd = new Element2D();
                Vector2 newPos;
                if (vertical)
                {
                    newPos = new Vector2(0, currentOffsetPos);
                }
                else
                {
                    newPos = new Vector2(currentOffsetPos, 0);
                }
                elementtoAdd.InitElement2D(newPos, drawAbleTextures[i]);
                slider.addChild(elementtoAdd);
                if (tag != string.Empty)
                {
                    elementtoAdd.nameID = tag + "_" + i;
                }
                drawnElements[i] = elementtoAdd;
                if (drawAbleTextures[i].width > maxContainerHeight && vertical)
                {
                    maxContainerHeight = drawAbleTextures[i].width;
                }
                else if (drawAbleTextures[i].height > maxContainerHeight && !vertical)
                {
                    maxContainerHeight = drawAbleTextures[i].height;
                }
            }
            if (vertical)
            {
                currentOffsetPos += drawAbleTextures[i].height + spacing;
            }
            else
            {
                currentOffsetPos += drawAbleTextures[i].width + spacing;
            }
        }
         
        picturesWidth = currentOffsetPos;
    }

    /// <summary>
    /// Creates an element for every texture; unlike createFirstContent, names are set even when the
    /// tag is empty.
    /// </summary>
    void createAllContent()
    {
        int currentOffsetPos = additionalOffset;
        for (int i = 0; i < drawAbleTextures.Count; i++)
        {
            Vector2 newPos;
            if (vertical)
            {
                newPos = new Vector2(0, currentOffsetPos);
            }
            else
            {
                newPos = new Vector2(currentOffsetPos, 0);
            }
            Element2D elementtoAdd = new Element2D();
            elementtoAdd.InitElement2D(newPos, drawAbleTextures[i]);
            slider.addChild(elementtoAdd);
            elementtoAdd.nameID = tag + "_" + i;
            drawnElements[i] = elementtoAdd;
            if (vertical)
            {
                if (drawAbleTextures[i].width > maxContainerHeight)
                {
                    maxContainerHeight = drawAbleTextures[i].width;
                }
                currentOffsetPos += drawAbleTextures[i].height + spacing;
            }
            else
            {
                if (drawAbleTextures[i].height > maxContainerHeight)
                {
                    maxContainerHeight = drawAbleTextures[i].height;
                }
      
                currentOffsetPos += drawAbleTextures[i].width + spacing;
            }
        }
        

        picturesWidth = currentOffsetPos;
    }

    /// <summary>
    /// Only acts when culling is on: first detaches elements lying entirely before 0 or beyond the
    /// visible length after adding the slider offset, then recreates any null slot whose texture
    /// overlaps that range; e.g. horizontal, slider.x -300, element at 10 with width 100 ends at
    /// -190 and is removed.
    /// </summary>
    void checkContent()
    {
        if (slider != null)
        {
            if (deleteAble)
            {
                for (int i = 0; i < drawnElements.Length; i++)
                {
                    if (drawnElements[i] != null)
                    {
                        if (vertical)
                        {
                            if (drawnElements[i].y + drawnElements[i].height + slider.y < 0 || drawnElements[i].y + slider.y > containerWidth)
                            {
                                slider.removeChild(drawnElements[i]);
                                drawnElements[i] = null;
                            }
                        }
                        else
                        {
                            if (drawnElements[i].x + drawnElements[i].width + slider.x < 0 || drawnElements[i].x + slider.x > containerWidth)
                            {
                                slider.removeChild(drawnElements[i]);
                                drawnElements[i] = null;
                            }
                        }
                    }
                }
                // Positions are recomputed from texture sizes with the same offset and spacing as
                // createFirstContent, so recreated elements land where the originals were.
                float currentPosition = additionalOffset;
                for (int i = 0; i < drawAbleTextures.Count; i++)
                {
                    if (vertical)
                    {
                        // The null check keeps an already visible picture from being created
                        // twice.
                        if (currentPosition + slider.y < containerWidth && currentPosition + slider.y + drawAbleTextures[i].height > 0 && drawnElements[i] == null)
                        {
                            Element2D elementToAdd = new Element2D();
                            elementToAdd.InitElement2D(new Vector2(0, currentPosition), drawAbleTextures[i]);
                            elementToAdd.nameID = tag + "_" + i;
                            slider.addChild(elementToAdd);
                            drawnElements[i] = elementToAdd;
                        }
                        currentPosition += drawAbleTextures[i].height + spacing;
                    }
                    else
                    {
                        if (currentPosition + slider.x < containerWidth && currentPosition + slider.x + drawAbleTextures[i].width > 0 && drawnElements[i] == null)
                        {
                            Element2D elementToAdd = new Element2D();
                            elementToAdd.InitElement2D(new Vector2(currentPosition, 0), drawAbleTextures[i]);
                            elementToAdd.nameID = tag + "_" + i;
                            slider.addChild(elementToAdd);
                            drawnElements[i] = elementToAdd;
                        }
                        currentPosition += drawAbleTextures[i].width + spacing;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads Event.current, which Unity sets only during GUI callbacks, so this has to be called
    /// from one.
    /// </summary>
    public void OnGui()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 fingerPos = Event.current.mousePosition;
            // A press counts only if it starts strictly inside this element's rectangle; a drag
            // that starts outside never scrolls it.
            if (visible && slider != null && fingerPos.x > x && fingerPos.y > y && fingerPos.x < (x + width) && fingerPos.y < (y + height))
            {
                isMouseOver = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMouseOver = false;
        }
    }
    /// <summary>
    /// Call once per frame after init.
    /// </summary>
    public void UpdateContent()
    {
        handleMovement();
        if (!Input.GetMouseButton(0))
        {
            // The per-frame step is capped at 0.03, so clearing isSliding takes at least 34 frames
            // with the button up, however slow the frames are.
            lockedTappingTime += Mathf.Clamp(Time.deltaTime, 0, 0.03f);
        }
        if (lockedTappingTime > 1)
        {
            isSliding = false;
            lockedTappingTime = 0;
        }

        // Culling is rechecked only while there is leftover velocity; drag moves and spring-back
        // call checkContent themselves.
        if ((deleteAble) && velocityX != 0)
        {
            checkContent();
        }
    }

    /// <summary>
    /// After this slider is null, which the movement and drag methods guard against.
    /// </summary>
    public void Cleanup()
    {
        removeAllChildren(false);
        slider = null;
        drawAbleTextures = null;
        drawnElements = null;
        FingerGestureManager.Instance.OnDrag -= OnDrag;
    }

    /// <summary>
    /// Phases other than Updated and Ended are ignored.
    /// </summary>
    void OnDrag(DragGesture gesture)
    {
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Updated:
                onDragMove(gesture.Position, gesture.DeltaMove);
                break;

            case ContinuousGesturePhase.Ended:
                onDragEnd();
                break;
        }
    }

    void onDragMove(Vector2 fingerPos, Vector2 delta)
    {
        // Check if we are inside our scroller area
        
        if (isMouseOver && slider != null)
        {
            if (slider.children.Count > 0)
            {
                isSliding = true;
                // Culling runs before the move, so elements near the edge are present for this
                // frame's shift.
                checkContent();
                // Furthest allowed scroll past 0; e.g. content 1000, visible length 400, offset 0
                // give 600, so slider.x normally stays within -600 to 0.
                float lastMovement = (picturesWidth - containerWidth) + additionalOffset;
                if (vertical)
                {
                    oldDeltaX = delta.y;
                    // The first picture's size sets how far past either end the vertical strip can
                    // move before resistance; if that element is culled, its texture height is
                    // used.
                    float firstHeight = drawnElements[0] != null ? drawnElements[0].maxHeight : drawAbleTextures[0].height;
                    if ((slider.y < 0 - picturesWidth + firstHeight))
                    {
                        // Past an end, the drag moves the slider only 15% as far, e.g. a 20 unit
                        // drag moves it 3.
                        delta.y *= 0.15f;
                    } 
                    else if ((slider.y > containerWidth - firstHeight)  )
                    {
                        delta.y *= 0.15f;
                    }
                    // Vertical drags do not move the slider here; handleMovement applies this
                    // value by subtracting it from slider.y.
                    velocityX = delta.y;
                }
                else
                {
                    oldDeltaX = delta.x;
                    // Resistance applies only while dragging further out; dragging back toward the
                    // range moves at full speed.
                    if (slider.x > 0 && delta.x > 0 )
                    {
                        delta.x *= 0.15f;
                    }
                    else if ((slider.x < -lastMovement) && delta.x < 0)
                    {
                        delta.x *= 0.15f;
                    }
                    slider.x += delta.x;
                }

            }
        }
    }

    void onDragEnd()
    {
        if (slider != null)
        {
            // Only a final delta larger than 4 units adds fling velocity; slower releases just
            // stop.
            if (slider.children != null &&  slider.children.Count > 0 && Mathf.Abs(oldDeltaX) > 4)
            {
                velocityX += oldDeltaX;
            }
        }        
    }

    private void handleMovement()
    {
        if (slider != null)
        {
            if (slider.children.Count > 0)
            {
                // Content length beyond the visible length, minus the offset; the slider springs
                // back once it goes below the negative of this.
                float lastMovement = (picturesWidth - (containerWidth + additionalOffset));
                if (vertical)
                {
                    slider.y -= velocityX;
                    // Velocity decays by 10% each frame, e.g. 20, then 18, then 16.2.
                    velocityX *= 0.9f;

                    // Spring-back runs only once the press is released, so the user can pull past
                    // an end while holding.
                    if (slider.y > 0 && !isMouseOver)
                    {
                        // Closes 5 times deltaTime of the overshoot each frame; e.g. slider.y 100
                        // with deltaTime 0.02 moves back 10, to 90.
                        float amountOfMove = (0 - slider.y) * (Time.deltaTime * 5);
                        slider.y += amountOfMove;
                        velocityX = 0f;
                        checkContent();
                    }
                    else if (slider.y < -lastMovement && !isMouseOver)
                    {
                        // The gap here is negative, so subtracting it raises slider.y; e.g. limit
                        // 600 and slider.y -700 with deltaTime 0.02 gives -690.
                        float amountOfMove = (slider.y + lastMovement) * (Time.deltaTime * 5);
                        slider.y -= amountOfMove;
                        velocityX = 0f;
                        checkContent();
                    }
                }
                else
                {
                    // The horizontal strip gets the same spring but no velocity step, since drag
                    // moves set slider.x directly.
                    if (slider.x > 0 && !isMouseOver)
                    {
                        float amountOfMove = (0 - slider.x) * (Time.deltaTime * 5);
                        slider.x += amountOfMove;
                        checkContent();
                    }
                    else if (slider.x < -lastMovement && !isMouseOver)
                    {
                        float amountOfMove = (slider.x + lastMovement) * (Time.deltaTime * 5);
                        slider.x -= amountOfMove;
                        checkContent();
                    }
                }
            }
        }
    }
}
