using UnityEngine;

/// <summary>
/// Inventory base card.
/// </summary>
public class InventoryBaseCard : Element2D
{
	public enum BGStyle
	{
		normal,
		main,
		upgrade,
		locked,
		iap
	}
	
	protected int cardWidth = 256;
	public int CardWidth
	{
		get{return cardWidth;}
	}
	
	protected int cardheight = 150;
	
	protected int sideSpacing = 5;
	
	protected ColoredElement2D background;
	
	protected ColoredElement2D header;
	
	public ColoredElement2D numberHolder;
	
	public const string USE = "use";
	
	public const string SHOP = "shop";
	
	public const string ACCEPT = "accept";
	
	public const string DECLINE = "decline";
	
	protected string title;
	
	protected string clickId;
	
	public string ID
	{
		get{return clickId;}
	}
	
	protected BGStyle bgStyle;
	
	public bool isCreated;
	
	//-----------------------------------
	// CONSTRUCTOR
	//-----------------------------------
	
	public InventoryBaseCard(){}
	
	public InventoryBaseCard(string title, string clickId)
	{
		this.title = title;
		this.clickId = clickId;
		InitElement2D();
	}

	//-----------------------------------
	// PUBLIC FUNCTIONS
	//-----------------------------------
		
	/// <summary>
	/// Creates the base content. 
	/// </summary>
	public virtual void CreateContent()
	{
		CreateBackground();
		CreateHeader();
		
		isCreated = true;
	}
	
	//-----------------------------------
	// PRIVATE/PROTECTED FUNCTIONS
	//-----------------------------------
	
	/// <summary>
	/// Creates the actual card in which everything is to be displayed in 
	/// </summary>
	private void CreateBackground()
	{
		string bkgImage = null;
		switch(bgStyle)
		{
		case BGStyle.normal:
			bkgImage = "inv_background_card";
			break;
		case BGStyle.main:
			bkgImage = "inv_background_main_card";
			break;
		case BGStyle.upgrade:
			bkgImage = "inv_background_upgrade_card";
			break;
		case BGStyle.locked:
			bkgImage = "inv_background_locked_card";
			break;
		case BGStyle.iap:
			bkgImage = "inv_background_iap_card";
			break;
		}
		
		background = new ColoredElement2D();
		background.InitElement2D(Vector2.zero,GRPCore.Instance.textureLoader[bkgImage]);
		background.nameID = clickId;
		nameID = clickId;
		addChild(background);
	}
	
	/// <summary>
	/// Create the header that is to be displayed on top of the card.
	/// </summary>
	public virtual void CreateHeader()
	{
		Texture2D headerTexture = GRPCore.Instance.textureUtility.TextToTexture2D(title, ColorHelper.HexToColor("0xffffff"), LCFontSize._20, LCFont.Noa, -1, true, true, false);
		header = new ColoredElement2D();
		header.InitElement2D(new Vector2(sideSpacing*2,sideSpacing), headerTexture);
		header.isTappable = false;
		addChild(header);
	}
	
	/// <summary>
	/// Deletes the content thats created in CreateContent 
	/// </summary>
	public virtual void DeleteContent()
	{
    	removeAllChildren(false);
    	background = null;
    	isCreated = false;
	}
}
