/*
 * Builds one inventory card for a store item: a localized header, a background styled by unlock
 * state, a picture, a count badge, stat icons and action buttons. CreateContent runs once per
 * card, guarded by isCreated, and calls its builders in a fixed order. The background style is set
 * before base.CreateContent and is read later by the stats, overlay and alpha steps. The picture
 * and stat icons are added to background after the base content exists. UpdateGraphics refreshes
 * only the parts that depend on the inventory amount (use-button state, count and for-sale
 * ribbon), and DeleteContent clears the button and ribbon references.
 */
using System.Collections.Generic;

using UnityEngine;

public class InventoryItemCard : InventoryBaseCard
{
    /// <summary>
    /// The source of the type, store id and title that every builder branches on.
    /// </summary>
    public AEStoreItem          dataObject;
    private ColoredElement2D    useButtonNormal;
    private ColoredElement2D    useButtonGrey;
    private ColoredElement2D    shopButton;
    private ColoredElement2D    forSaleBanner;
    private ColoredElement2D    miniaturePicture;
    
    /// <summary>
    /// Decides in CreateContent whether shop, use or gift buttons are created at all.
    /// </summary>
    private bool                showButtons;
    private bool                hasForSale; 
    /// <summary>
    /// The badge width used both for sizing the middle slice and for centring the count text.
    /// </summary>
    private int                 numberHolderWidth  = 50;
    private int                 numberHolderHeight = 20;

    /// <summary>
    /// Only the item and flags are stored here. The visuals are built later by CreateHeader and
    /// CreateContent.
    /// </summary>
    public InventoryItemCard    (   AEStoreItem dataItem , string clickId, bool withButtons= true ) : base ( dataItem.Title , clickId )
    {
        dataObject  = dataItem;
        showButtons = withButtons;
    }

    // ONE TIME CALL FUNCTIONS

    public override void CreateHeader()
    {
        // The plain title is the fallback. Known item types replace it with localized text, and
        // airports also append their store id in brackets.
        string headerString = title;
        
        if ( dataObject.Itemtype == AEStoreItemType.Airports )
        {
            headerString = DictionaryDeserializer.GetText("AirportFullName_" + dataObject.Storeid , true ) + "    ( " + dataObject.Storeid + " ) ";
        }
        else if ( dataObject.Itemtype == AEStoreItemType.Buildings )
        {
            headerString = DictionaryDeserializer.GetText("BuildingTitle_"   + dataObject.Storeid , true );
        }
        else if ( dataObject.Itemtype == AEStoreItemType.Airplanes )
        {
            headerString = DictionaryDeserializer.GetText("AirplaneName_"    + dataObject.Storeid   , true );
        }else if(dataObject.Itemtype == AEStoreItemType.AgePack)
        {
            // Each known age-pack id maps to an index. An unlisted id leaves -1, so the key looked
            // up becomes "AgePack-1".
            int age = -1;
            switch(dataObject.Storeid)
            {
                case "build_pack_pioneer":
                    age = 0;
                    break;
                case "build_pack_global":
                    age = 1;
                    break;
                case "build_pack_jet":
                    age = 2;
                    break;
                case "build_pack_modern":
                    age = 3;
                    break;
            }
            
            headerString = DictionaryDeserializer.GetText(("AgePack"+age), true);
        }

        // The header text is rendered into a texture once and is not refreshed afterwards.
        Texture2D labelTexture = GRPCore.Instance.textureUtility.TextToTexture2D   (    headerString,
			                                                                           ColorHelper.HexToColor( "0xffffff" ),
			                                                                           LCFontSize._20,
			                                                                           LCFont.Noa,
			                                                                           -1,
			                                                                           true,
			                                                                           true,
			                                                                           false );

        header = new ColoredElement2D();
        header.InitElement2D((new UnityEngine.Vector2(sideSpacing * 2, sideSpacing)), labelTexture);
        header.isTappable   = false; 
        addChild(header);
    }

