/*
 * Shows a badge unlock over the HUD and leaves a clickable corner label behind. CreateBadgePopup
 * builds a stewardess sprite and a badge element. AnimateBadgeAndBounce then slides the stewardess
 * in, pulses the badge, flies it to the right edge, removes both and adds the corner label, which
 * BounceCornerElement bobs. While the bounce runs, isBouncing stops Update from pinning the
 * label's y. Tapping the label pauses game time and opens a choice window whose answer either
 * resumes play or leaves for the badge screen on the main menu.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class AchievementPopup : Element2D
{
    private SpriteViewElement stewardess;
    private GameObject stewardessSprite;
    private Element2D cornerElement;
    private AchievementContent AC;
    /// <summary>
    /// Reset to the screen height each time a badge is built; the stewardess sprite is sized to
    /// this height.
    /// </summary>
    private int stewardesFinalHeight;
    private Element2D achievementElement;
    private bool isBouncing;
    public bool animating;
    /// <summary>
    /// Kept so that choice 2 opens the badge screen on the badge shown last.
    /// </summary>
    private string lastCompletedBadge = string.Empty;
    private float animationTime=2;
    private float standStillTime=0.5f;
    /// <summary>
    /// Taken once when the popup is constructed, so a later change in screen height does not move
    /// the label's resting y.
    /// </summary>
    private float startYOpen = Screen.height - 230;
    /// <summary>
    /// Set by setVisible; Update combines it with the HUD state.
    /// </summary>
    private bool isVisible = true;


    public AchievementPopup()
    {
        InitElement2D(Vector2.zero, null);
        // AC supplies the achievement visuals that are searched by badge id.
        AC = new AchievementContent();
    }
    /// <summary>
    /// FOR DEBUG USE
    /// </summary>
    public void CreateRandomPopup()
    {
        // Random.Range with int arguments excludes the upper bound, so the index falls within a
        // non-empty list.
        int index = Random.Range(0,AC.achievementVisuals.Count);

        // Marks the badge completed in ScoreManager before showing it.
        ScoreManager.Instance.completedAchievement(AC.achievementVisuals[index].id);
        CreateBadgePopup(AC.achievementVisuals[index].id);
    }
    /// <summary>
    /// Main function to create achievement badge and play animation
    /// </summary>
    /// <param name="badgeID">Badge ID</param>
    public void CreateBadgePopup(string badgeID)
    {
        createBadgeAchievement(badgeID);
        lastCompletedBadge = badgeID;

        // The whole show runs as a coroutine hosted by the HUD manager.
        AMCore.Instance.hudManager.StartCoroutine(AnimateBadgeAndBounce());
    }
    public override void Update()
    {
        // While no bounce is running, the corner label is pinned to startYOpen every frame.
        if (!isBouncing && cornerElement != null)
        {
            cornerElement.y = startYOpen;
        }
        HudManager hud = AMCore.Instance.hudManager;
        // The popup is shown only while the settings panel is collapsed, the route wizard is
        // disabled and setVisible last received true. A missing HUD, settings panel or route
        // wizard hides it.
        if (hud != null && hud.settingsPanel!=null && !hud.settingsPanel.isExpanded && AMCore.Instance.routeWizard!=null && !AMCore.Instance.routeWizard.isEnabled && isVisible)
        {
            this.visible = true;
        }else
        {
            this.visible = false;
        }
    }
    public bool handleClick(string tappedElement)
    {
        // Only the corner title with nameID "Achievement_Popup" reacts, and only when no choice
        // window is already open, so repeated taps don't subscribe the handler twice.
        if (tappedElement=="Achievement_Popup" && !AMCore.Instance.hudManager.choiceWindow.isOpen)
        {
            AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("UnlockedBadgeBody"),DictionaryDeserializer.GetText("No"),DictionaryDeserializer.GetText("Yes"),null,null,true,false,false);
            // The handler is added to a static event here and removed again in onChoiceMade on
            // choices 1 and 2.
            ChoiceWindow.OnChoiceMade += onChoiceMade;

            GameTime.Pause();
            // True tells the caller that the tap was handled here.
            return true;
        }
        return false;
    }
    private void onChoiceMade(int choice)
    {
        // Choice 1 resumes game time and closes the window.
        if (choice == 1)
        {
            GameTime.Resume();
          
            ChoiceWindow.OnChoiceMade -= onChoiceMade;
            AMCore.Instance.hudManager.choiceWindow.close();
        }
        else if (choice == 2)
        {
            ChoiceWindow.OnChoiceMade -= onChoiceMade;
            AMCore.Instance.hudManager.choiceWindow.close();
            // Choice 2 closes the window and starts a coroutine on the scene transition manager.
            // That coroutine goes to the main menu and opens the last badge.
            GRPCore.Instance.sceneTransitionManager.StartCoroutine(WaitForMainMenuAndShowBadge(lastCompletedBadge));
        }
        // Any non-zero choice removes the corner label along with all other children. Nulling
        // cornerElement lets the next animation create a fresh label.
        if (choice!=0)
        {
            removeAllChildren();
            cornerElement = null;
        }
    }
    private void createBadgeAchievement(string badgeID)
    {
        float cx = Screen.width / 2;
        float cy = Screen.height / 2;

        stewardesFinalHeight = Screen.height;
        float bgHeight = 0;
        float stewardessWidth = 0;

        // The previous stewardess element and its sprite object are removed first, so repeated
        // popups don't pile up.
        if (stewardess != null)
        {
            removeChild(stewardess, true);
        }


        if (stewardessSprite != null)
        {
            Object.Destroy(stewardessSprite);
        }

        stewardess = new SpriteViewElement();
        stewardessSprite = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Sprites/StewardessAnimPrefab"), Vector3.zero, Quaternion.identity);
        if (stewardessSprite != null)
        {
            SpriteRenderer spriteRederer = stewardessSprite.GetComponentInChildren<SpriteRenderer>();
            if (spriteRederer != null)
            {
                stewardess.SetTargetSprite(spriteRederer, Screen.width, stewardesFinalHeight);
            }
        }
        this.addChild(stewardess);
        SpriteRenderer spriteRenderer = stewardessSprite.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null && spriteRenderer.sprite != null)
        {
            float originalScale = spriteRenderer.sprite.textureRect.width / spriteRenderer.bounds.size.x;
            bgHeight = stewardesFinalHeight;
            // The width follows the sprite's aspect ratio at full screen height. For example, a
            // 512x1024 sprite on a 768-pixel-high screen gives 512*768/1024 = 384.
            stewardessWidth = (float)spriteRenderer.sprite.rect.width * stewardesFinalHeight / ((float)spriteRenderer.sprite.textureRect.height);
            if (DebugMaster.LOGS_LEVEL >= 3)
            {
                Debug.Log("Size is " + spriteRenderer.sprite.rect.width + ", " + spriteRenderer.sprite.rect.height);
            }
        }
        else
        {
            // Without a sprite, bgHeight falls back to 0.625 of the screen height and
            // stewardessWidth stays 0.
            bgHeight = (float)Screen.height * 0.5f / 0.8f;
        }

        if (achievementElement == null)
        {
            achievementElement = new Element2D();
        }

        // The first visual whose id matches is used, and its first completed picture names the
        // texture to load.
        string key = AC.achievementVisuals.Find(item => item.id == badgeID).completedPictures[0];
        Texture2D achievementTex = GRPCore.Instance.textureLoader[key];
        if (achievementTex == null)
        {
            // A texture the loader doesn't return falls back to the locked default badge.
            achievementTex = GRPCore.Instance.textureLoader["Badge_AE_Locked_Default"];
        }
        // Positions the 128-pixel badge. For example, on a 1024x768 screen with a 384-wide
        // stewardess, x = 512-64+384 = 832 and y = 768-0.8*768-64 = 89.6.
        Vector2 customPos = new Vector2(cx - 64f + stewardessWidth, (float)Screen.height - (bgHeight * 0.8f) - 64f);
        achievementElement.InitElement2D(customPos, achievementTex);
        achievementElement.height = achievementElement.width = 128f;
        achievementElement.scaleMode = ScaleMode.ScaleToFit;
        this.addChild(achievementElement);
    }
    public void createCornerElement()
    {
        int textWidth = 0;
        int textHeight = 0;

        float cy = startYOpen;
        if (CardManager.currentCardType != CurrentCardType.oneWayCard)
        {
            cy=startYOpen;
        }

        // The title is rendered to a texture first, because its measured width and height size the
        // windows built around it. The outer window sits at Screen.width - textWidth - 40 and is
        // textWidth + 20 wide, which leaves 20 pixels to the screen edge.
        Texture2D unlockTitle = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("UnlockedBadgeTitle"), out textWidth, out textHeight, ColorHelper.HexToColor("#ffffff"), LCFontSize._24, LCFont.Noa, -1, true, true, false);

        //// BG
        cornerElement = NineSliceHelper.nineSliceWindow(new Vector2(Screen.width - textWidth - 40, cy), textWidth + 20, textHeight + 14, 1, ColorHelper.HexToColor("#ffffff"));

        // textBG
        Element2D textBG = NineSliceHelper.nineSliceWindow(new Vector2(2, 2), textWidth + 16, textHeight, 1, ColorHelper.HexToColor("#e37222"), "");
        // The orange inner window is inset by 2 pixels inside the white outer one.
        cornerElement.addChild(textBG);

        //// title
        Element2D title = new Element2D();
        title.InitElement2D(new Vector2(10, 5), unlockTitle);
        // This nameID is what handleClick matches on.
        title.nameID = "Achievement_Popup";
        cornerElement.addChild(title);
    }

    IEnumerator AnimateBadgeAndBounce()
    {
        if (achievementElement != null)
        {
            animating = true;
            // The phase lengths are: stewardess slide, badge grow, badge settle, hold, badge
            // flight, and stewardess fade.
            float timeAnim0 = 0.5f;
            float timeAnim1 = 0.5f;
            float timeAnim2 = 0.1f;
            float timeAnim3 = 0.5f;
            float timeAnim4 = 0.4f;
            float timeAnim5 = 0.5f;

            Vector2 initSize = new Vector2(achievementElement.width, achievementElement.height);
            Vector2 targSize = new Vector2(achievementElement.width * 1.2f, achievementElement.height * 1.2f);
            Vector2 initPos = new Vector2(achievementElement.x, achievementElement.y);
            Vector2 targPos = new Vector2(Screen.width - 40, startYOpen);

            achievementElement.width = 0;
            achievementElement.height = 0;
            stewardess.alpha = 0;

            // The stewardess starts at y = Screen.height and rises by its own height, centred
            // horizontally.
            Vector2 initStewardPos = new Vector2((Screen.width / 2) - (stewardess.width / 2), Screen.height);
            Vector2 targStewardPos = new Vector2((Screen.width / 2) - (stewardess.width / 2), Screen.height - stewardess.height);

            float lerpT = 0f;
            while (lerpT < 1)
            {
                lerpT += Time.deltaTime / (timeAnim0);
                Vector2 currentPos = Vector2.Lerp(initStewardPos, targStewardPos, MathHelper.LerpEase(lerpT));
                stewardess.x = currentPos.x;
                stewardess.y = currentPos.y;
                // Alpha reaches 1 one third of the way through the slide.
                stewardess.alpha = Mathf.Clamp01(lerpT * 3);

                yield return new WaitForEndOfFrame();
            }

            if (stewardess != null && stewardess.spriteRenderer!=null)
            {
                StewardessBadge anim = stewardess.spriteRenderer.GetComponent<StewardessBadge>();
                if (anim != null)
                {
                    anim.StartAnimation();
                }
            }

            lerpT = 0f;
            while (lerpT < 1)
            {
                lerpT += Time.deltaTime / (timeAnim1);
                // The badge grows from nothing to 1.2 times its size.
                Vector2 currentSize = Vector2.Lerp(Vector2.zero, targSize, MathHelper.LerpEase(lerpT));

                achievementElement.width = currentSize.x;
                achievementElement.height = currentSize.y;
                // The offset keeps the badge centred where it was. At 153.6 pixels wide from 128,
                // the offset is 12.8, so x moves left by 12.8.
                Vector2 offset = new Vector2((currentSize.x - initSize.x) / 2, (currentSize.y - initSize.y) / 2);
                achievementElement.x = initPos.x - offset.x;
                achievementElement.y = initPos.y - offset.y;

                yield return new WaitForEndOfFrame();
            }

            lerpT = 0f;
            while (lerpT < 1)
            {
                lerpT += Time.deltaTime / (timeAnim2);
                // The badge shrinks back to its original size linearly and is then set exactly,
                // because lerpT usually passes 1 on the last frame.
                Vector2 currentSize = Vector2.Lerp(targSize, initSize, lerpT);

                achievementElement.width = currentSize.x;
                achievementElement.height = currentSize.y;
                Vector2 offset = new Vector2((currentSize.x - initSize.x) / 2, (currentSize.y - initSize.y) / 2);
                achievementElement.x = initPos.x - offset.x;
                achievementElement.y = initPos.y - offset.y;

                yield return new WaitForEndOfFrame();
            }
            achievementElement.width = initSize.x;
            achievementElement.height = initSize.y;

            yield return new WaitForSeconds(timeAnim3);

            lerpT = 0f;
            float lerpT2 = 0f;
            // The loop runs until both the 0.4 s badge flight and the 0.5 s stewardess fade have
            // finished. Each part stops updating once its own t passes 1.
            while (lerpT < 1 || lerpT2 < 1)
            {
                lerpT += Time.deltaTime / (timeAnim4);
                lerpT2 += Time.deltaTime / (timeAnim5);

                if (lerpT < 1)
                {
                    Vector2 currentSize = Vector2.Lerp(initSize, Vector2.zero, lerpT);

                    achievementElement.width = currentSize.x;
                    achievementElement.height = currentSize.y;
                    achievementElement.alpha = MathHelper.LerpEase(1f - lerpT);
                    // While it shrinks and fades, the badge flies toward (Screen.width - 40,
                    // startYOpen).
                    Vector2 currentPos = Vector2.Lerp(initPos, targPos, lerpT);
                    achievementElement.x = currentPos.x;
                    achievementElement.y = currentPos.y;
                }
                if (lerpT2 < 1)
                {
                    stewardess.alpha = 1 - Mathf.Min(1f, lerpT2);
                }

                yield return new WaitForEndOfFrame();
            }
        }
        // Cleanup also runs when no badge element existed and the animation was skipped.
        removeChild(achievementElement, true);
        achievementElement = null;

        removeChild(stewardess, true);
        stewardess = null;
        if (stewardessSprite != null)
        {
            Object.Destroy(stewardessSprite);
        }
        animating = false;
        // A corner label left from an earlier badge is reused rather than rebuilt, but the bounce
        // restarts every time.
        if (cornerElement == null)
        {
            createCornerElement();
            addChild(cornerElement);
        }
        AMCore.Instance.hudManager.StartCoroutine(BounceCornerElement());
    }
    /// <summary>
    /// Waits one frame at a time until the scene transition manager reports the main menu, then
    /// opens the badge screen with the given badge id.
    /// </summary>
    IEnumerator WaitForMainMenuAndShowBadge(string lastCompletedBadge)
    {
        GRPCore.Instance.sceneTransitionManager.GotoMainMenu();
        while (GRPCore.Instance.sceneTransitionManager.currentScene != SceneTransitionManager.GameScene.mainMenu)
        {
            yield return new WaitForEndOfFrame();
        }
        GRPCore.Instance.mainMenu.switchToScreen(typeof(BadgeScreen), lastCompletedBadge);        
    }
    IEnumerator BounceCornerElement()
    {
        // Setting isBouncing hands control of the label's y from Update to this loop for
        // animationTime seconds.
        isBouncing = true;
        float count = 0f;
        while (count < animationTime)
        {
            if (cornerElement != null)
            {
                float max = 20f;
                // The label sits 20 - 20*LerpBounce(t) below startYOpen's value in y, with t
                // running from 0 to 1 over 2 s. Where LerpBounce gives 1, the label is at
                // startYOpen. Where it gives 0, the label is 20 less.
                cornerElement.y = startYOpen - (max - MathHelper.LerpBounce(count / animationTime) * 20);
                yield return new WaitForEndOfFrame();
            }
            // If cornerElement is null, nothing yields, so count keeps adding the same deltaTime
            // and the loop ends within one frame.
            count += Time.deltaTime;
        }

        isBouncing = false;
    }
    /// <summary>
    /// After waiting standStillTime, this moves the element toward (Screen.width - 200,
    /// Screen.height - 200) over animationTime while fading it to 0.2 alpha and shrinking it to 10
    /// pixels.
    /// </summary>
    IEnumerator MoveToPositionAndBlink(Element2D movingElement)
    {
        addChild(movingElement);
        float count = 0f;
        float startX = movingElement.x;
        float startY = movingElement.y;
        float startWidth = movingElement.width;
        float endX = Screen.width - 200;
        float endY = Screen.height - 200;

        yield return new WaitForSeconds(standStillTime);
        while (count < animationTime)
        {
            movingElement.x = Mathf.Lerp(startX, endX, count / animationTime);
            movingElement.y = Mathf.Lerp(startY, endY, count / animationTime);
            movingElement.alpha = Mathf.Lerp(1f, 0.2f, count / animationTime);
            movingElement.width = Mathf.Lerp(startWidth, 10, count / animationTime);
            // The height is also lerped from startWidth, so the element ends as a 10x10 square
            // whatever its starting height was.
            movingElement.height = Mathf.Lerp(startWidth, 10, count / animationTime);

            yield return new WaitForEndOfFrame();
            count += Time.deltaTime;
        }

        removeChild(movingElement);
        if (cornerElement == null)
        {
            // The fallback corner label uses the locked city badge texture and the same nameID, so
            // taps on it still reach handleClick. The HUD then blinks it.
            cornerElement = new Element2D();
            cornerElement.InitElement2D(new Vector2(endX, endY), GRPCore.Instance.textureLoader["Badge_City_Locked"]);
            cornerElement.nameID = "Achievement_Popup";
            addChild(cornerElement);
        }
        AMCore.Instance.hudManager.startBlinking("Achievement_Popup", true, 1f, 1f);
    }
    public void setVisible(bool visiblity)
    {
        isVisible = visiblity;
        // Showing the popup again replays the bounce.
        if (visiblity)
        {
            AMCore.Instance.hudManager.StartCoroutine(BounceCornerElement());
        }
    }
}
