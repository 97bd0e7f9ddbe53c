/*
 * Base for menu screens that slide their children in from and out to the nearest screen edge.
 * createScreen marks the screen created, sizes it to the screen, optionally moves each child
 * off-screen, keeping its position as the target, and adds a navigation label. update then eases
 * children toward their targets each frame and tells the main menu when all have arrived.
 * fadeOutScreen swaps the targets for off-screen positions; when that slide ends, the screen
 * disposes itself. Subclasses must add their children before calling the base createScreen.
 */
using UnityEngine;

public class BaseScreen : Element2D, IGameScreen
{
    /// <summary>
    /// A non-empty id produces a navigation label; an empty id instead sets the main menu's alpha
    /// to 1.
    /// </summary>
    public string screenId = string.Empty;
    protected bool isCreated;
    protected MainMenu mainMenu;

    public Element2D navigationButton;

    private bool fadeIn;
    private bool fadeOut;
    /// <summary>
    /// Slide speeds and snap distances: sliding out is faster, and it snaps from farther away than
    /// sliding in.
    /// </summary>
    private float fadeInSpeedMod = 10.0f;
    private float fadeOutSpeedMod = 20.0f;
    private float fadeInSnap = 2.0f;
    private float fadeOutSnap = 10.0f;

    public BaseScreen(Vector2 position)
    {
        InitElement2D(position);
        this.isCreated = false;
        this.mainMenu = GRPCore.Instance.mainMenu;
    }

    virtual public void createScreen(bool withAnimation = true, object[] paramsForScreen = null)
    {
        mainMenu.calculateScreenPos(mainMenu.stage, mainMenu.stage.x, mainMenu.stage.y);
        isCreated = true;
        width = Screen.width;
        height = Screen.height;
        
        updateMaxSizes();

        // Each child is moved to its off-screen start, while calculateStartPositions keeps the
        // current position as originalPosition, the target that update moves toward.
        if (withAnimation)
        {
            foreach (Element2D child in children)
            {
                Vector2 startpos = calculateStartPositions(child);

                child.x = startpos.x;
                child.y = startpos.y;
            }
        }

        if (screenId != string.Empty)
        {
            createNavigation(screenId);
        }
        else
        {
            mainMenu.mainMenu.alpha = 1.0f;
        }

        fadeIn = withAnimation;
    }

    internal void createNavigation(string Id)
    {
        if (navigationButton != null)
        {
            if (contains(navigationButton))
                removeChild(navigationButton);
            navigationButton = null;
        }
        navigationButton = new Element2D();
        // The label is lower-cased, prefixed with " > ", and placed 10 pixels right of the main
        // menu element at half opacity.
        Id = Id.ToLower();
        int navWidth;
        int navHeight;
        Texture2D navBitmap = GRPCore.Instance.textureUtility.TextToTexture2D(" > " + Id, out navWidth, out navHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._40, LCFont.Noa, -1, true, true);
        navigationButton.InitElement2D(new Vector2(mainMenu.mainMenu.x + mainMenu.mainMenu.width + 10, mainMenu.mainMenu.y), navBitmap);
        //name ID to prevent it from being deleted!
        navigationButton.nameID = "thisNameWillPreventItFromGoingHome";
        addChild(navigationButton);
        navigationButton.alpha = 0.5f;
    }

    /// <summary>
    /// Each child's originalPosition becomes its off-screen position, so update moves the children
    /// out and then disposes the screen.
    /// </summary>
    public void fadeOutScreen()
    {
        foreach (Element2D child in children)
        {
            Vector2 startpos = calculateStartPositions(child);

            child.originalPosition = startpos;
        }
        fadeIn = false;
        fadeOut = true;
    }