    public override void CreateContent()
    {   
        // Prevents a second build from stacking duplicate children.
        if ( isCreated ) return;
        
        
        if ( dataObject.Itemtype == AEStoreItemType.Airports )
        {
            // For airports, title is rewritten to include the store id before the base content is
            // built.
            title = dataObject.Title + "    ( " + dataObject.Storeid + " ) " ;
        }
        
        else if ( dataObject.Itemtype == AEStoreItemType.Buildings )
        {
            //Special Case Undeveloped BG depending on age.
            SetBGBuildingStyle();

        }
        
        else if ( dataObject.Itemtype == AEStoreItemType.Airplanes )
        {
            //Special Case Undeveloped BG depending on age.
            SetBGAirplaneStyle();
        }
        
        base.CreateContent();
        
        if ( showButtons )
        {
            CreateButtons();
        }
   
        CreateMiniature ();
        
        CreateCounter();
        
        CreateStats();
        
        if ( dataObject.Itemtype == AEStoreItemType.Buildings )
        {
            SetUpgradeOverlay();
        }
        
        UpdateForSale();
        
        UpdateAlphas();
        
    }
    //Graphical Updates
    
    public void UpdateGraphics()
    {
        UpdateButtonVisability();
        UpdateNumberIndication();
        UpdateForSale();
    }

    private void SetBGAirplaneStyle()
    {
        // If this returns early, bgStyle keeps whatever value it already had.
        if(dataObject == null || AMCore.Instance.libraries == null || AMCore.Instance.libraries.sharedInfo == null) return;
        
        // IAP-only airplanes get the iap style regardless of the objective year. With no current
        // objective, the style is left unchanged.
        if ( dataObject.OnlyAvailibleAsIAP )
        {
            bgStyle = BGStyle.iap;
        }
        else
        {
            Objective currentObj = AMCore.Instance.objectiveManager.getCurrentObjective();

            if (currentObj != null)
            {
                // Example: an objective year of 1950 against YearUnlocked 1960 gives locked; 1960
                // or later gives normal.
                if ( currentObj.year >= dataObject.YearUnlocked )
                {
                    bgStyle = BGStyle.normal;
                }
                else
                {
                    bgStyle = BGStyle.locked;
                }

               
            }
        }
    }
    
    private void SetBGBuildingStyle()
    {
        if(dataObject == null || AMCore.Instance.libraries == null || AMCore.Instance.libraries.sharedInfo == null) return;
        
        Objective currentObj = AMCore.Instance.objectiveManager.getCurrentObjective();

        if (currentObj != null)
        {
            if(currentObj.year >= dataObject.YearUnlocked )
            {
                bgStyle = BGStyle.normal;   
            }
            else
            {
                bgStyle = BGStyle.locked;
            }
        }
    }
    
    private void UpdateAlphas()
    {
        // Only locked cards are dimmed to 80%. This step needs miniaturePicture, so it must run
        // after CreateMiniature.
        if(bgStyle == BGStyle.locked)
        {
            miniaturePicture.color.a = 0.8f;
            background.color.a = 0.8f;
        }
    }
    
    private void SetUpgradeOverlay()
    {
        if(dataObject == null || AMCore.Instance.libraries == null || AMCore.Instance.libraries.sharedInfo == null) return;
        
        // The shared info is matched by comparing EntityType's name with the store id, and the
        // first match is used. Only non-main buildings get the corner overlay, placed 54 px above
        // the card bottom.
        AirportEntitySharedInfo sharedInfoEntity =  AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find(item => item.EntityType.ToString () == dataObject.Storeid );

        if ( sharedInfoEntity != null && sharedInfoEntity.isMainBuilding == false )
        {
            Element2D element         = new ColoredElement2D();
            Texture2D tex             = GRPCore.Instance.textureLoader["inv_card_upgrade_corner"];
            element.InitElement2D(new Vector2(0,cardheight-54), tex);
            element.alpha             = ( bgStyle == BGStyle.locked ) ? 0.8f : 1f;
            addChild(element);
        }
    }

