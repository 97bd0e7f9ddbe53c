/*
 * Builds the top-level inventory card for one content category: a localized title, the category's
 * picture and a badge showing a count. The constructor derives the title and click id from the
 * category enum name and initializes the element. CreateContent adds the picture and the badge;
 * the picture's nameID equals the card's click id, so tapping it reports the card.
 * UpdateStringIndication fills the badge text from inventory, world or social data and can be
 * called again to refresh it, re-initializing the same counterHolder each time.
 */
using UnityEngine;

public class InventoryRootCard : InventoryBaseCard
{
    private Texture2D                           rootTexture;

    private Texture2D                           plane;
    
    /// <summary>
    /// The initial instance is replaced in CreateCounter. After that, UpdateStringIndication
    /// re-initializes this same element instead of adding a new one.
    /// </summary>
    private ColoredElement2D   	                counterHolder   = new ColoredElement2D();
    private InventoryBar.InventoryContentType   contentType;
    
    /// <summary>
    /// Twice the badge width of an item card, leaving room for text such as "3/12".
    /// </summary>
    private int                                 numberHolderWidth  = 100;
    private int                                 numberHolderHeight = 20;
    
    public InventoryRootCard ( InventoryBar.InventoryContentType   contentType , Texture2D rootTexture )
    {
        // The localization key is the enum name plus "Card", for example "AirplanesCard".
        title               = DictionaryDeserializer.GetText( contentType.ToString() + "Card" , true );
        clickId             = "Inventory_Root_" + contentType.ToString();
        this.contentType    = contentType;
        this.rootTexture    = rootTexture;
        
        bgStyle             = BGStyle.normal;
        
        InitElement2D();
    }
    
    public override void CreateContent()
    {
        if ( isCreated ) return;
        
        base.CreateContent();
        
        ColoredElement2D miniatureHolder    = new ColoredElement2D();
        // The picture is centred horizontally: cardWidth/2 − texture width/2.
        miniatureHolder.InitElement2D( new Vector2(cardWidth/2 - rootTexture.width/2, 20) ,  rootTexture );
        miniatureHolder.nameID              = clickId;
        
        background.addChild(miniatureHolder);
        
        CreateCounter();
    }
    
    private void CreateCounter()
    {
        numberHolder = new ColoredElement2D();
        numberHolder.InitElement2D(new Vector2(cardWidth - ( numberHolderWidth - 10 ), -(numberHolderHeight/2) ) , null );
        numberHolder.color = Color.white;


        ColoredElement2D leftbit        = new ColoredElement2D();
        leftbit.InitElement2D( new Vector2(-16 , 0 ), GRPCore.Instance.textureLoader["cirkel_slice_left"]    );
        leftbit.color                   = Color.white;

        numberHolder.addChild(leftbit);

        ColoredElement2D middlebit        = new ColoredElement2D();
        middlebit.InitElement2D( new Vector2(16, 0 ), GRPCore.Instance.textureLoader["cirkel_slice_middle"]  );
        middlebit.color                   = Color.white;
        middlebit.width                   = numberHolderWidth - leftbit.width;
        
        numberHolder.addChild(middlebit);

        ColoredElement2D rightbit       = new ColoredElement2D();
        rightbit.InitElement2D( new Vector2(middlebit.x + middlebit.width , 0 ), GRPCore.Instance.textureLoader["cirkel_slice_right"] );
        rightbit.color                  = Color.white;
        numberHolder.addChild(rightbit);

        
        counterHolder = new ColoredElement2D();
        // Added after the three slices, so the count text becomes the badge's fourth child.
        numberHolder.addChild(counterHolder);

        addChild(numberHolder);
		UpdateStringIndication();
    }

    public void UpdateStringIndication()
    {
		// A content type not listed below leaves the text empty.
		string val = string.Empty;

		switch(contentType)
		{
		case InventoryBar.InventoryContentType.Airplanes:
            val = AMCore.Instance.inventoryData.Airplanes.Count.ToString();
			break;
		case InventoryBar.InventoryContentType.Airports:
            // Airports show owned against total. Example: 3 owned out of 12 gives "3/12".
            val = AMCore.Instance.worldData.airports.FindAll( a => a.Owned ).Count + "/" + AMCore.Instance.worldData.airports.Count;
			break;
		case InventoryBar.InventoryContentType.Buildings:
            val = AMCore.Instance.inventoryData.Buildings.Count.ToString();
			break;
		case InventoryBar.InventoryContentType.Miscellaneous:
			val = AMCore.Instance.inventoryData.Miscellaneous.Count.ToString();
			break;
		case InventoryBar.InventoryContentType.Gifts:
                // The gift badge counts received gifts and received requests together.
                int totalAmount = GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedGifts.Count +
                                  GRPCore.Instance.socialNetworkingManager.socialTradingManager.receivedRequests.Count;
                
                val = totalAmount.ToString();
			break;
		}
		
		int numberwidth   = 0;
		int numberheight  = 0;
		
		Color textColor = ColorHelper.HexToColor( "0x00a1de" );

		Texture2D numberTex = GRPCore.Instance.textureUtility.TextToTexture2D ( val , out numberwidth , out numberheight , textColor , LCFontSize._24, LCFont.Noa , -1 , true, true, false );

		// Centred in the 100 px badge. Example: 30 px wide text gives x = 50 − 15 = 35.
		counterHolder.InitElement2D( new Vector2((numberHolderWidth/2)-numberwidth/2 , 3 ) , numberTex );
    }
}
