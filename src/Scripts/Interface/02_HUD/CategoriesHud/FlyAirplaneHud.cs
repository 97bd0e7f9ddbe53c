/*
 * Builds and runs a heads-up display made of an element tree: a background centred at the top,
 * three text label/value pairs for rings, time left and credits won, and a large centred special
 * message. The constructor renders each label to a texture once and lays it out. Callers then push
 * new strings through the set methods, which re-render a value texture and, for rings and money,
 * re-align the pair against the right screen edge. Update runs the special-message timer only
 * while the HUD is visible: it shakes the message briefly, then holds it still, then hides it once
 * its duration passes.
 */
using UnityEngine;

public class FlyAirplaneHud : Element2D
{
    // Container
    private Element2D mainContainer;
    /// <summary>
    /// Background panel built from the HUD background texture; its y (0) is the anchor that each
    /// label's vertical offset is added to.
    /// </summary>
    private Element2D mainPanel;
    private Element2D labelRings;
    private Element2D labelRingsValue;
    private Element2D labelTime;
    private Element2D labelTimeValue;
    private Element2D labelMoney;
    private Element2D labelMoneyValue;
    /// <summary>
    /// Large message centred below the panel; HandleSpecialMessage moves it around originalPosition
    /// and hides it when its time runs out.
    /// </summary>
    public Element2D specialMessageLabel;

    /// <summary>
    /// Seconds since the last setSpecialMessage. It is advanced in HandleSpecialMessage, which
    /// Update calls only while the HUD is visible, so the timer pauses while the HUD is hidden.
    /// </summary>
    private float specialMessageElapsedTime = 0f;

    /// <summary>
    /// Pixel widths of the label and value textures, kept so setRingsValue and setMoneyValue can
    /// right-align each pair without rendering the label text again.
    /// </summary>
    private float ringsLabelWidth;
    private float ringsValueWidth;
    private float scoreLabelWidth;
    private float scoreValueWidth;

    private Vector2 positionOffset = new Vector2(0f, 0f);
    /// <summary>
    /// Default message lifetime in seconds; setSpecialMessage overwrites it on every call, and the
    /// first tenth of it is the shake phase.
    /// </summary>
    private float specialMessageDuration = 2.5f;
    /// <summary>
    /// Largest random offset, in pixels on each axis, applied around originalPosition on every
    /// frame of the shake phase.
    /// </summary>
    private float maxShakeDisplaceValue = 4.5f;
    private float specialMessageOffsetY = 150f;
    /// <summary>
    /// textSpacing is the gap between a label and its value, and textPadding is the gap between the
    /// value and the right screen edge; both are used only to right-align the rings and money
    /// pairs.
    /// </summary>
    private float textSpacing = 5f;
    private float textPadding = 20f;

    /**
     *                      FlyAirplaneHud
     *                              
     *  Constructor
     *  
    **/
    public FlyAirplaneHud()
    {
        // Initial gap from the right screen edge for the rings and credits labels. The credits
        // label adds 20 back, so its right edge starts 30 pixels from the edge. Both labels are
        // moved again by the first setRingsValue or setMoneyValue call.
        float globalOffsetX = 50; 

        // Container
        InitElement2D(Vector2.zero);
        mainContainer = new Element2D();
        mainContainer.InitElement2D(new Vector2(positionOffset.x, positionOffset.y));
        mainContainer.visible = true;
        this.addChild(mainContainer);

        // Main Panel 
        mainPanel = new Element2D();
        // Centres the background horizontally with integer halves: on a 1280-wide screen, a
        // 600-wide texture lands at x = 640 - 300 = 340, y = 0.
        mainPanel.InitElement2D(new Vector2((Screen.width / 2) - AMCore.Instance.libraries.airportGUI.FlyMinigameHudBkg.width / 2, 0), AMCore.Instance.libraries.airportGUI.FlyMinigameHudBkg);
        mainPanel.visible = false;
        mainContainer.addChild(mainPanel);

        // Shared out targets for every TextToTexture2D call below. Each call overwrites them, so
        // any width needed later is copied out right after its own render.
        int textWidth = 0;
        int textHeight = 0;

        // Labels - Rings
        var ringsLabelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        DictionaryDeserializer.GetText("PassedRingsFlyingHud"),
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        labelRings = new Element2D();
        labelRings.InitElement2D(
                                            new Vector2(
                                                Screen.width - textWidth - globalOffsetX, mainPanel.y + 16
                                            ),
                                            ringsLabelTexture
                                        );

        // Stored so the value element can be placed at labelRings.x plus this width, directly
        // after the label text.
        labelRings.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelRings);
        // Copied now because the next render overwrites textWidth; setRingsValue needs it to place
        // the label to the left of the value.
        ringsLabelWidth = textWidth;