    private void CreateMiniature()
    {
        // Item types not handled below leave this null when the picture element is initialized.
        Texture2D miniature = null;

        if (dataObject.Itemtype == AEStoreItemType.Airplanes)
        {
            miniature = GRPCore.Instance.textureLoader["Graphic_AirplaneState_" + dataObject.Storeid + "_Unlock"];
        }
        else if ( dataObject.Itemtype == AEStoreItemType.Buildings )
        {
            // Buildings take their picture from the card icon helper, using the entity type stored
            // in dataObject.info.
            AirportEntitySharedInfo sharedInfoEntity = dataObject.info as AirportEntitySharedInfo;
            
            miniature = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(sharedInfoEntity.EntityType);
        }
        else if (dataObject.Itemtype == AEStoreItemType.Airports)
        {
            miniature = GRPCore.Instance.textureLoader["inventory_airports_" + dataObject.Storeid];
        }
        else if (dataObject.Itemtype == AEStoreItemType.AgePack)
        {
            miniature = GRPCore.Instance.textureLoader[dataObject.VisualIdentifier];
        }
        else if (dataObject.Itemtype == AEStoreItemType.Gift)
        {
            AEGiftItem gift = dataObject as AEGiftItem;
            
            // Gifts show a request picture or a present picture, depending on the transaction.
            if (gift.transaction.isRequest)
            {
                miniature = GRPCore.Instance.textureLoader["inventory_request"];
            }
            else
            {
                miniature = GRPCore.Instance.textureLoader["inventory_present"];
            }
        }
        
        miniaturePicture = new ColoredElement2D();
        miniaturePicture.InitElement2D(new Vector2(sideSpacing+10, 25), miniature);
        miniaturePicture.isTappable = false;
        // The size is adjusted after InitElement2D, so it differs from the texture's own size.
        miniaturePicture.width     += 30;
        miniaturePicture.height    -= 5;
        background.addChild(miniaturePicture);
    }
    
    private void CreateCounter()
    {
        // Airports and gifts get no badge. numberHolder stays null, and UpdateNumberIndication
        // then does nothing.
        if ( dataObject.Itemtype == AEStoreItemType.Airports || dataObject.Itemtype == AEStoreItemType.Gift) return;

        numberHolder = new ColoredElement2D();
        // With a width of 50, the badge starts at cardWidth − 40. A y of −10 makes it straddle the
        // top edge.
        numberHolder.InitElement2D(new Vector2(cardWidth - ( numberHolderWidth - 10 ), -(numberHolderHeight/2) ) , null );
        numberHolder.color = Color.white;


        ColoredElement2D leftbit        = new ColoredElement2D();
        leftbit.InitElement2D( new Vector2(-16 , 0 ), GRPCore.Instance.textureLoader["cirkel_slice_left"]    );
        leftbit.color                   = Color.white;

        numberHolder.addChild(leftbit);

        ColoredElement2D middlebit        = new ColoredElement2D();
        middlebit.InitElement2D( new Vector2(16, 0 ), GRPCore.Instance.textureLoader["cirkel_slice_middle"]  );
        middlebit.color                   = Color.white;
        // The middle slice fills whatever the left slice leaves of the 50 px, and the right slice
        // starts where the middle one ends.
        middlebit.width                   = numberHolderWidth - leftbit.width;
        
        numberHolder.addChild(middlebit);

        ColoredElement2D rightbit       = new ColoredElement2D();
        rightbit.InitElement2D( new Vector2(middlebit.x + middlebit.width, 0 ), GRPCore.Instance.textureLoader["cirkel_slice_right"] );
        rightbit.color                  = Color.white;
        numberHolder.addChild(rightbit);
        
        addChild(numberHolder);
        
        // The three slices occupy child indexes 0–2, so the count text added here becomes index 3.
        UpdateNumberIndication();
    }
    
    private void CreateStats()
    {
        // Icons advance along x by their width and wrap to a new row 32 px lower once the running
        // offset reaches 64. Example: two 32 px icons sit at x 175 and 207, and the third goes to
        // x 175, y 57.
        List<ColoredElement2D> statsIconElements  = StoreVisualHelper.StatsIconElements(dataObject);
        
        int currentRow  = 0;
        int startX      = 175;
        int startY      = 25;
        int rowHeight   = 0;
        
        for (int i = 0; i < statsIconElements.Count; i++)
        {
            ColoredElement2D c = statsIconElements[i];
            c.isTappable  = false;
            c.x    = startX + currentRow;
            c.y    = startY + rowHeight;
        
            // On locked cards, every icon except the first is drawn at half alpha.
            if ( bgStyle == BGStyle.locked && i > 0 )
            {
                c.alpha = 0.5f;
            }
            
            background.addChild(statsIconElements[i]);
            currentRow  += (int)statsIconElements[i].width;
            if (currentRow >= 64)
            {
                currentRow = 0;
                rowHeight += 32;
            }
        }
    }
    
