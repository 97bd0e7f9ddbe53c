/*
 * Drives a horizontal, scrollable inventory bar that shows category root cards or item cards from
 * the store library and animates between them. A single animation state machine
 * (ChangeAnimationState plus the UpdateAnimations coroutine) sequences opening, closing, content
 * swaps and slider focusing: the public Open overloads and Close only request a state, and the
 * coroutine advances the state when its lerp reaches 1. Cards are laid out once per content
 * change, and their start positions are stored as anchors for the slide-in, drop-out and
 * notification bounce animations. Each frame, card content is created or deleted depending on
 * whether the card lies within the visible mask plus a margin. Inventory add and remove events and
 * HudListener clicks feed back into this same flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryBar : Element2D {
    /// <summary>
    /// Creates the shared helper only once, because it is static and marked DontDestroyOnLoad so it
    /// survives scene loads. The coroutine is started before CreateBasicElements, but it yields at
    /// the top of its loop before touching any element, so the elements exist by the time its body
    /// first runs.
    /// </summary>
    public InventoryBar() {
        if (helper == null) {//the helper only exists to Invoke invokes and start corooutines
            GameObject helperObject = new GameObject("InventoryBarHelper");
            helper = helperObject.AddComponent<InventoryBarHelper>();
            UnityEngine.Object.DontDestroyOnLoad(helperObject);
        }
        // Places the bar 220 pixels above the bottom edge of the screen; CreateBasicElements later
        // derives the mask height from this y.
        this.InitElement2D(new Vector2(0, (float)(Screen.height - 220)), null);
        AMCore.Instance.inventoryData.OnItemAdded += OnItemAdded;
        AMCore.Instance.inventoryData.OnItemRemoved += OnItemRemoved;
        helper.StartCoroutine(UpdateAnimations());
        this.CreateBasicElements();
    }

    /// <summary>
    /// Shared by every InventoryBar, since the bar itself is created with new and starts its
    /// coroutine on this helper.
    /// </summary>
    private static InventoryBarHelper helper = null;
    /// <summary>
    /// Unsubscribes the same handlers the constructor added. The animation coroutine ends on its
    /// next pass once isDisposed is true.
    /// </summary>
    public override void Dispose(bool unloadAllResources = false)
    {
        base.Dispose(unloadAllResources);
        AMCore.Instance.inventoryData.OnItemAdded -= OnItemAdded;
        AMCore.Instance.inventoryData.OnItemRemoved -= OnItemRemoved;
     }
    //-------------------------------
    //BASIC ELEMENTS
    private InventoryButtonContainer buttonContainer;
    private InventoryFilter filterPanel;
    /// <summary>
    /// Clipping group that the slider lives in; its groupWidth is the visible width used by the
    /// in-screen test and by slider focusing.
    /// </summary>
    private Element2D maskElement = null;
    /// <summary>
    /// Draggable row that holds every card; its x is the scroll offset, so a card's on-screen x is
    /// card.x plus this x.
    /// </summary>
    private DraggableElement2DContainer inventorySlider = null;
    /// <summary>
    /// Set last in CreateBasicElements; isOpen and the per-frame content update check it.
    /// </summary>
    private bool isCreated = false;
    //-------------------------------
    //CONTENT SETTINGS
    private int _verticalSpacing = 10;
    private int _horizontalSpacing = 10;
    private int _inScreenMargin = 150;//added distance to indicate if an element is in screen or not.
    private Color cardDrarkenColor = Color.gray;
    /// <summary>
    /// -1 means no filter is applied; other values index the filter bar of the current content
    /// type.
    /// </summary>
    public int currentFilterIdx = -1;
    /// <summary>
    /// The target* fields hold the requested content until the changeContentPopulate state consumes
    /// them in OpenAndFilter.
    /// </summary>
    private int targetFilterIdx = -1;
    //CONTENT MANIPULATION
    private List<InventoryBaseCard> inventoryCards = new List<InventoryBaseCard>();
    /// <summary>
    /// Visible cards of the previous content, kept alive only for their drop-out animation and
    /// disposed when the next state starts.
    /// </summary>
    private List<InventoryBaseCard> cardsToDispose = new List<InventoryBaseCard>();
    /// <summary>
    /// Visible cards of the new content that slide in from the right during opening or
    /// changeContentPopulate.
    /// </summary>
    private List<InventoryBaseCard> cardsToAnimate = new List<InventoryBaseCard>();
    //INVENTORY LOGIC
    public InventoryContentType currentContentType = InventoryContentType.None;
    /// <summary>
    /// Read only when changeContentPopulate starts; Open copies the requested type here while the
    /// old cards animate out.
    /// </summary>
    private InventoryContentType targetContentType = InventoryContentType.None;
    private string[] targetSearchKeys = null;
    private string targetFocusKey = null;
    private bool targetHighlightCard = false;
    /// <summary>
    /// Start and end x of the slider for the animateSlider state, eased between by
    /// AnimateVisualEllements.
    /// </summary>
    private float startSliderX = 0f;
    private float targetSliderX = 0;
    //ANIMATION STATES
    private bool blockedByAnimations = false;
    private InventoryAnimationState animationState = InventoryAnimationState.closed;
    /// <summary>
    /// Progress of the current state from 0 to 1; it reaches 1 after animationStateDuration
    /// seconds.
    /// </summary>
    private float animationStateLerp = 0f;
    private float animationStateDuration = 1f;
    /// <summary>
    /// Anchor positions per card, refreshed by PositionCards; the transition and notification
    /// animations lerp relative to these.
    /// </summary>
    private Dictionary<Element2D, Element2DSurrogate> animStartInfo = new Dictionary<Element2D, Element2DSurrogate>();
    //HIGHTLIGHTING
    private InventoryBaseCard highlightedCard = null;
    /// <summary>
    /// True while the darkening fade still has to advance; it is cleared once the fade reaches 0 or
    /// 1.
    /// </summary>
    private bool highLightedCardsFadeDirty = false;
    private bool highlightCardFadeIn = false;
    /// <summary>
    /// Fade amount: 0 leaves all cards white, 1 darkens every card except the highlighted one to
    /// cardDrarkenColor.
    /// </summary>
    private float highlightCardLerp = 0f;

    //NOTIFICATION STUFF
    private List<NotifiedCardSurrogate> notificationCardElements = new List<NotifiedCardSurrogate>();

    /// <summary>
    /// Stays true during opening, content changes, slider animation and closing; only the closed
    /// state counts as not open.
    /// </summary>
    public bool isOpen {
        get { return isCreated && animationState != InventoryAnimationState.closed; }
    }
    /// <summary>
    /// Only the open and closed states act on this call; while any transition runs, only the
    /// interface hiding and the analytics event happen. Analytics is sent only for a non-root type
    /// with a filter.
    /// </summary>
    public void Open(InventoryContentType contentType = InventoryContentType.Root, int filterIdx = -1, string focusCardKey = null, bool highlightFoundCard = false) {
        this.HideOtherInterfaceElements();
        this.targetSearchKeys = null;
        // When already open, the same type and filter only scroll to the focus key; anything else
        // clears the old cards and goes through changeContentClear and then changeContentPopulate.
        if (this.animationState == InventoryAnimationState.open) {
            this.targetFocusKey = focusCardKey;
            this.targetHighlightCard = highlightFoundCard;
            if (contentType == currentContentType && filterIdx == currentFilterIdx) {//let's just animate the slider:
                this.ChangeAnimationState(InventoryAnimationState.animateSlider);
            } else {
                this.targetContentType = contentType;
                this.targetFilterIdx = filterIdx;
                this.ClearOldContent();
                this.ChangeAnimationState(InventoryAnimationState.changeContentClear);
            }
        } else if (this.animationState == InventoryAnimationState.closed) {
            this.ChangeAnimationState(InventoryAnimationState.opening);
            this.OpenAndFilter(contentType, focusCardKey, null, filterIdx, highlightFoundCard);
        }

        if (contentType != InventoryContentType.Root && filterIdx > -1) {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + contentType + " - Filter", this.FilterToString(contentType, filterIdx), 0);
        }
    }

    /// <summary>
    /// Turns a filter index into the label sent with the analytics event. Example: Airports with
    /// index 2 gives "H - M"; index -1, an index past the end, or a type without a list gives an
    /// empty string.
    /// </summary>
    private string FilterToString(InventoryContentType contentType, int filterIdx) {
        if (filterIdx == -1) {
            return string.Empty;
        }
        string[] barNames = null;
        switch (contentType) {
            case InventoryContentType.Airplanes:
            barNames = new string[] { "Yours", "Short haul", "Medium haul", "Long haul" };
                break;
            case InventoryContentType.Airports:
                barNames = new string[] {"Yours", "A - G", "H - M", "N - S", "T - Z", "Sort by cost"};
                break;
            case InventoryContentType.Buildings:
                barNames = new string[] { "Yours", "Era", "Main buildings", "Upgrades", "Popularity buildings", "Repair buildings", "Landing points", "Luxury" };
                break;
        }
        // Guards the index against the array length so an unknown index yields an empty label.
        if (barNames != null && barNames.Length > filterIdx) {
            return barNames[filterIdx];
        }

        return string.Empty;
    }

    /// <summary>
    /// Search variant of Open: it always drops focus, highlighting and filter, because search
    /// results replace the filtered list.
    /// </summary>
    public void Open(InventoryContentType contentType, string[] searchKeys) {
        this.HideOtherInterfaceElements();
        this.targetFocusKey = null;
        this.targetHighlightCard = false;
        this.targetFilterIdx = this.currentFilterIdx = -1;
        if (this.animationState == InventoryAnimationState.open) {
            this.ClearOldContent();
            this.targetContentType = contentType;
            this.targetSearchKeys = searchKeys;
            this.ChangeAnimationState(InventoryAnimationState.changeContentClear);
        } else if (this.animationState == InventoryAnimationState.closed) {
            this.ChangeAnimationState(InventoryAnimationState.opening);
            this.OpenAndFilter(contentType, null, searchKeys, -1, false);
        }
    }
    /// <summary>
    /// Builds the card list for one content type and puts it on the slider. The source is chosen in
    /// priority order: Root cards, then a filter, then search keys, then the full presorted list.
    /// </summary>
    private void OpenAndFilter(InventoryContentType contentType, string focusKey, string[] searchKeys, int filterIdx, bool highlightFoundCard) {
        // Stops any drag in progress so the previous scroll momentum does not carry over to the
        // new content.
        this.inventorySlider.ResetDragging();
        if (contentType == InventoryContentType.Root) {
            inventoryCards = this.CreateRootCards();
        } else if (filterIdx != -1) {            
            // preSort is false here because SortListOnFilter decides the order itself.
            inventoryCards = InventoryFilterHelper.SortListOnFilter(filterIdx, contentType, CreateItemCards(contentType, false));
        } else if (searchKeys != null && searchKeys.Length > 0) {
            InventoryFilterHelper.FilterBySearchKeys(searchKeys, this.CreateItemCards(contentType, true), ref inventoryCards);
        } else {
            inventoryCards = CreateItemCards(contentType, true);
        }
        // The filter panel follows every content type, but only non-root types get a filter
        // background for the index.
        this.filterPanel.ShowFilter(contentType);
        if (contentType != InventoryContentType.Root) {
            this.filterPanel.changeBackground(filterIdx);
        }
        this.currentFilterIdx = filterIdx;
        // Close sets currentContentType to None, so the first open after closing always rebuilds
        // the icon and activates the slider.
        if (currentContentType != contentType) {
            currentContentType = contentType;
            buttonContainer.CreateIconAndText(contentType);
            this.inventorySlider.Activate();
        }
        // Must run before focusing, which reads card x and the slider width set here.
        PositionCards();
        if (!String.IsNullOrEmpty(focusKey)) {
            this.FocusSliderBySearchKey(focusKey, highlightFoundCard, true);
        }
        // Runs after focusing so content is created for the cards at the final slider position.
        this.UpdateInScreenContent();
        // Hides the now visible cards so they can slide in, which is why it comes after the
        // content update.
        this.SetCardsToAnimate();
    }

    /// <summary>
    /// Scrolls so the first card matching focusKey sits centered in the mask, either at once or by
    /// setting targetSliderX for the animateSlider state. With no match, the animated mode targets
    /// the current x, so the animation does not move.
    /// </summary>
    private void FocusSliderBySearchKey(string focusKey, bool highlightFoundCard, bool applyDirectToSlider) {
        InventoryBaseCard[] searchResults = InventoryFilterHelper.SearchCardByKey(this.inventoryCards, focusKey);
        if (searchResults.Length == 0) {
            if (!applyDirectToSlider) {
                this.targetSliderX = this.inventorySlider.x;
            }
        } else {
            InventoryBaseCard card = searchResults[0];
            if (highlightFoundCard) {
                this.StartHighlightingCard(card);
            }else{
                this.StopHighlightingCard();
            }
            // Example: groupWidth 1000 gives middle 500; a card at x 2000 with width 200 yields
            // -2000 - 100 + 500 = -1600, and the card's center then sits at 500 inside the mask.
            float middleDistance = maskElement.groupWidth / 2f;
            // The clamp keeps the offset between middleDistance and -slider width + groupWidth -
            // middleDistance; with slider width 3000 and groupWidth 1000 that range is -2500 to
            // 500.
            float targetSliderPos = Mathf.Clamp(-card.x - card.CardWidth / 2f + middleDistance, -inventorySlider.width + maskElement.groupWidth - middleDistance, middleDistance);
            if (applyDirectToSlider) {
                this.inventorySlider.x = targetSliderPos;
            } else {
                this.targetSliderX = targetSliderPos;
            }
        }
    }
    
    /// <summary>
    /// Does nothing unless isOpen. The content type is set to None first so that the filter panel
    /// and button icon below are switched to their empty forms.
    /// </summary>
    public void Close() {
        if (this.isOpen) {
            this.currentContentType = InventoryContentType.None;
            this.ChangeAnimationState(InventoryAnimationState.closing);
            this.filterPanel.ShowFilter(this.currentContentType);
            AMCore.Instance.hudManager.showCardButtons();
            AMCore.Instance.hudManager.storePopup.Close();
            // Visible cards move to cardsToDispose and drop out during closing; off-screen ones
            // are deleted immediately.
            ClearOldContent();
            this.buttonContainer.ShowButton(InventoryButtonContainer.InventoryButtonsState.Default);
            this.buttonContainer.CreateIconAndText(this.currentContentType);
            notificationCardElements.Clear();
        }
    }
    #region buildingAndGrouping
    /// <summary>
    /// Hides the popups and card buttons that would overlap the bar; ShowOtherInterfaceElements
    /// restores them once the closed state is reached.
    /// </summary>
    private void HideOtherInterfaceElements() {
        AMCore.Instance.hudManager.achievementPopup.setVisible(false);
        AMCore.Instance.hudManager.cardManager.removeAllCards();
        AMCore.Instance.hudManager.hideCardButtons();
        if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport) {
            AMCore.Instance.hudManager.genericHudLabel.Show(false);
        } else if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world) {
        }
    }
    private void ShowOtherInterfaceElements() {
        AMCore.Instance.hudManager.achievementPopup.setVisible(true);
        if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport) {
            AMCore.Instance.hudManager.genericHudLabel.Show(true);
        } else if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world) {
        }
    }
    /// <summary>
    /// Builds the mask, slider, button column and filter panel once, from the constructor.
    /// </summary>
    private void CreateBasicElements() {
        int cardWidth = 90;
        int cardHeight = 60;

        this.maskElement = new Element2D();
        // The mask starts right of the button column: 10 * 3 + 60 = 90 pixels.
        this.maskElement.InitElement2D(new Vector2(this._horizontalSpacing * 3 + cardHeight, 0), null);
        this.maskElement.isGroup = true;
        // Example: on a 1280 by 720 screen the mask is 1280 - 90 = 1190 wide, and with the bar at
        // y 500 it is 720 - 500 = 220 high.
        this.maskElement.groupWidth = Screen.width - maskElement.x;
        this.maskElement.groupHeight = Screen.height - (this.y + maskElement.y);
        addChild(maskElement);

        this.inventorySlider = new DraggableElement2DContainer();
        // Kept hidden until inventorySlider.Activate is called in OpenAndFilter.
        this.inventorySlider.visible = false;
        this.inventorySlider.height = 200f;
        this.maskElement.addChild(inventorySlider);

        this.buttonContainer = new InventoryButtonContainer();
        this.buttonContainer.CreateAllButtons(cardHeight, cardWidth, this._horizontalSpacing * 2);

        this.addChild(buttonContainer);

        this.filterPanel = new InventoryFilter(_verticalSpacing);
        this.filterPanel.y = -50;
        this.addChild(this.filterPanel);
        this.isCreated = true;
    }
    /// <summary>
    /// Creates one card per store item of the matching store type, or per gift for Gifts. Any
    /// content type not listed in the switch, including Gifts, starts from the Airplanes store
    /// list.
    /// </summary>
    private List<InventoryBaseCard> CreateItemCards(InventoryContentType contentType, bool preSort) {
        List<InventoryBaseCard> newCards = new List<InventoryBaseCard>();
        AEStoreItemType typeFromContent = AEStoreItemType.Airplanes;
        switch (contentType) {
            case InventoryContentType.Airports:
                typeFromContent = AEStoreItemType.Airports;
                break;
            case InventoryContentType.Buildings:
                typeFromContent = AEStoreItemType.Buildings;
                break;
            case InventoryContentType.Miscellaneous:
                typeFromContent = AEStoreItemType.Miscellaneous;
                break;
        }
        List<AEStoreItem> dataObjects = AMCore.Instance.libraries.storeLibrary.GetStoreItems(typeFromContent);
        if (contentType == InventoryContentType.Gifts) {
            dataObjects = StoreGiftHelper.GetStoreItems();
        }

        for (int i = 0; i < dataObjects.Count; i++) {
            InventoryItemCard newCard = null;
            if (contentType != InventoryContentType.Gifts) {
                // The card ID "Inventory_Item_" plus the list index is what HandleClick rebuilds
                // to find the clicked card.
                newCard = new InventoryItemCard(dataObjects[i], "Inventory_Item_" + i, true);
            } else {
                newCard = new InventoryGiftCard(dataObjects[i], "Inventory_Item_" + i, true);
            }
            newCards.Add(newCard);
        }
        // Item lists show a Back button to return to the root cards; CreateRootCards shows Close
        // instead.
        this.buttonContainer.ShowButton(InventoryButtonContainer.InventoryButtonsState.Back);
        // Airports sort by title, Airplanes by unlock year, Buildings by era; Miscellaneous and
        // Gifts keep the store order.
        if (preSort) {
            if (contentType == InventoryContentType.Airports) {
                newCards.Sort(InventoryFilterHelper.SortByTitle);
            } else if (contentType == InventoryContentType.Airplanes) {
                newCards.Sort(InventoryFilterHelper.SortByYearUnlocked);
            } else if (contentType == InventoryContentType.Buildings) {
                // The era helper writes into a separate list, which then replaces newCards.
                List<InventoryBaseCard> eraSorted = new List<InventoryBaseCard>();
                InventoryFilterHelper.FilterAndSortBuildingsByEra(newCards, eraSorted, true, true);
                newCards = eraSorted;
            }
        }

        return newCards;
    }

    /// <summary>
    /// Builds the five fixed category cards in the order airplanes, airports, buildings,
    /// miscellaneous, gifts, each with its large texture.
    /// </summary>
    private List<InventoryBaseCard> CreateRootCards() {
        List<InventoryBaseCard> newCards = new List<InventoryBaseCard>();
        Texture2D planeTexture = GRPCore.Instance.textureLoader["airplane_big"];
        Texture2D airportTexture = GRPCore.Instance.textureLoader["airport_big"];
        Texture2D buildingTexture = GRPCore.Instance.textureLoader["building_big"];
        Texture2D catalogTexture = GRPCore.Instance.textureLoader["misc_big"];
        Texture2D giftsTexture = GRPCore.Instance.textureLoader["gifts_big"];

        InventoryRootCard airplaneRootCard = new InventoryRootCard(InventoryContentType.Airplanes, planeTexture);
        InventoryRootCard airportRootCard = new InventoryRootCard(InventoryContentType.Airports, airportTexture);
        InventoryRootCard buildingRootCard = new InventoryRootCard(InventoryContentType.Buildings, buildingTexture);
        InventoryRootCard miscRootCard = new InventoryRootCard(InventoryContentType.Miscellaneous, catalogTexture);
        InventoryRootCard receivedGiftsCard = new InventoryRootCard(InventoryContentType.Gifts, giftsTexture);

        newCards.Add(airplaneRootCard);
        newCards.Add(airportRootCard);
        newCards.Add(buildingRootCard);
        newCards.Add(miscRootCard);
        newCards.Add(receivedGiftsCard);

        this.buttonContainer.ShowButton(InventoryButtonContainer.InventoryButtonsState.Close);
        return newCards;
    }
    #endregion

    #region contentManipulation
    /// <summary>
    /// Lays cards out left to right at y 40 and sets the slider width to the total. Example: three
    /// cards of width 200 get x 0, 210 and 420, and the slider is 630 wide.
    /// </summary>
    private void PositionCards() {
        int curX = 0;
        for (int i = 0; i < this.inventoryCards.Count; i++) {
            InventoryBaseCard newCard = this.inventoryCards[i];
            newCard.x = curX;
            newCard.y = 40f;
            this.inventorySlider.addChild(newCard);
            // _verticalSpacing serves as the gap between cards here.
            curX += newCard.CardWidth + _verticalSpacing;
        }
        this.inventorySlider.width = curX;
        // Records these positions as animation anchors before any slide-in offsets them.
        this.StoreCardsPositons();
    }

    /// <summary>
    /// Iterates backwards, so the list holds the rightmost visible card first; MoveTransitionCards
    /// animates the last entry first, so cards enter from left to right.
    /// </summary>
    private void SetCardsToAnimate() {
        this.cardsToAnimate.Clear();
        int i = inventoryCards.Count;
        while (--i > -1) {
            InventoryBaseCard card = inventoryCards[i];
            if (CheckCardInScreen(card)) {
                card.visible = false;
                cardsToAnimate.Add(card);
            }
        }
    }
    /// <summary>
    /// creates deleted cards when needed and deletes card elements when not, depending on their position in the slider scroll area
    /// </summary>
    private void UpdateInScreenContent() {
        for (int i = 0; i < inventoryCards.Count; i++) {            
            if (this.CheckCardInScreen(inventoryCards[i])) {
                // A card that just got its content is darkened at full strength if a highlight is
                // active, since it missed the fade applied to the others.
                bool fresh = !inventoryCards[i].isCreated;
                inventoryCards[i].CreateContent();
                if (fresh) {
                    DarkenCardIfNeeded(inventoryCards[i], cardDrarkenColor);
                }                
            } else {
                inventoryCards[i].DeleteContent();
            }
        }
    }
    /// <summary>
    /// A removal is passed on with a negative amount; the sign later picks the red or green
    /// notification color.
    /// </summary>
    private void OnItemRemoved(AEStoreItemType type, string Key, int amount) {
        this.HandleOnItem(type, Key, -amount);
    }
    private void OnItemAdded(AEStoreItemType type, string Key, int amount) {
        this.HandleOnItem(type, Key, amount);
    }
    /// <summary>
    /// On the root view, it refreshes the root cards whose nameID contains the store type's name;
    /// on an item view, it refreshes only visible cards with the matching store ID. The filter
    /// colors are updated in both cases.
    /// </summary>
    private void HandleOnItem(AEStoreItemType type, string Key, int amount) {
        int i = inventoryCards.Count;
        // None is included so the counts on root cards stay current while the bar is closed.
        if (this.currentContentType == InventoryContentType.Root || this.currentContentType == InventoryContentType.None) {
            while (--i > -1) {
                InventoryBaseCard card = inventoryCards[i];
                if (card != null && card.nameID.Contains(type.ToString()) && card is InventoryRootCard) {
                    InventoryRootCard rootCard = (InventoryRootCard)card;
                    rootCard.UpdateStringIndication();
                    this.NotifyCardChange(rootCard, amount > 0);
                }
            }
        } else {
            while (--i > -1) {
                // In item views every card comes from CreateItemCards, so each entry is an
                // InventoryItemCard or its gift subclass.
                InventoryItemCard card = (InventoryItemCard)inventoryCards[i];
                if (card.dataObject.Storeid == Key && this.CheckCardInScreen(card)) {//if the index stays the same it can be a new card...
                    card.UpdateGraphics();
                    this.NotifyCardChange(card, amount > 0);
                }
            }
        }
        this.filterPanel.UpdateFilterColors(currentContentType);
    }

    /// <summary>
    /// Starts a bounce and color pulse for a card; a card that already has a running notification
    /// is not added again.
    /// </summary>
    private void NotifyCardChange(InventoryBaseCard card, bool positive) {
        if (this.notificationCardElements.FindIndex(item => item.card == card) == -1) {
            this.notificationCardElements.Add(new NotifiedCardSurrogate(card, positive? Color.green : Color.red));
        }
    }

    /// <summary>
    /// A card counts as on screen when any part of it, widened by the spacing on each side, lies
    /// within the mask widened by _inScreenMargin.
    /// </summary>
    private bool CheckCardInScreen(InventoryBaseCard card) {
        float inSliderX = card.x + inventorySlider.x;
        // Example: groupWidth 1000, card.x 1200, slider x -100 gives inSliderX 1100; 1100 - 10 =
        // 1090 is at most 1000 + 150, so the card is in screen.
        return (inSliderX + card.CardWidth + this._verticalSpacing >= -this._inScreenMargin && inSliderX - this._verticalSpacing <= maskElement.groupWidth + this._inScreenMargin);
    }
    /// <summary>
    /// Sorts the current cards into those that will animate out and those deleted now, then empties
    /// inventoryCards so a new list can be built.
    /// </summary>
    private void ClearOldContent() {
        if (this.inventoryCards != null && inventoryCards.Count > 0) {
            int i = inventoryCards.Count;
            while (--i > -1) {
                if (this.CheckCardInScreen(inventoryCards[i])) {
                    this.cardsToDispose.Add(inventoryCards[i]);
                } else {
                    this.DeleteCard(inventoryCards[i]);
                }                
            }
        }
        inventoryCards.Clear();
    }

    /// <summary>
    /// Deletes every card in the list and clears it; a null list is ignored.
    /// </summary>
    private void DisposeCardsList(List<InventoryBaseCard> list) {
        if (list == null) { return; }
        for (int i = 0; i < list.Count; i++) {
            this.DeleteCard(list[i]);
        }
        list.Clear();
    }

    /// <summary>
    /// Returns a new list with only the cards that pass the in-screen test.
    /// </summary>
    private List<InventoryBaseCard> GetVisibleCards(List<InventoryBaseCard> list) {
        return list.FindAll(item => this.CheckCardInScreen(item));
    }

    /// <summary>
    /// Deleting content, disposing and removing from the slider are all needed for a card to stop
    /// drawing and be released from the row.
    /// </summary>
    private void DeleteCard(InventoryBaseCard card) {
        card.DeleteContent();
        card.Dispose(false);
        inventorySlider.removeChild(card, false);
    }
    #endregion
    #region Actions
    /// <summary>
    /// Parses the index from the filter button name and reopens the current content type with it.
    /// Tapping the filter that is already active opens with -1, which removes the filter.
    /// </summary>
    private void HandleFilter(string stringIndex) {
        int intIndex = -1;
        if (int.TryParse(stringIndex, out intIndex)) {
            if (currentFilterIdx == intIndex) {//super dirty hack... but we know the "current" option can't be opened by anything but "unfilter".
                intIndex = -1;
            }
            this.Open(currentContentType, intIndex);
        }
    }
    #region Clicking
    public bool HandleClick(string elementName) {//big fat overloaded function to handleclick in the inventory structure. Called by the parent HudListener.
        // Names are split on underscores: "Inventory_Root_Airplanes" yields "Airplanes" at index
        // 2.
        if (elementName.Contains("Inventory_Root_")) {
            string[] names = elementName.Split('_');
            if (names.Length > 2) {
                this.HandleRootClicked(names[2]);
            }
            return true;
        } else if (elementName.Contains("Inventory_Item_")) {
            string[] namesSplitted = elementName.Split('_');
            // "Inventory_Item_3_use" rebuilds the ID "Inventory_Item_3" and passes "use" as the
            // button; without a fourth part the card background was clicked.
            if (namesSplitted.Length > 2) {
                //get the card clicked:
                InventoryItemCard card = this.inventoryCards.Find(item => namesSplitted[0] + "_" + namesSplitted[1] + "_" + namesSplitted[2] == item.ID) as InventoryItemCard;
                if (card != null) {
                    //see if a button on the card is clicked or if we just have to filter
                    if (namesSplitted.Length > 3) {//button clicked.
                        this.HandleCardClicked(card, namesSplitted[2], namesSplitted[3]);
                        return true;
                    } else { // just the bg
                        // A background click does not return here; it falls through to the checks
                        // below and returns false unless one of them matches.
                        this.HandleCardBGClicked(card);
                    }
                }
            }
        }
        if (elementName.Contains("Inventory_Filter_")) {
            string[] names = elementName.Split('_');
            if (names.Length > 2) {
                AMCore.Instance.hudManager.storePopup.Close();
                this.HandleFilter(names[2]);
                return true;
            }
        }
        // Opening goes straight to Buildings on the airport layer and to the root cards elsewhere.
        if (elementName == "Inventory_Left_Open") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory", null, 0);

            if (AMCore.Instance.gameLayerManager.currentGameLayer ==GameLayerType.airport) {                                
                this.Open(InventoryContentType.Buildings);
            } else {
                this.Open(InventoryContentType.Root);
            }
            return true;
        } else if (elementName == "Inventory_Left_Close") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - Close", null, 0);

            this.Close();
            AMCore.Instance.hudManager.storePopup.Close();
            return true;
        } else if (elementName == "Inventory_Left_Back") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - Back", null, 0);

            this.Open(InventoryContentType.Root);
            AMCore.Instance.hudManager.storePopup.Close();
            return true;
        } else if (elementName == "Inventory_Special_Filter") {
            // Only switches to Miscellaneous from Buildings, yet still reports the click as
            // handled in any view.
            if (currentContentType == InventoryContentType.Buildings) {
                this.Open(InventoryContentType.Miscellaneous);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// rootId must match an InventoryContentType name exactly, because Enum.Parse throws for
    /// unknown names.
    /// </summary>
    private void HandleRootClicked(string rootId) {
        // Gifts cannot be opened when there are no received gifts and no received requests; a
        // warning popup is shown instead.
        if (rootId == InventoryContentType.Gifts.ToString() && GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts.Count == 0 && GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests.Count == 0) {
            AMCore.Instance.hudManager.createWarningPopup(DictionaryDeserializer.GetText("OpenGiftsInventoryError", true));
            return;
        }
        AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + rootId, null, 0);

        InventoryContentType content = (InventoryContentType)Enum.Parse(typeof(InventoryContentType), rootId);
        this.Open(content);
    }

    /// <summary>
    /// Only on the globe in navigator camera mode with the Airports list does a card tap move the
    /// camera to the airport whose Key equals the card's store ID.
    /// </summary>
    private void HandleCardBGClicked(InventoryItemCard card) {
        if (currentContentType == InventoryContentType.Airports && AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world && AMCore.Instance.controllers.worldCamera.camState == WorldCameraController.CameraState.navigator) {
            AirportWO targetAirport = AMCore.Instance.worldData.airports.Find(item => item.Key == card.dataObject.Storeid);
            if (targetAirport != null) {
                AMCore.Instance.controllers.worldCamera.MoveTo(targetAirport.WorldPosition);
            }
        }
    }

    /// <summary>
    /// Dispatches the button named by buttonId. "use" needs at least one owned item and acts per
    /// content type, "shop" opens the store info, and "accept" and "decline" open the gift or
    /// request popup.
    /// </summary>
    private void HandleCardClicked(InventoryItemCard card, string stringIndex, string buttonId) {
        if (buttonId == "use") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Use", card.dataObject.Title, 0);

            if (AMCore.Instance.inventoryData.GetAmountForKey(card.dataObject.Storeid, card.dataObject.Itemtype) > 0) {
                // Airplanes can only be used on the globe, where they start the route wizard;
                // Airports and Gifts have no use action here.
                if (currentContentType == InventoryContentType.Airplanes) {
                    if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.world) {
                        AMCore.Instance.routeWizard.StartWizard(AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find(item => item.Key == card.dataObject.Storeid));
                    } else {
                        string localText = DictionaryDeserializer.GetText("AirplaneName_" + card.dataObject.Storeid, true);
                        DictionaryTextVariable[] variables = new DictionaryTextVariable[]{
                        new DictionaryTextVariable("Airplane", localText) ,
                        };
                        AMCore.Instance.hudManager.createWarningPopup(DictionaryDeserializer.GetDynamicText("UseAirplaneAtAirportError", variables));
                    }
                } else if (currentContentType == InventoryContentType.Buildings) {
                    // Buildings can only be placed on the airport layer; elsewhere a warning names
                    // the building.
                    if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.airport) {
                        string localText = DictionaryDeserializer.GetText("BuildingTitle_" + card.dataObject.Storeid, true);
                        DictionaryTextVariable[] variables = new DictionaryTextVariable[]{
                            new DictionaryTextVariable("Building", localText) ,
                        };
                        AMCore.Instance.hudManager.createWarningPopup(DictionaryDeserializer.GetDynamicText("UseBuildingAtGlobeError", variables));
                    } else {
                        if (AMCore.Instance.hudManager.checklist != null && AMCore.Instance.hudManager.checklist.isOpen) {
                            AMCore.Instance.hudManager.checklist.close(false);
                        }
                        AMCore.Instance.hudManager.storePopup.Close();

                        // The store ID must be an AirportEntityType name for the parse below to
                        // succeed.
                        Airport airport = (Airport)UnityEngine.Object.FindObjectOfType(typeof(Airport));
                        AirportEntityType type = (AirportEntityType)Enum.Parse(typeof(AirportEntityType), card.dataObject.Storeid);
                        string stringID = airport.RequestBuildingPlacement(type);
                        // A non-null ID reopens the Buildings list with no filter and focused on
                        // that ID; if Buildings with no filter is already showing, this only
                        // animates the slider to it.
                        if (stringID != null) {
                            this.Open(InventoryContentType.Buildings, -1, stringID);
                        }
                    }
                } else if (currentContentType == InventoryContentType.Miscellaneous) {
                    AMCore.Instance.hudManager.storePopup.Open(card.dataObject, StorePopupView.ExtraInfoUse);
                }
            } else {
                // With nothing owned, the warning names the item using the localized text for its
                // type; other types keep the store title.
                string text = card.dataObject.Title;
                switch (card.dataObject.Itemtype) {
                    case AEStoreItemType.Airports:
                        text = DictionaryDeserializer.GetText("AirportFullName_" + card.dataObject.Storeid, true) + "    ( " + card.dataObject.Storeid + " ) ";
                        break;
                    case AEStoreItemType.Buildings:
                        text = DictionaryDeserializer.GetText("BuildingTitle_" + card.dataObject.Storeid, true);
                        break;
                    case AEStoreItemType.Airplanes:
                        text = DictionaryDeserializer.GetText("AirplaneName_" + card.dataObject.Storeid, true);
                        break;
                    case AEStoreItemType.AgePack:
                        // Maps the four listed pack IDs to 0 to 3; any other ID leaves -1, giving
                        // the key "AgePack-1".
                        int packId = -1;
                        switch (card.dataObject.Storeid) {
                            case "build_pack_pioneer":
                                packId = 0;
                                break;
                            case "build_pack_global":
                                packId = 1;
                                break;
                            case "build_pack_jet":
                                packId = 2;
                                break;
                            case "build_pack_modern":
                                packId = 3;
                                break;
                        }
                        text = DictionaryDeserializer.GetText("AgePack" + packId, true);
                        break;
                }
                DictionaryTextVariable[] variables = new DictionaryTextVariable[]{
                    new DictionaryTextVariable("inventory item", text) ,
                };
                AMCore.Instance.hudManager.createWarningPopup(DictionaryDeserializer.GetDynamicText("UseNoUnusedError", variables));
            }
        } else if (buttonId == "shop") {
            AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Shop", card.dataObject.Title, 0);

            AMCore.Instance.hudManager.storePopup.Open(card.dataObject, StorePopupView.Info);
        } else if (buttonId == "accept") {
            // accept and decline are only shown on gift cards, whose dataObject is an AEGiftItem;
            // isRequest picks the request popup over the gift popup.
            AEGiftItem item = card.dataObject as AEGiftItem;
            if (item.transaction.isRequest) {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Request - Open", null, 0);
                AMCore.Instance.hudManager.giftPopupHelper.CreateAcceptingRequestPopup(item);
            } else {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Gift - Open", null, 0);
                AMCore.Instance.hudManager.giftPopupHelper.CreateClaimingGiftPopup(item);
            }
        } else if (buttonId == "decline") {
            AEGiftItem item = card.dataObject as AEGiftItem;
            if (item.transaction.isRequest) {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Request - Decline", null, 0);
                AMCore.Instance.hudManager.giftPopupHelper.CreateDecliningRequestPopup(item);
            } else {
                AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Inventory - " + currentContentType.ToString() + " - Gift - Decline", null, 0);
                AMCore.Instance.hudManager.giftPopupHelper.CreateDecliningGiftPopup(item);
            }
        }
    }
    #endregion
    #endregion

    #region animations
    /// <summary>
    /// Switches state, resets the lerp and applies the entry actions for the new state. Repeating
    /// the current state is ignored, so a running transition is never restarted.
    /// </summary>
    private void ChangeAnimationState(InventoryAnimationState targetState) {
        if (this.animationState == targetState) {
            return;
        }
        this.animationState = targetState;
        this.animationStateLerp = 0f;
        // States that do not set a duration keep the previous one; for open and closed the lerp
        // just runs to 1 and nothing follows.
        switch (this.animationState) {
            case InventoryAnimationState.opening:
                this.blockedByAnimations = true;
                this.animationStateDuration = 0.65f;
                break;
            case InventoryAnimationState.open:
                this.blockedByAnimations = false;
                break;
            case InventoryAnimationState.closing:
                this.blockedByAnimations = true;
                this.animationStateDuration = 0.65f;
                break;
            // Entering closed frees every card list, turns the slider off and brings back the
            // hidden interface.
            case InventoryAnimationState.closed:
                this.DisposeCardsList(this.inventoryCards);
                this.DisposeCardsList(cardsToAnimate);
                this.DisposeCardsList(cardsToDispose);
                this.inventorySlider.Deactivate();
                this.ShowOtherInterfaceElements();
                break;
            case InventoryAnimationState.changeContentClear:
                this.blockedByAnimations = true;
                this.animationStateDuration = 0.4f;
                break;
            // By now the old cards have finished dropping out, so all lists are freed before
            // OpenAndFilter builds the target content.
            case InventoryAnimationState.changeContentPopulate:
                this.DisposeCardsList(this.inventoryCards);
                this.DisposeCardsList(cardsToAnimate);
                this.DisposeCardsList(cardsToDispose);
                this.OpenAndFilter(this.targetContentType, targetFocusKey, targetSearchKeys, this.targetFilterIdx, targetHighlightCard);
                this.blockedByAnimations = true;
                this.animationStateDuration = 0.4f;
                break;
            // Drag momentum is stopped first so it does not fight the scripted scroll; the start x
            // is captured before the target is computed.
            case InventoryAnimationState.animateSlider:
                this.inventorySlider.KillVelocity();
                this.startSliderX = this.inventorySlider.x;
                FocusSliderBySearchKey(targetFocusKey, targetHighlightCard, false);
                this.blockedByAnimations = true;
                // Duration grows with distance at 1500 pixels per second and is clamped to 0.25 to
                // 1 second. Example: 600 pixels gives 0.4 s and 3000 pixels gives 1 s.
                this.animationStateDuration = Mathf.Clamp(Mathf.Abs(this.targetSliderX - this.startSliderX)/1500f, 0.25f, 1f);
                break;
            default:
                this.blockedByAnimations = false;
                this.animationStateDuration = 0.65f;
                break;
        }
    }

    /// <summary>
    /// Iterates all current cards, refreshing each card's anchor in animStartInfo.
    /// </summary>
    private void StoreCardsPositons() {
        if (this.inventoryCards != null) {
            int i = this.inventoryCards.Count;
            while (--i > -1) {
                this.StoreStartPosition(this.inventoryCards[i]);
            }
        }
    }
    /// <summary>
    /// Overwrites an existing entry, so each card keeps only its latest anchor.
    /// </summary>
    private void StoreStartPosition(Element2D element) {
        if (animStartInfo.ContainsKey(element)) {
            animStartInfo[element] = new Element2DSurrogate(element);
        } else {
            animStartInfo.Add(element, new Element2DSurrogate(element));
        }
    }
        
    /// <summary>
    /// Snapshot of an element's x, y and alpha taken at layout time.
    /// </summary>
    public struct Element2DSurrogate {
        public float x;
        public float y;
        public float alpha;
        public Element2DSurrogate(float x, float y, float alpha) {
            this.x = x;
            this.y = y;
            this.alpha = alpha;
        }
        public Element2DSurrogate(Element2D element) {
            this.x = element.x;
            this.y = element.y;
            this.alpha = element.alpha;
        }
    }

    /// <summary>
    /// Per-frame driver: it advances the lerp, applies the visual updates, and moves to the
    /// follow-up state when the lerp hits 1. The chain is opening to open, changeContentClear to
    /// changeContentPopulate to open, animateSlider to open, and closing to closed.
    /// </summary>
    private IEnumerator UpdateAnimations() {
        while (!this.isDisposed) {
            // Waiting at the top of the loop means the body first runs a frame after the
            // constructor.
            yield return new WaitForEndOfFrame();
            // Example: with duration 0.65 and a 60 fps frame of about 0.0167 s, the lerp grows by
            // about 0.026 per frame and reaches 1 after roughly 39 frames.
            this.animationStateLerp = Mathf.Clamp01(this.animationStateLerp + Time.deltaTime / this.animationStateDuration);
            this.AnimateVisualEllements();
            this.UpdateHighlightedCard();
            this.UpdateNotificationCards();
            // Applied every frame so dragging is blocked exactly while a transition state is
            // active.
            this.inventorySlider.dragBlocked = this.blockedByAnimations;
            if (this.isCreated && !this.isDisposed && (this.animationState == InventoryAnimationState.open || this.animationState == InventoryAnimationState.animateSlider || this.inventorySlider.dragState != DraggableElement2DContainer.DragState.idle)) {//can't make them sequential, since the scrolling animation overrides this.
                this.UpdateInScreenContent();
            }
            // Clamp01 makes the lerp land on exactly 1, so this equality check triggers once per
            // state.
            if (this.animationStateLerp == 1f) {
                switch (this.animationState) {
                    case InventoryAnimationState.closing:
                        this.ChangeAnimationState(InventoryAnimationState.closed);
                        break;
                    case InventoryAnimationState.changeContentClear:
                        this.ChangeAnimationState(InventoryAnimationState.changeContentPopulate);
                        break;
                    case InventoryAnimationState.opening:
                    case InventoryAnimationState.animateSlider:
                    case InventoryAnimationState.changeContentPopulate:
                        this.ChangeAnimationState(InventoryAnimationState.open);
                        break;
                }
            }
         }
    }

    /// <summary>
    /// Maps the state lerp to the button column, the card transitions or the slider scroll,
    /// depending on the state.
    /// </summary>
    private void AnimateVisualEllements(){
        switch (this.animationState) {
            case InventoryAnimationState.opening:
                this.buttonContainer.HandleOpenInventory(this.animationStateLerp);
                // Scaling by 1.25 and subtracting 0.25 holds the cards back until the lerp passes
                // 0.2 and still ends at 1.
                this.MoveTransitionCards(false, this.cardsToAnimate, Mathf.Clamp01(this.animationStateLerp * 1.25f - 0.25f));
                break;
            case InventoryAnimationState.closing:
                this.buttonContainer.HandleCloseInventory(this.animationStateLerp);
                // Scaling by 1.5 makes the cards finish dropping at two thirds of the closing
                // time.
                this.MoveTransitionCards(true, this.cardsToDispose, Mathf.Clamp01(this.animationStateLerp * 1.5f));
                break;
            case InventoryAnimationState.changeContentClear:
                this.MoveTransitionCards(true, this.cardsToDispose, this.animationStateLerp);
                break;
            case InventoryAnimationState.changeContentPopulate:
                this.MoveTransitionCards(false, cardsToAnimate, this.animationStateLerp); 
                break;
            case InventoryAnimationState.animateSlider:
                // Eases the slider from the captured start x to the target x computed by
                // FocusSliderBySearchKey.
                this.inventorySlider.x = Mathf.Lerp(startSliderX, targetSliderX, MathHelper.EaseInOutQ(animationStateLerp, 0f, 1f, 1f));
                break;
        }
    }
    /// <summary>
    /// Staggers the cards so the last entry starts first and the first entry finishes at lerp 1.
    /// remove drops cards 300 pixels down from their anchor; otherwise cards slide in from beyond
    /// the right screen edge.
    /// </summary>
    private void MoveTransitionCards(bool remove, List<InventoryBaseCard> list, float lerp) {
        if (list != null && list.Count > 0) {
            // Doubling the lerp lets each card take half of the total time.
            float lerpToUse = lerp * 2f;
            // Max with 1 keeps the divisor positive for a one-card list, whose card then starts at
            // lerp 0.5.
            float n = Mathf.Max(1, list.Count - 1);
            float eachCardDuration = 1f / n;
            int i = list.Count;
            while (--i > -1) {
                Element2D card = list[i];
                // Example with three cards: n is 2 and the offsets are 0, 0.5 and 1 for indices 2,
                // 1 and 0; at lerp 0.5 they are at 1, 0.5 and 0.
                float tweenLerp = MathHelper.EaseOutCubic(Mathf.Clamp01(lerpToUse - eachCardDuration * (n - i)), 0f, 1f, 1f);
                if (tweenLerp > 0) {
                    // Cards stay hidden until their own tween starts, because SetCardsToAnimate
                    // made them invisible.
                    if (remove) {
                        card.visible = true;
                        float startY = animStartInfo[card].y;
                        card.y = Mathf.Lerp(startY, startY + 300, tweenLerp);
                        card.x = animStartInfo[card].x;
                    } else {
                        // The slide-in starts at the anchor x plus the screen width plus 50, so
                        // the card begins fully off screen.
                        card.visible = true;
                        float startX = animStartInfo[card].x;
                        card.y = animStartInfo[card].y;
                        card.x = Mathf.Lerp(startX + Screen.width + 50, startX, tweenLerp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animates each notified card for 1.5 seconds, moving it up to 30 pixels above its anchor and
    /// tinting its number toward green or red.
    /// </summary>
    private void UpdateNotificationCards() {
        if (notificationCardElements == null || notificationCardElements.Count == 0) {
            return;
        }
        int i = notificationCardElements.Count;
        while (--i > -1) {
            NotifiedCardSurrogate surrogate= this.notificationCardElements[i];
            // The list holds structs, so the entry is changed on a copy and written back below.
            surrogate.state = Mathf.Min(1f, surrogate.state + Time.deltaTime / 1.5f);
            // t is driven by MathHelper.LerpBounce over the notification progress and drives both
            // the lift and the color.
            float t = 1 - MathHelper.LerpBounce(surrogate.state, 6, true, false);
            
            surrogate.card.y = Mathf.Lerp(this.animStartInfo[surrogate.card].y, this.animStartInfo[surrogate.card].y - 30, t);
            if (surrogate.card.numberHolder != null) {
                // White marks a start color not yet captured, so the number's own color is read on
                // the first frame.
                if (surrogate.startColor == Color.white) {
                    surrogate.startColor= surrogate.card.numberHolder.color;
                }
                ColoredElement2D.SetColorRecursive(surrogate.card.numberHolder, Color.Lerp(surrogate.startColor, surrogate.targetColor, t));
            }

            // Checks the stored entry, which still holds last frame's state, so an entry is
            // removed on the frame after it reaches 1; iterating backwards keeps RemoveAt from
            // skipping entries.
            if (this.notificationCardElements[i].state == 1) {
                this.notificationCardElements.RemoveAt(i);
            } else {
                this.notificationCardElements[i] = surrogate;
            }
        }
    }

    /// <summary>
    /// closed and open are resting states; the others are transitions that UpdateAnimations moves
    /// on when their lerp reaches 1.
    /// </summary>
    public enum InventoryAnimationState {
        closed = 0,
        opening = 1,
        open = 2,
        changeContentClear = 3,
        changeContentPopulate = 4,
        animateSlider = 5,
        closing = 6,
    }

    /// <summary>
    /// None means the bar is closed, and Root shows the category cards; the other values name item
    /// lists.
    /// </summary>
    public enum InventoryContentType {
        None = 0,
        Root = 1,
        Airplanes = 2,
        Buildings = 3,
        Airports = 4,
        Miscellaneous = 5,
        Gifts = 6,
    }

    /// <summary>
    /// Progress and colors for one card's notification pulse.
    /// </summary>
    public struct NotifiedCardSurrogate {
        public float state;
        public InventoryBaseCard card;
        public Color startColor;
        public Color targetColor;
        public NotifiedCardSurrogate(InventoryBaseCard card, Color targetColor) {
            this.state = 0;
            this.card = card;
            // White is the marker UpdateNotificationCards uses to capture the real start color
            // later.
            this.startColor = Color.white;
            this.targetColor = targetColor;
        }
    }
    #endregion
    #region highlightedCard
    /// <summary>
    /// Marks the fade as dirty and fades in, darkening every card but this one over about one
    /// second.
    /// </summary>
    private void StartHighlightingCard(InventoryBaseCard card) {
        this.highLightedCardsFadeDirty = true;
        this.highlightCardFadeIn = true;
        this.highlightedCard = card;
    }

    /// <summary>
    /// Fades back out; the highlighted card is released only once the fade reaches 0.
    /// </summary>
    public void StopHighlightingCard() {
        this.highLightedCardsFadeDirty = true;
        this.highlightCardFadeIn = false;
    }

    /// <summary>
    /// Advances the fade by the frame time, so a full fade takes one second, and applies the
    /// blended color to all cards. A missing or disposed card, or an empty list, resets the
    /// highlight at once.
    /// </summary>
    private void UpdateHighlightedCard() {
        if (this.highLightedCardsFadeDirty) {            
            if (this.highlightedCard == null || this.highlightedCard.isDisposed || inventoryCards.Count == 0) {
                this.highlightCardFadeIn = false;
                this.highlightCardLerp = 0f;
                this.highlightedCard = null;
                return;
            }
            this.highlightCardLerp = Mathf.Clamp01(this.highlightCardLerp + ((this.highlightCardFadeIn) ? Time.deltaTime : -Time.deltaTime));
            // The color runs from white at lerp 0 to cardDrarkenColor at lerp 1.
            Color targetColor = Color.Lerp(Color.white, this.cardDrarkenColor, this.highlightCardLerp);
            int i = this.inventoryCards.Count;
            while (--i > -1) {
                DarkenCardIfNeeded(this.inventoryCards[i], targetColor);
            }
            // The cards get their final white before the highlight is dropped, since
            // DarkenCardIfNeeded does nothing without a highlighted card.
            if (this.highlightCardLerp == 0) {
                this.highlightedCard = null;
                this.highLightedCardsFadeDirty = false;
            } else if (this.highlightCardLerp == 1) {
                this.highLightedCardsFadeDirty = false;
            }
        } 
    }

    /// <summary>
    /// Gives the highlighted card white and every other card the given color; without an active
    /// highlight no card is touched.
    /// </summary>
    private void DarkenCardIfNeeded(InventoryBaseCard card, Color darkenColor) {
        if (this.highlightedCard == null || this.highlightedCard.isDisposed) {
            return;
        }
        if (card != this.highlightedCard) {
            ColoredElement2D.SetColorRecursive(card, darkenColor);
        } else {
            ColoredElement2D.SetColorRecursive(card, Color.white);
        }
    }

    #endregion
}