    /// <summary>
    /// Stores the child's current position as originalPosition, then picks an off-screen start from
    /// which third of the screen a reference point falls in.
    /// </summary>
    private Vector2 calculateStartPositions(Element2D child)
    {
        child.originalPosition = new Vector2(child.x, child.y);

        float thirdW = Screen.width / 3;
        float thirdH = Screen.height / 3;

        Vector2 smallestCoord = new Vector2(Screen.width, Screen.height);
        if (child.texture != null)
            smallestCoord = new Vector2(child.originalPosition.x + child.texture.width / 2, child.originalPosition.y + child.texture.height / 2);

        // The reference point starts at the child's texture centre, or at the far screen corner
        // when it has none. A textured descendant replaces a coordinate when its screen coordinate
        // is smaller, using its own centre.
        foreach (Element2D E in child.getAllChildren())
        {
            if (E.texture != null)
            {
                if (E.screenCoordinates.x < smallestCoord.x)
                    smallestCoord.x = E.screenCoordinates.x + E.maxWidth / 2;

                if (E.screenCoordinates.y < smallestCoord.y)
                    smallestCoord.y = E.screenCoordinates.y + E.maxHeight / 2;
            }
        }

        int widthPosition = Mathf.FloorToInt(smallestCoord.x / thirdW);
        int heightPosition = Mathf.FloorToInt((smallestCoord.y) / thirdH);

        Vector2 startOffsets = Vector2.zero;

        // The middle cell has no edge to come from, so it is sent to the top or bottom by which
        // half of the screen the point is in.
        if (widthPosition == 1 && heightPosition == 1)
        {
            if(smallestCoord.y <= Screen.height / 2)
                heightPosition = 0;
            else
                heightPosition = 2;
        }

        // E.g. on a 1200 by 900 screen, a point at (100, 450) is in column 0, row 1, so the child
        // starts at x = -(maxWidth + 50) with its own y and slides in from the left.
        if (heightPosition == 0)
        {
            startOffsets.y -= child.maxHeight + 50;
        }
        else if (heightPosition == 1)
        {
            startOffsets.y = child.y;
        }
        else
        {
            startOffsets.y += Screen.height + 50;
        }

        if (widthPosition == 0)
        {
            startOffsets.x -= child.maxWidth + 50;
        }
        else if (widthPosition == 1)
        {
            startOffsets.x = child.x;
        }
        else
        {
            startOffsets.x = Screen.width + 50;
        }

        return startOffsets;
    }

    public virtual void disposeScreen()
    {
        // Also removes the navigation label.
        removeAllChildren();

        this.isCreated = false;
        fadeOut = false;
    }

    virtual public void OnGui()
    {
    }

    public bool playingAnimation
    {
        get
        {
            if (fadeIn || fadeOut)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Each frame, every child moves a share of its remaining distance to originalPosition; at
    /// fade-in speed 10 and a 0.016-second frame that share is 16 percent, so motion slows near the
    /// target.
    /// </summary>
    virtual public void update()
    {
        if (fadeIn || fadeOut)
        {
            int isNotDone = children.Count;
            foreach (Element2D child in children)
            {
				float dx = child.originalPosition.x - child.x;
				float dy = child.originalPosition.y - child.y;

                float fadeSpeedMod = 0.0f;
                float endSnapping = 0.0f;

                if (fadeIn)
                {
                    endSnapping = fadeInSnap;
                    fadeSpeedMod = fadeInSpeedMod;
                }

                if (fadeOut)
                {
                    endSnapping = fadeOutSnap;
                    fadeSpeedMod = fadeOutSpeedMod;
                }

                child.x += (dx * Time.deltaTime * fadeSpeedMod);
                child.y += (dy * Time.deltaTime * fadeSpeedMod);

                // A child snaps once both axis distances fall under the snap value: 2 pixels
                // sliding in, 10 sliding out.
                if (Mathf.Abs(dx) < endSnapping && Mathf.Abs(dy) < endSnapping)
                {
                    child.x = child.originalPosition.x;
                    child.y = child.originalPosition.y;

                    isNotDone--;
                }
            }

            // Once every child has snapped, the main menu is told; a fade-out first disposes the
            // screen, which removes its children.
            if (isNotDone == 0)
            {
                if (fadeIn)
                {
                    mainMenu.screenFadeCompleet(true);
                    fadeIn = false;
                }

                if (fadeOut)
                {
                    disposeScreen();
                    mainMenu.screenFadeCompleet(false);
                    fadeOut = false;
                }
            }
        }
    }

    virtual public void handleButtons(string buttonName)
    {
        //just to add abillity to override
    }

    public bool created {
        get {
            return isCreated;
        }
    }

    public Element2D getNavigationButton()
    {
        return navigationButton;
    }
}