    private void CreateButtons()
    {
        // The shop button sits at the right, with the use button one button width and spacing to
        // its left. Gifts reuse the same two slots.
        var buttonWidth   = 80;
        var buttonY       = cardheight-25;
        var shopButtonX   = cardWidth - sideSpacing - buttonWidth-10;
        var useButtonX    = shopButtonX - buttonWidth - sideSpacing;
        
        if(dataObject.Itemtype == AEStoreItemType.Gift)
        {
            CreateGiftButtons(useButtonX, shopButtonX, buttonY, buttonWidth);
        }
        else
        {
            var shopBtnImage  = GRPCore.Instance.textureLoader["inv_buy_btn"];

            shopButton        = new ColoredElement2D ();
            shopButton.InitElement2D(new Vector2(shopButtonX, buttonY), shopBtnImage);
            shopButton.nameID = clickId + "_shop";
            addChild(shopButton);
            // The width is set after InitElement2D, so it overrides the texture width.
            shopButton.width  = buttonWidth;

            if (dataObject.Itemtype != AEStoreItemType.Airports)
            {
                useButtonNormal = new ColoredElement2D ();
                useButtonGrey   = new ColoredElement2D ();

                var normalUseButtonImage = GRPCore.Instance.textureLoader["inv_use_btn_blauw"];
                var greyUseButtonImage = GRPCore.Instance.textureLoader["inv_use_btn_grijs"];

                // Each use button is baked into one texture: the button art with the localized
                // label drawn at its centre.
                List<FlattenTextureData> flattenData = new List<FlattenTextureData>();
                flattenData.Add(new FlattenTextureData(0, 0, normalUseButtonImage, 1f));
                flattenData.Add(new FlattenTextureData((normalUseButtonImage.width/2),normalUseButtonImage.height/2, DictionaryDeserializer.GetText("UseButton",true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.LowerCenter, -1, false));

                Texture2D normalflat  = GRPCore.Instance.textureUtility.FlattenTexture(normalUseButtonImage.width, normalUseButtonImage.height, flattenData.ToArray(),true, false, true);
                flattenData.Clear();
                
                flattenData.Add(new FlattenTextureData(0, 0, greyUseButtonImage, 1f));
                flattenData.Add(new FlattenTextureData(( greyUseButtonImage.width / 2 ), ( greyUseButtonImage.height / 2 ), DictionaryDeserializer.GetText("UseButton", true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.LowerCenter, -1, false));

                Texture2D greyflat    = GRPCore.Instance.textureUtility.FlattenTexture(greyUseButtonImage.width, greyUseButtonImage.height, flattenData.ToArray(), true, false, true);
                

                useButtonNormal.InitElement2D(new Vector2(useButtonX, buttonY), normalflat);
                useButtonGrey.InitElement2D(new Vector2(useButtonNormal.x, buttonY), greyflat);

                // Both use buttons occupy the same spot. UpdateButtonVisability shows exactly one
                // of them, and the normal one is added last, so it sits above the grey one.
                useButtonNormal.width = useButtonGrey.width = shopButton.width;

                addChild(useButtonGrey);
                addChild(useButtonNormal);

                // Both variants share one click id, so a tap reports "_use" whichever of them is
                // visible.
                useButtonGrey.nameID = useButtonNormal.nameID = clickId + "_use";
                shopButton.nameID   = clickId + "_shop";

                UpdateButtonVisability();
            }
        }
    }

    /// <summary>
    /// Accept goes in the left slot and decline in the right. Both labels are baked into the button
    /// textures like the use buttons.
    /// </summary>
    private void CreateGiftButtons(int leftButtonx,int rightButtonx, int buttonsY,int buttonWidth)
    {
        ColoredElement2D acceptButton = new ColoredElement2D();
        ColoredElement2D declineButton = new ColoredElement2D();
        List<FlattenTextureData> flattenData = new List<FlattenTextureData>();
        
        //Accept Button
        Texture2D acceptImage = GRPCore.Instance.textureLoader["inv_open_btn"];
        flattenData.Add(new FlattenTextureData(0, 0, acceptImage, 1f));
        flattenData.Add(new FlattenTextureData((acceptImage.width/2),acceptImage.height/2, DictionaryDeserializer.GetText("OpenButton",true), Color.white, LCFont.Noa, LCFontSize._20, TextAnchor.LowerCenter, -1, false));
        Texture2D acceptImageFlat  = GRPCore.Instance.textureUtility.FlattenTexture(acceptImage.width, acceptImage.height, flattenData.ToArray(),true, false, true);
        acceptButton.InitElement2D(new Vector2(leftButtonx, buttonsY),acceptImageFlat);
        acceptButton.nameID = clickId + "_accept";
        flattenData.Clear();

        //Decline Button
        Texture2D declineImage = GRPCore.Instance.textureLoader["inv_decline_btn_blauw"];
        flattenData.Add(new FlattenTextureData(0, 0, declineImage, 1f));
        flattenData.Add(new FlattenTextureData(( declineImage.width / 2 ), ( declineImage.height / 2 ), DictionaryDeserializer.GetText("DeclineButton" , true ), Color.white, LCFont.Noa, LCFontSize._20, TextAnchor.LowerCenter, -1, false));
        Texture2D declineImageFlat = GRPCore.Instance.textureUtility.FlattenTexture(declineImage.width, declineImage.height, flattenData.ToArray(),true, false, true);
        declineButton.InitElement2D(new Vector2(rightButtonx, buttonsY), declineImageFlat );
        declineButton.nameID = clickId + "_decline";

        // Both buttons are forced to the shared button width, whatever their texture size.
        acceptButton.width = declineButton.width = buttonWidth;

        addChild(acceptButton);
        addChild(declineButton);
    }

    // Button Helper
    
    private void UpdateForSale()
    {
        // Airplanes never get a ribbon, and this method returns before touching it.
        if ( dataObject.Itemtype == AEStoreItemType.Airplanes )
        {
            return;
        }
        hasForSale  = false;

        //Display the Available for sale Ribbon.
        if ( dataObject.Itemtype == AEStoreItemType.Airports && AMCore.Instance.inventoryData.GetAmountForKey( dataObject.Storeid , dataObject.Itemtype ) == 0 )
        {
            if ( forSaleBanner == null )
            {
                forSaleBanner       = new ColoredElement2D();

                // The texture key gets a localized image suffix, and the ribbon is aligned to the
                // card's right edge.
                Texture2D tex       = GRPCore.Instance.textureLoader["inv_buy_now" + DictionaryDeserializer.GetImageSuffix()];
                forSaleBanner.InitElement2D( new Vector2( cardWidth - tex.width , 0 ) , tex );

                addChild(forSaleBanner);
            }
        }
        else
        {
            if ( forSaleBanner != null )
            {
                removeChild( forSaleBanner, false );
                forSaleBanner = null;
            }
        }
    }

    // Update Helper Functions
        private void UpdateNumberIndication()
        {
            if ( numberHolder == null )
            {
                return;
            }

            // Number display
            int currentValue  = AMCore.Instance.inventoryData.GetAmountForKey( dataObject.Storeid , dataObject.Itemtype );
            int numberwidth   = 0;
            int numberheight  = 0;
            
            // Index 3 holds the previous count text, because 0–2 are the slices. It is removed so
            // the counts do not pile up.
            if ( numberHolder.children.Count > 3 )
            {
                numberHolder.removeChild( numberHolder.children[3], true );
            }
            
            Color textColor = ColorHelper.HexToColor( "0x00a1de" );

            // A zero or negative count is drawn grey instead of blue.
            if ( currentValue <= 0 )
            {
                textColor   = ColorHelper.HexToColor( "0x808080" );
            }

            Texture2D numberTex = GRPCore.Instance.textureUtility.TextToTexture2D ( "" + currentValue , out numberwidth , out numberheight , textColor , LCFontSize._32 , LCFont.Noa , -1 , true, true, false );
            ColoredElement2D number = new ColoredElement2D();
            // The text is centred in the 50 px badge. Example: 20 px wide text gives x = 25 − 10 =
            // 15.
            number.InitElement2D( new Vector2((numberHolderWidth/2)-numberwidth/2 , -2 ) , numberTex );

            numberHolder.addChild( number );

        }



        private void UpdateButtonVisability()
        {
            // Both buttons exist only for non-gift, non-airport cards built with buttons. In every
            // other case this does nothing.
            if ( useButtonGrey != null && useButtonNormal != null )
            {
                int amount = AMCore.Instance.inventoryData.GetAmountForKey( dataObject.Storeid , dataObject.Itemtype );

                if ( amount > 0 )
                {
                    useButtonGrey.visible   = false;
                    useButtonNormal.visible = true;
                }
                else
                {
                    useButtonGrey.visible   = true;
                    useButtonNormal.visible = false;
                }
            }
        }

    /// <summary>
    /// The button and ribbon references are cleared, so UpdateGraphics leaves the use buttons and
    /// the ribbon alone until the card is built again.
    /// </summary>
    public override void DeleteContent()
    {
        base.DeleteContent();

        useButtonNormal = null;
        useButtonGrey   = null;
        shopButton      = null;
        forSaleBanner   = null;
    }
}
