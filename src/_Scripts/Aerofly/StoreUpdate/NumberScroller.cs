/*
 * A vertical wheel picker for the integers 1 to maxNumber that wraps around at both ends. Seven
 * NumberElement rows sit inside a framed container with an orange band across the middle. Update
 * must be called every frame: it reads mouse presses, decays drag speed, moves the rows, and
 * recycles rows that leave the top or bottom. Drags arrive through a FingerGestureManager
 * subscription; a tap instead eases the tapped row to the band. Number textures are cached per
 * value and shared by rows, and Dispose destroys them and removes the drag handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumberElement : Element2D
{
    public int Number;


    public NumberElement()
    {

    }

    /// <summary>
    /// Reused when a row is recycled, so it re-initialises the element with the new texture each
    /// time.
    /// </summary>
    public void SetNumberAndTexture(int i, int scrollWidth, Texture2D texture)
    {
        Number = i;     
        InitElement2D(Vector2.zero, texture);

        // Centres the texture horizontally using integer division, e.g. scrollWidth 100 and
        // texture width 31 give x = 50 - 15 = 35.
        x = scrollWidth / 2 - (texture.width / 2);
    }
}
/// <summary>
/// Description: Script controlling number scroller
/// 
/// External References: uses Element2D script to render
/// </summary>
public class NumberScroller : Element2D
{
    /// <summary>
    /// Row spacing everywhere is scrollHeight / numberOfNumberShown, so changing this changes the
    /// spacing.
    /// </summary>
    private int numberOfNumberShown = 7;
    public int LastSelectedNumber = 1;
  
    private List<NumberElement> numberElements;

    private int scrollHeight;
    private int scrollWidth;
    private int maxNumber;

    private bool isMouseOver;
    /// <summary>
    /// Scroll speed in pixels per second; drags clamp it to ±650 and HandleDeltaDrag decays it
    /// toward zero.
    /// </summary>
    private float lastVelocity;

    private bool isDragging;

    private bool isTweening;
    /// <summary>
    /// tweenLerp runs from 0 to 1, and currentTweenPos is how much of tweenDist has already been
    /// applied to the rows.
    /// </summary>
    private float tweenLerp;
    private float tweenDist;
    private float currentTweenPos;

    public IntResponse OnNumberChange;

    /// <summary>
    /// Caches one texture per number for all rows, because rows are set not to dispose their own
    /// textures.
    /// </summary>
    private Dictionary<int, Texture2D> intTexturemap;

    public NumberScroller(Vector2 position, int scrollWidth, int scrollHeight, int maxNumber)
    {
        intTexturemap = new Dictionary<int, Texture2D>();

        this.scrollHeight = scrollHeight;
        this.scrollWidth = scrollWidth;
        this.maxNumber = maxNumber;

        numberElements = new List<NumberElement>();
        

        InitElement2D(position);
        ColoredElement2D mask = NineSliceHelper.nineSliceWindow(Vector2.zero, scrollWidth, scrollHeight, 1f, ColorHelper.HexToColor("0x00a1de"), string.Empty, NineSliceCornerSize.Small, false);
        mask.isGroup = true;
        mask.groupHeight = scrollHeight;
        mask.groupWidth = scrollWidth;

        addChild(mask);

        // A 30-pixel band whose top is at scrollHeight/2 - 15, so it is centred vertically.
        ColoredElement2D window = NineSliceHelper.nineSliceWindow(new Vector2(0, (scrollHeight / 2) - 15), scrollWidth, 30, 1f, ColorHelper.HexToColor("0xe37222"), string.Empty, NineSliceCornerSize.Small, false);
        mask.addChild(window);        

        if(maxNumber > 0)
        {
            LastSelectedNumber = maxNumber;

            // 7 / 2 is integer division, giving 3, so the middle row starts on maxNumber. With
            // maxNumber 10, the rows read 7, 8, 9, 10, 1, 2, 3.
            int startNumber = (int)Mathf.Floor(numberOfNumberShown / 2);
            
            for(int i = 0; i < numberOfNumberShown; i++)
            {
                NumberElement element = CreateNumberElement(GetCorrectNumber((maxNumber + i) - startNumber));
                element.y = (scrollHeight / numberOfNumberShown) * i;

                mask.addChild(element);
                numberElements.Add(element);

            }

            // Aligns the row nearest the band exactly and sets LastSelectedNumber.
            snapToMiddle();
            // Drags are only handled when the scroller was built with rows.
            FingerGestureManager.Instance.OnDrag += OnDrag;
        }
        else
        {
            if(DebugMaster.LOGS_LEVEL >= 1) 
                Debug.LogError("NumberScroller error! maxNumber cannot be 0");
        }
    }

    private NumberElement CreateNumberElement(int number)
    {
        NumberElement newElement = new NumberElement();
        // The texture belongs to intTexturemap, so the element must not destroy it.
        newElement.autoDisposeTextures = false;
        
        newElement.SetNumberAndTexture(number, scrollWidth, CreateNewNumber(number));
        
        return newElement;
    }



    private void snapToMiddle()
    {
        float distance = CheckMiddle();

        for(int i = 0; i < numberElements.Count; i++)
        {
            numberElements[i].y -= distance;           
        }

        if (OnNumberChange != null)
        {
            OnNumberChange(LastSelectedNumber);
        }
    }

    /// <summary>
    /// Returns the signed offset of the row closest to the band and records that row's number as
    /// LastSelectedNumber. With scrollHeight 210, numberSpace is 30 and the target is 105 - 15 =
    /// 90, so a row at y 95 gives 5.
    /// </summary>
    private float CheckMiddle()
    {
        float dist = float.PositiveInfinity;
        int numberSpace = scrollHeight / numberOfNumberShown;
        float targetPosition = (scrollHeight / 2) - (numberSpace / 2);

        for (int i = 0; i < numberElements.Count; i++)
        {
            // Strict comparison keeps the earlier row on a tie.
            if(Mathf.Abs(numberElements[i].y - targetPosition) < Mathf.Abs(dist))
            {
                dist = numberElements[i].y - targetPosition;
                LastSelectedNumber = numberElements[i].Number;
            }
        }

        return dist;
    }

    private void CheckInscreenItems()
    {
        float dt = Element2DRenderer.deltaTime;
        float dp = 0;

        if(isTweening)
        {
            // Advances 4 per second, so a tween finishes in about a quarter second.
            tweenLerp = Mathf.Clamp01(tweenLerp + (dt * 4));
            float newPos = tweenDist * MathHelper.EaseOutQ(tweenLerp, 0, 1, 1);

            // Only this frame's increment is applied, so over the whole tween the rows move by
            // exactly tweenDist.
            dp = newPos - currentTweenPos;
            currentTweenPos = newPos;
        }

        for (int i = 0; i < numberElements.Count; i++)
        {
            NumberElement element = numberElements[i];
            int numberSpace = scrollHeight / numberOfNumberShown;

            // An active tween overrides inertia, and inertia only applies while the pointer is not
            // held. Each frame's inertia step is limited to one row.
            if (dp != 0)
            {
                element.y -= dp;
            }
            else if (!isMouseOver && lastVelocity != 0)
            {
                element.y -= Mathf.Clamp(lastVelocity * dt, -numberSpace, numberSpace);
            }

            // A row that drops past the bottom is placed one row above the list's next row, with
            // that row's number minus one. This relies on the list being a cyclic top-to-bottom
            // order.
            if (element.y > scrollHeight)
            {
                int childIndex = i + 1;

                if (childIndex > numberElements.Count - 1)
                {
                    childIndex = 0;
                }

                int number = GetCorrectNumber(numberElements[childIndex].Number - 1);
                
                element.SetNumberAndTexture(number, scrollWidth, CreateNewNumber(number));
                element.y = numberElements[childIndex].y - numberSpace;
            }
            else if (element.y < -numberSpace)
            {
                // Mirror case: a row that rises above the top is placed one row below the previous
                // row, with that row's number plus one.
                int childIndex = i - 1;

                if (childIndex < 0)
                {
                    childIndex = numberElements.Count - 1;
                }

                int number = GetCorrectNumber(numberElements[childIndex].Number + 1);
               
                element.SetNumberAndTexture(number, scrollWidth, CreateNewNumber(number));
                element.y = numberElements[childIndex].y + numberSpace;
            }
        }
    }

    /// <summary>
    /// Wraps any integer into 1..maxNumber by adding or subtracting maxNumber. With maxNumber 10, 0
    /// becomes 10 and 13 becomes 3.
    /// </summary>
    private int GetCorrectNumber(int p)
    {
        if (p >= 1 && p <= maxNumber)
        {
            return p;
        }
        else if (p < 1)
        {
            while (p < 1)
            {
                p += maxNumber;
            }
        }
        else if (p > maxNumber)
        {
            while (p > maxNumber)
            {
                p -= maxNumber;
            }
        }

        return p;
    }

    public override void Update()
    {
        // Press state must be updated first, because velocity, snapping and inertia all depend on
        // isMouseOver.
        HandleMouseOver();
        HandleDeltaDrag();
    }

    private void HandleDeltaDrag()
    {
        // Speed shrinks toward zero by a fraction of dt*3 each frame.
        lastVelocity = Mathf.Lerp(lastVelocity, 0, Element2DRenderer.deltaTime * 3);

        // Once the pointer is released and the speed falls to 10 or less, motion stops and the
        // nearest row snaps to the band. Otherwise the selection is only tracked.
        if (!isMouseOver && Mathf.Abs(lastVelocity) <= 10f && lastVelocity != 0)
        {
            lastVelocity = 0;

            snapToMiddle();
        }
        else
        {
            CheckMiddle();
        }

        CheckInscreenItems();
    }

    private void HandleMouseOver()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 mousePos = Event.current.mousePosition;

            // Only a press inside the scroller's bounds enables dragging and inertia.
            if (visible && mousePos.x > screenCoordinates.x && mousePos.y > screenCoordinates.y && mousePos.x < screenCoordinates.x + scrollWidth && mousePos.y < screenCoordinates.y + scrollHeight)
            {
                isMouseOver = true;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // A release without a drag counts as a tap; a release after a drag cancels any running
            // tween.
            if (!isDragging)
            {
                Vector2 mousePos = Event.current.mousePosition;

                if (visible && mousePos.x > screenCoordinates.x && mousePos.y > screenCoordinates.y && mousePos.x < screenCoordinates.x + scrollWidth && mousePos.y < screenCoordinates.y + scrollHeight)
                {
                    TweenToTap();
                }
            }
            else
            {
                StopTween();
            }
            isMouseOver = false;

        }
    }

    private void TweenToTap()
    {
        Vector2 mousePos = Event.current.mousePosition;
        int numberSpace = scrollHeight / numberOfNumberShown;
        // Subtracting half a row compares tap position against row centres rather than row tops.
        float targetPosition = mousePos.y - screenCoordinates.y - (numberSpace / 2);

        float dist = float.MaxValue;
        float ypos = 1;
        int number = -1;

        for(int i = 0; i < numberElements.Count; i++)
        {
            float newDist = Mathf.Abs(numberElements[i].y - targetPosition);

            if(newDist < dist)
            {
                dist = newDist;
                number = numberElements[i].Number;
                ypos = numberElements[i].y;
            }
        }

        // Tapping the row already selected starts nothing and raises no event.
        if(number != -1 && number != LastSelectedNumber)
        {
            StartTween(ypos);

            LastSelectedNumber = number;

            if(OnNumberChange != null)
            {
                OnNumberChange(LastSelectedNumber);
            }
        }
    }

    private void StartTween(float target)
    {
        float numbersy = (scrollHeight / numberOfNumberShown) / 2f;
        // Offset from the row's y to the band position, e.g. row y 150 with target 90 gives 60, so
        // the rows ease upward 60 pixels.
        float pos = target - (scrollHeight / 2f - numbersy);

        // Offsets of 5 pixels or less are ignored.
        if (Mathf.Abs(pos) > 5)
        {          
            isTweening = true;
            tweenDist = pos;
            currentTweenPos = 0;
            tweenLerp = 0;
        }
    }

    private void StopTween()
    {
        isTweening = false;
        tweenDist = 0;
        currentTweenPos = 0;
    }


    private void OnDrag(DragGesture gesture)
    {
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Updated:
                {
                    onDragMove(gesture.Position, gesture.DeltaMove);

                    break;
                }

            case ContinuousGesturePhase.Ended:
                {
                    onDragEnd();

                    break;
                }
        }
    }

    private void onDragEnd()
    {
        // A flung wheel is not snapped here; HandleDeltaDrag snaps it once the decaying speed
        // reaches 10.
        if (Mathf.Abs(lastVelocity) <= 0.05f)
        {
            snapToMiddle();
        }

        isDragging = false;
    }

    private void onDragMove(Vector2 fingerPos, Vector2 delta)
    {
        // Drags that began outside the scroller are ignored.
        if (isMouseOver)
        {
            for (int i = 0; i < numberElements.Count; i++)
            {
                numberElements[i].y -= delta.y;
                // Converts the frame's movement into a speed, the same for every row.
                lastVelocity = Mathf.Clamp(delta.y / Time.deltaTime, -650, 650);
            }

            isDragging = true;
        }
    }

    public Texture2D CreateNewNumber(int i)
    {
        Texture2D texture;
        int width = 0;
        int height = 0;

        
        // Each number is rendered once and reused by later rows and recycles.
        if(intTexturemap.ContainsKey(i))
        {
            texture = intTexturemap[i];
        }
        else
        {
            texture = GRPCore.Instance.textureUtility.TextToTexture2D(string.Empty + i, out width, out height, ColorHelper.HexToColor("0xffffff"), LCFontSize._32, LCFont.Noa);
            intTexturemap.Add(i, texture);
        }
    
        return texture;
    }

    /// <summary>
    /// Cached textures are destroyed here because no row owns them.
    /// </summary>
    public override void Dispose(bool unloadAllResources = false)
    {
        base.Dispose(unloadAllResources);

        FingerGestureManager.Instance.OnDrag -= OnDrag;

        numberElements = null;

        foreach(KeyValuePair<int, Texture2D> pair in intTexturemap)
        {
            Texture2D tex = pair.Value;
            GRPCore.Instance.textureUtility.TryDestroySafely(ref tex);
        }

        intTexturemap = null;

    }
}
