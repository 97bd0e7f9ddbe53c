/*
 * A card widget for one hurricane countermeasure. It flattens a background and a localized title
 * into one texture. In buy mode it adds an amount counter, buy and remove buttons and a price
 * label; in use mode it adds a use button and a stack of back cards, one per copy beyond the
 * first. HandleClick sends taps to AddOneCard, SubtractCard or UseOneCard by name suffix; these
 * change saveData and credits and then refresh visuals through updateAmount. Update plays a
 * staggered intro slide and then single-card add or remove animations toward rest positions
 * recorded per element; it does nothing until InitCard has created stackContainer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventCard : Element2D
{
	protected Element2D mainCardTexture;

	private float _cardWidth;

	private Element2D _amountLabel;

	private Element2D btnSell;

	private Element2D btnBuy;

	private Element2D _priceLabel;

	private Element2D _infoBtn;

	private Element2D _useButton;

	public AvailableHurricaneCM saveData;

	public HurricaneCMSharedInfo sharedInfo;

	private CardDisplayMode displayMode;

	protected Element2D stackContainer;

	/// <summary>
	/// Pixels each back card is shifted right and up per stack position; twice this value is
	/// trimmed from its width.
	/// </summary>
	private int stackDistance = 5;

	private float timeOfInit;

	/// <summary>
	/// Vertical start offset from which the main card and stack slide in during the intro.
	/// </summary>
	private float cardOffset = -250f;

	private bool ease = true;

	private float timeToAnimateAfterInit = 0.3f;

	/// <summary>
	/// Rest position and size recorded when an element is registered; every animation interpolates
	/// toward these.
	/// </summary>
	private Dictionary<Element2D, Vector2> cardsTargetDestination = new Dictionary<Element2D, Vector2>();

	private Dictionary<Element2D, Vector2> cardsTargetSizes = new Dictionary<Element2D, Vector2>();

	/// <summary>
	/// Intro progress, driven past 1 by Update; it starts below zero by stateOffset so cards later
	/// in a row begin later.
	/// </summary>
	private float allCardsState;

	/// <summary>
	/// Progress of a single add or remove animation, where 1 ends it.
	/// </summary>
	private float oneCardsState;

	private float stateOffset;

	private bool doRemoveOneCard;

	private bool doAddOneCard;

	public virtual void InitCard(AvailableHurricaneCM counterMeasure, HurricaneCMSharedInfo sharedInfo, int idx, CardDisplayMode displayMode)
	{
		// For example, idx 2 gives offset 1.0, so allCardsState starts at -1 and this card's intro
		// waits until it climbs back above 0.
		stateOffset = (float)idx * 0.5f;
		InitElement2D();
		nameID = sharedInfo.type.ToString();
		saveData = counterMeasure;
		this.sharedInfo = sharedInfo;
		this.displayMode = displayMode;
		mainCardTexture = new Element2D();
		mainCardTexture.nameID = nameID + "_background";
		Texture2D texture2D = GRPCore.Instance.textureLoader[sharedInfo.backgroundReference];
		_cardWidth = texture2D.width;
		mainCardTexture.InitElement2D(Vector2.zero, DrawCardTexure(texture2D, "HurricaneCM" + sharedInfo.type + "Title"));
		StoreElement2DIdentity(mainCardTexture);
		stackContainer = new Element2D();
		addChild(stackContainer);
		// The stack is filled and added as a child before the main card texture.
		FillCardStack(true);
		addChild(mainCardTexture);
		switch (displayMode)
		{
		case CardDisplayMode.buy:
			_amountLabel = new Element2D();
			_amountLabel.nameID = nameID + "nCards";
			_amountLabel.x = 120f;
			_amountLabel.y = -10f;
			mainCardTexture.addChild(_amountLabel);
			_amountLabel.isTappable = false;
			// CreateButton names elements nameID + "_" + name, giving the "_plus", "_minus" and
			// "_use" suffixes HandleClick matches.
			btnBuy = CreateButton(string.Empty, GRPCore.Instance.textureLoader["eventBtn_Buy"], "plus");
			btnBuy.x = 5f;
			btnBuy.y = 150f;
			mainCardTexture.addChild(btnBuy);
			btnSell = CreateButton(DictionaryDeserializer.GetText("RemoveCM"), GRPCore.Instance.textureLoader["eventBtn_Remove"], "minus");
			btnSell.x = 5f;
			btnSell.y = 185f;
			btnSell.material = AMCore.Instance.libraries.worldEvents.guiGrayscaleMaterial;
			mainCardTexture.addChild(btnSell);
			_priceLabel = new Element2D();
			_priceLabel.nameID = nameID + "_nCards";
			_priceLabel.y = 3f;
			btnBuy.addChild(_priceLabel);
			_priceLabel.isTappable = false;
			// Also refreshes the price through updatePrice.
			updateAmount();
			break;

		case CardDisplayMode.use:
			_useButton = CreateButton(DictionaryDeserializer.GetText("UseCM"), GRPCore.Instance.textureLoader["EventCard_btn_oranje"], "use");
			_useButton.x = 40f;
			_useButton.y = -40f;
			mainCardTexture.addChild(_useButton);
			break;
		}
		timeOfInit = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Builds one texture the size of the button art, with the text centered at half width and half
	/// height.
	/// </summary>
	private Element2D CreateButton(string text, Texture2D texture2D, string name, LCFontSize size = LCFontSize._22, LCFont font = LCFont.Noa, int wordwrap = -1)
	{
		Element2D element2D = new Element2D();
		element2D.nameID = nameID + "_" + name;
		int width = texture2D.width;
		int height = texture2D.height;
		List<FlattenTextureData> list = new List<FlattenTextureData>();
		list.Add(new FlattenTextureData(0, 0, texture2D));
		list.Add(new FlattenTextureData(width / 2, height / 2, text, Color.white, LCFont.Noa, size, TextAnchor.MiddleCenter, wordwrap));
		element2D.InitElement2D(Vector2.zero, GRPCore.Instance.textureUtility.FlattenTexture(width, height, list.ToArray()));
		return element2D;
	}

	private void FillCardStack(bool init = false)
	{
		doRemoveOneCard = false;
		oneCardsState = 0f;
		allCardsState = 0f - stateOffset;
		// Rebuilds the stack from scratch; the loop runs num from amount-1 down to 1, so amount 3
		// adds cards 2 then 1, and amount 0 or 1 adds none.
		stackContainer.removeAllChildren();
		if (displayMode == CardDisplayMode.use)
		{
			int num = saveData.amount;
			while (--num > 0)
			{
				AddOneCardToStack(num);
			}
		}
	}

	/// <summary>
	/// Places card i at (i*5, -i*5) and narrows it by i*10, e.g. i=2 gives (10,-10) and 20 pixels
	/// less width.
	/// </summary>
	private void AddOneCardToStack(int i, bool addAsFirst = false)
	{
		Texture2D background = GRPCore.Instance.textureLoader[sharedInfo.backgroundReference];
		_cardWidth = background.width;
		Element2D element2D = new Element2D();
		Vector2 vector = new Vector2(i * stackDistance, -(i * stackDistance));
		element2D.InitElement2D(vector, DrawCardTexure(background));
		element2D.width -= i * stackDistance * 2;
		if (addAsFirst)
		{
			stackContainer.addChildAt0(element2D);
		}
		else
		{
			stackContainer.addChild(element2D);
		}
		StoreElement2DIdentity(element2D);
	}

	private void StoreElement2DIdentity(Element2D element)
	{
		// Only the first registration counts; a repeated call leaves the recorded rest position
		// and size unchanged.
		if (!cardsTargetDestination.ContainsKey(element))
		{
			cardsTargetDestination.Add(element, new Vector2(element.x, element.y));
			cardsTargetSizes.Add(element, new Vector2(element.width, element.height));
		}
	}

	/// <summary>
	/// Always outputs a 145x214 texture; the localized title is drawn at (72,14) only for a
	/// non-empty key.
	/// </summary>
	public static Texture2D DrawCardTexure(Texture2D background, string titleText = "")
	{
		List<FlattenTextureData> list2;
		List<FlattenTextureData> list = (list2 = new List<FlattenTextureData>());
		list.Add(new FlattenTextureData(0, 0, background));
		if (titleText != null && titleText != string.Empty)
		{
			list2.Add(new FlattenTextureData(72, 14, DictionaryDeserializer.GetText(titleText), Color.white, LCFont.Noa, LCFontSize._16, TextAnchor.MiddleCenter));
		}
		return GRPCore.Instance.textureUtility.FlattenTexture(145, 214, list2.ToArray());
	}

	private void updateAmount()
	{
		Material guiGrayscaleMaterial = AMCore.Instance.libraries.worldEvents.guiGrayscaleMaterial;
		if (_amountLabel != null)
		{
			FlattenTextureData[] textures = new FlattenTextureData[2]
			{
				new FlattenTextureData(0, 0, GRPCore.Instance.textureLoader["EventCard_CounterBG"]),
				new FlattenTextureData(16, 14, saveData.amount.ToString(), ColorHelper.HexToColor("01a1df"), LCFont.Noa, LCFontSize._32, TextAnchor.MiddleCenter)
			};
			_amountLabel.texture = GRPCore.Instance.textureUtility.FlattenTexture(32, 32, textures, true, false);
			_amountLabel.updateSize(false);
			_amountLabel.visible = true;
			updatePrice();
			// Grays the main card while no copies are owned.
			if (saveData.amount > 0)
			{
				mainCardTexture.material = null;
			}
			else
			{
				mainCardTexture.material = guiGrayscaleMaterial;
			}
		}
		if (btnSell != null)
		{
			if (saveData.amount > 0)
			{
				btnSell.material = null;
			}
			else
			{
				btnSell.material = guiGrayscaleMaterial;
			}
		}
		if (btnBuy != null)
		{
			// The buy button is grayed exactly when the amount equals the cap.
			if (saveData.amount == sharedInfo.maxAmount)
			{
				btnBuy.material = guiGrayscaleMaterial;
			}
			else
			{
				btnBuy.material = null;
			}
		}
	}

	private void updatePrice()
	{
		if (_priceLabel != null)
		{
			int W;
			int H;
			Era era = Era.Pioneers;
			if (AMCore.Instance.gameLayerManager != null)
			{
				era = AMCore.Instance.gameLayerManager.currentEra;
			}
			// Prices are indexed by era, falling back to Pioneers when no layer manager exists.
			int num = sharedInfo.price[(int)era];
			// With base 100, increment 0.1 and amount 2, this gives 100 + 100*0.1*2 = 120;
			// AddOneCard and SubtractCard charge and refund this stored value.
			saveData.priceSale = (int)Mathf.Round((float)num + (float)num * sharedInfo.priceIncrement * (float)saveData.amount);
			Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(saveData.priceSale.ToString(), out W, out H, Color.white);
			// Centers the text on the card: width 145 and W 31 give 72.5 - 15 = 57.5, since W/2 is
			// integer division.
			_priceLabel.x = _cardWidth / 2f - (float)(W / 2);
			_priceLabel.texture = texture;
			_priceLabel.updateSize(false);
			_priceLabel.visible = true;
		}
	}

	public bool HandleClick(string tappedElementName)
	{
		bool result = default(bool);
		// Matches by substring; the use branch runs only when SelectAndApply succeeds.
		if (tappedElementName.IndexOf("_plus") > -1)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Hurricane - Buy card", sharedInfo.title);
			AddOneCard();
		}
		else if (tappedElementName.IndexOf("_minus") > -1)
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Hurricane - Remove card", sharedInfo.title);
			SubtractCard();
		}
		else if (tappedElementName.IndexOf("_use") > -1 && AMCore.Instance.worldEvents.hurricaneCountermeasures.SelectAndApply(saveData.type))
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Hurricane - Use card", sharedInfo.title);
			// Decrements without refund or sale event, then starts the fly-off animation.
			SubtractCard(false);
			UseOneCard();
		}
		return result;
	}

	public void AddOneCard(bool isSale = true)
	{
		// The credit check runs first whatever isSale is, so a non-sale add also needs enough
		// credits.
		if (AMCore.Instance.inventoryData.Credits >= saveData.priceSale)
		{
			int amount = this.amount;
			// At the cap this plays a deny sound and changes nothing.
			if (amount >= sharedInfo.maxAmount)
			{
				GRPCore.Instance.simpleAudioManager.Play(4, "DenyOrErrorSound");
				return;
			}
			saveData.amount++;
			if (isSale)
			{
				// priceSale is still the price computed for the previous amount here, because
				// updateAmount recomputes it only afterwards.
				AMCore.Instance.inventoryData.changeCredits(-saveData.priceSale);
			}
			saveData.totalCost += saveData.priceSale;
			updateAmount();
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Hurricane - Bought card", sharedInfo.title);
			if (!isSale)
			{
				// A non-sale add inserts a new back card at the front, indexed by the current
				// stack count, and animates it in from the pointer.
				AddOneCardToStack(stackContainer.children.Count, true);
				oneCardsState = 0f;
				doAddOneCard = true;
			}
		}
		else
		{
			AMCore.Instance.hudManager.NotEnoughMoney();
			if (DebugMaster.LOGS_LEVEL >= 2)
			{
				Debug.LogWarning("Can not buy. Too expensive");
			}
		}
	}

	public void SubtractCard(bool isSale = true)
	{
		if (saveData.amount > 0)
		{
			saveData.amount--;
			// Recomputing before the refund makes it match the purchase: base 100, increment 0.1,
			// going from 2 to 1 refunds 110, the price paid when going from 1 to 2.
			updateAmount();
			if (isSale)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Hurricane - Sold card", sharedInfo.title);
				AMCore.Instance.inventoryData.changeCredits(saveData.priceSale);
			}
			saveData.totalCost -= saveData.priceSale;
		}
		if (saveData.amount == 0)
		{
			// Clears any leftover cost once no copies remain.
			saveData.totalCost = 0;
		}
	}

	public void UseOneCard()
	{
		// Update removes stack child 0 once progress passes 1.
		oneCardsState = 0f;
		doRemoveOneCard = true;
	}

	public int amount
	{
		get
		{
			return saveData.amount;
		}
	}

	public int cost
	{
		get
		{
			return saveData.totalCost;
		}
	}

	public override void Dispose(bool unloadAllResources = false)
	{
		if (mainCardTexture != null)
		{
			mainCardTexture.Dispose();
		}
		mainCardTexture = null;
		base.Dispose();
	}

	public override void Update()
	{
		if (!(stackContainer == null) && stackContainer.children != null)
		{
			List<Element2D> children = stackContainer.children;
			if (allCardsState < 1f)
			{
				int count = children.Count;
				// The intro speed falls as the stack grows: with 3 back cards each frame adds
				// deltaTime*6/4, so a card starting at zero takes about 0.67 s.
				allCardsState += Element2DRenderer.deltaTime / ((float)count + 1f) * 6f;
				Vector2 vector = new Vector2(0f, cardOffset);
				// The main card is scaled by count and back cards by count+1, so with count 2 the
				// main card lands at t=0.5, child 1 at 2/3 and child 0 at 1.
				AnimateElement2D(0, children.Count, mainCardTexture, vector, Vector2.zero, allCardsState);
				if (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						Element2D element2D = children[i];
						if (cardsTargetDestination.ContainsKey(element2D))
						{
							int idx = children.Count - i - 1;
							AnimateElement2D(idx + 1, count + 1, element2D, vector, cardsTargetDestination[element2D], allCardsState);
						}
					}
				}
			}
			else if (allCardsState > 1f)
			{
				// Clamps the overshoot; the intro block is not entered again until FillCardStack
				// resets the state.
				allCardsState = 1f;
			}
			if (doRemoveOneCard && stackContainer.children.Count > 0)
			{
				oneCardsState += Element2DRenderer.deltaTime * 2f;
				if (oneCardsState > 1f)
				{
					// Removes child 0 straight from the list once its animation ends.
					children.RemoveAt(0);
					doRemoveOneCard = false;
				}
				else
				{
					// The target is the screen's horizontal center relative to this card, at
					// cardOffset; the card runs from rest toward it because lerpT is 1 - progress,
					// shrinking as it goes.
					Vector2 currentPos = new Vector2((float)(Screen.width / 2) - x, cardOffset);
					Element2D element2D2 = children[0];
					AnimateElement2D(0, 0, element2D2, currentPos, cardsTargetDestination[element2D2], 1f - oneCardsState, true);
				}
			}
			if (doAddOneCard && stackContainer.children.Count > 0)
			{
				oneCardsState += Element2DRenderer.deltaTime * 2f;
				if (oneCardsState > 1f)
				{
					doAddOneCard = false;
				}
				else
				{
					Vector2 vector2 = Input.mousePosition;
					// Unity's mouse origin is bottom-left, so y is flipped before x and y are
					// subtracted to get card-local coordinates.
					vector2.y = Screen.height - vector2.y;
					Vector2 vector3 = new Vector2(vector2.x - x, vector2.y - y);
					Element2D element2D3 = children[0];
					AnimateElement2D(0, 0, element2D3, vector3, cardsTargetDestination[element2D3], oneCardsState, true);
				}
			}
		}
	}

	private void AnimateElement2D(int idx, int iMax, Element2D element, Vector2 currentPos, Vector2 targetPos, float lerpT, bool scale = false)
	{
		float num = lerpT;
		// iMax 0 uses lerpT unchanged; otherwise each index gets its own slice of the shared
		// progress.
		if (iMax > 0)
		{
			num = lerpT * (float)iMax - (float)idx;
		}
		if (num <= 0f)
		{
			element.visible = false;
		}
		if (num >= 1f)
		{
			element.visible = true;
			element.x = targetPos.x;
			element.y = targetPos.y;
			element.alpha = 1f;
		}
		else
		{
			element.visible = true;
			Vector2 vector = Vector2.Lerp(currentPos, targetPos, MathHelper.EaseInQ(num));
			element.x = vector.x;
			element.y = vector.y;
			element.alpha = num;
			if (scale)
			{
				// Sizes are scaled from the recorded rest size by the local progress.
				element.width = cardsTargetSizes[element].x * num;
				element.height = cardsTargetSizes[element].y * num;
			}
		}
	}
}