        // Labels - Rings - Value
        var ringsLabelValueTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        labelRingsValue = new Element2D();
        labelRingsValue.InitElement2D(
                                            new Vector2(
                                                labelRings.x + labelRings.textToTextureSize.x, mainPanel.y + 16
                                            ),
                                            ringsLabelValueTexture
                                        );

        labelRingsValue.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelRingsValue);

        // Labels - Time
        var timeLabelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        DictionaryDeserializer.GetText("TimeLeftFlyingHud"),
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._24,
                                                        LCFont.Noa);

        labelTime = new Element2D();
        // Centres the time label horizontally. Its value is never re-aligned afterwards, so the
        // value stays just to the right of this centred label.
        labelTime.InitElement2D(
                                            new Vector2(
                                                (Screen.width / 2) - (textWidth/2),
                                                mainPanel.y + 13
                                            ),
                                            timeLabelTexture
                                        );

        labelTime.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelTime);

        // Labels - Time - Value
        var timeLabelValueTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._24,
                                                        LCFont.Noa);

        labelTimeValue = new Element2D();
        labelTimeValue.InitElement2D(
                                            new Vector2(
                                                labelTime.x + labelTime.textToTextureSize.x,
                                                mainPanel.y + 13
                                            ),
                                            timeLabelValueTexture
                                        );

        labelTimeValue.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelTimeValue);

        // Labels - Money
        string creditsWonLabelText = DictionaryDeserializer.GetText("CreditsWonFlyingGame") + " ";
        var moneyLabelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        creditsWonLabelText,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        labelMoney = new Element2D();
        labelMoney.InitElement2D(
                                            new Vector2(
                                                Screen.width - textWidth - globalOffsetX + 20, mainPanel.y + 45
                                            ),
                                            moneyLabelTexture
                                        );

        labelMoney.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelMoney);
        // This width includes the trailing space; setMoneyValue adds textSpacing on top of it.
        scoreLabelWidth = textWidth;

        // Labels - Money - Value
        var moneyLabelValueTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        labelMoneyValue = new Element2D();
        labelMoneyValue.InitElement2D(
                                            new Vector2(
                                                labelMoney.x + labelMoney.textToTextureSize.x, mainPanel.y + 45
                                            ),
                                            moneyLabelValueTexture
                                        );

        labelMoneyValue.textToTextureSize = new Vector2(textWidth, textHeight);
        mainContainer.addChild(labelMoneyValue);

        // Labels - Special Message
        var specialMessageLabelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._40,
                                                        LCFont.Noa);

        specialMessageLabel = new Element2D();
        // Centred using the width of the empty placeholder; setSpecialMessage re-centres it for
        // each real message.
        specialMessageLabel.InitElement2D(
                                            new Vector2(
                                                (Screen.width / 2) - (textWidth / 2),
                                                mainPanel.y + specialMessageOffsetY
                                            ),
                                            specialMessageLabelTexture
                                        );

        specialMessageLabel.textToTextureSize = new Vector2(textWidth, textHeight);
        // Visible from the start with an empty texture, so the timer runs against an empty message
        // until the first setSpecialMessage call or until the duration passes.
        specialMessageLabel.visible = true;
        mainContainer.addChild(specialMessageLabel);

        // The whole HUD starts hidden, and Update won't advance the message timer until a caller
        // passes true to Show.
        Show(false);
    }

    /**
    *                      FlyAirplaneHud
    *                          Show
    *  Enables or disables the container element. This container should be the base element for this Hud
    *  Param:
    *   val:bool State
    **/
    public void Show(bool val)
    {
        // Sets the root element's visibility, which Update also checks to decide whether to run
        // the message timer.
        visible = val;
    }

    public override void Update()
    {
        base.Update();

        if (visible)
        {
            HandleSpecialMessage();
        }
    }

    /// <summary>
    /// Shows or hides the six score labels and sets the card manager to the opposite state; the
    /// panel and the special message are left as they are.
    /// </summary>
    public void ShowScores(bool val)
    {
        AMCore.Instance.hudManager.cardManager._visible = !val;
        labelRings.visible = val;
        labelRingsValue.visible = val;
        labelTime.visible = val;
        labelTimeValue.visible = val;
        labelMoney.visible = val;
        labelMoneyValue.visible = val;
    }

    /// <summary>
    /// Runs one frame of the message's three phases: shake, steady, hidden.
    /// </summary>
    private void HandleSpecialMessage()
    {
        specialMessageElapsedTime += Time.deltaTime;

        // With the default 2.5 s duration, the message shakes while elapsed < 0.25 s and holds
        // still until 2.5 s; any later frame hides it. It stays hidden until setSpecialMessage
        // resets the timer.
        if (specialMessageElapsedTime < (specialMessageDuration / 10)) // First 10% of Duration Time
        {
            // Each frame picks a fresh offset in [-4.5, 4.5] on each axis from the anchor, not
            // from the previous frame, so the jitter never drifts.
            specialMessageLabel.x = specialMessageLabel.originalPosition.x + Random.Range(-maxShakeDisplaceValue, maxShakeDisplaceValue);
            specialMessageLabel.y = specialMessageLabel.originalPosition.y + Random.Range(-maxShakeDisplaceValue, maxShakeDisplaceValue);
        }
        else if (specialMessageElapsedTime > specialMessageDuration)
        {
            specialMessageLabel.visible = false;
        }
        else
        {
            // Snaps back to the anchor so the last shake offset doesn't persist.
            specialMessageLabel.x = specialMessageLabel.originalPosition.x;
            specialMessageLabel.y = specialMessageLabel.originalPosition.y;
        }
    }

    public void setMoneyValue(string val)
    {
        int textWidth = 0;
        int textHeight = 0;
        // Concatenating with string.Empty turns a null val into empty text.
        var textTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty + val,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        // Re-initialises the value element with the new texture at its originalPosition; its x is
        // then overwritten below.
        labelMoneyValue.InitElement2D(labelMoneyValue.originalPosition, textTexture);
        scoreValueWidth = textWidth;

        // Right-aligns the pair: the value ends textPadding from the edge, and the label ends
        // textSpacing before the value. On a 1280-wide screen with a label width of 150 and a
        // value width of 40, label x = 1280-150-40-5-20 = 1065 and value x = 1280-40-20 = 1220, so
        // the label's right edge at 1215 leaves a 5-pixel gap.
        labelMoney.x = Screen.width - scoreLabelWidth - scoreValueWidth - textSpacing - textPadding;
        labelMoneyValue.x = Screen.width - scoreValueWidth - textPadding;
    }

    public void setTimeValue(string val)
    {
        int textWidth = 0;
        int textHeight = 0;
        var textTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty + val,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._24,
                                                        LCFont.Noa);

        // Only the texture changes; the value keeps its constructor position, and the rendered
        // width goes unused.
        labelTimeValue.InitElement2D(labelTimeValue.originalPosition, textTexture);
    }

    public void setRingsValue(string val)
    {
        int textWidth = 0;
        int textHeight = 0;
        var textTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        string.Empty + val,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._20,
                                                        LCFont.Noa);

        labelRingsValue.InitElement2D(labelRingsValue.originalPosition, textTexture);
        ringsValueWidth = textWidth;

        // Same right-alignment as setMoneyValue, using the widths saved for the rings pair.
        labelRings.x = Screen.width - ringsLabelWidth - ringsValueWidth - textSpacing - textPadding;
        labelRingsValue.x = Screen.width - ringsValueWidth - textPadding;
    }

    public void setSpecialMessage(string msg, float duration = 2.5f)
    {
        specialMessageDuration = duration;
        // Resetting the timer restarts the shake phase even if a previous message is still
        // showing, and the next line makes a hidden label visible again.
        specialMessageElapsedTime = 0f;
        specialMessageLabel.visible = true;

        int textWidth = 0;
        int textHeight = 0;
        var specialMessageLabelTexture = GRPCore.Instance.textureUtility.TextToTexture2D(
                                                        msg,
                                                        out textWidth,
                                                        out textHeight,
                                                        Color.white,
                                                        LCFontSize._40,
                                                        LCFont.Noa);

        // Re-centred from the new text's width with integer halves; for example, a 300-wide
        // message on a 1280-wide screen starts at x = 640 - 150 = 490.
        specialMessageLabel.InitElement2D(
                                            new Vector2(
                                                (Screen.width / 2) - (textWidth / 2),
                                                mainPanel.y + specialMessageOffsetY
                                            ),
                                            specialMessageLabelTexture
                                        );

        // Must come after InitElement2D: HandleSpecialMessage shakes around and snaps back to
        // originalPosition, so it has to hold the newly centred position.
        specialMessageLabel.originalPosition = new Vector2(specialMessageLabel.x, specialMessageLabel.y);
    }
}
