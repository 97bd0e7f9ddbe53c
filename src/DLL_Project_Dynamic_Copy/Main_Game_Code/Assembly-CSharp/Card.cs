/*
 * Builds and runs one HUD card that shows a game object: an airplane, an airport, an airplane
 * type, an airport building or gate, or a connection. InitCard picks a background by card type and
 * lays out a fixed grid of child elements, then fills the label, icons and buttons according to
 * the runtime type of the source object. Expand, Collapse and SetMode swap the background for a
 * collapsed, expanded or confirmation variant and set a target height that Update eases the card
 * toward each frame. In confirmation mode extra buttons are attached to the card, and
 * removeConfirmationButtons takes them off again. IncreaseTimeIsInView accumulates time and
 * periodically asks the card manager to refresh airplane and airport cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Card : Element2D
{
	/// <summary>
	/// Reset to -99 by InitCard and set to -1 at its end only for parent cards.
	/// </summary>
	public int airportEntityTypeEnumValue = -99;

	public CardType myType;

	public CardMode cardMode;

	/// <summary>
	/// The object whose runtime type decides which content branch InitCard builds and which refresh
	/// path IncreaseTimeIsInView takes; Dispose clears it.
	/// </summary>
	public object sourceDataObject;

	public string labelText = string.Empty;

	/// <summary>
	/// Seeded by InitCard with a random value in [0, 2), so cards created together reach
	/// refreshTimeInterval at different times.
	/// </summary>
	public float timeInView;

	private float expandButtonMargin = 8f;

	/// <summary>
	/// InitCard overwrites this with -26 before any layout uses it; it is added to Screen.height
	/// minus the background height to get the card's resting y.
	/// </summary>
	private float yPosOffset = -27f;

	public float refreshTimeInterval = 4f;

	/// <summary>
	/// Flips on each refresh of a flying airplane, so the picture alternates between the normal
	/// card graphic and a passenger-fill face image.
	/// </summary>
	private bool showFaces;

	private string flavorText = string.Empty;

	public float originalSpawnPositionX;

	public Element2D backgroundContainer;

	public Element2D graphicsContainer;

	public Element2D labelContainer;

	public Element2D gatesIndicator;

	public Element2D expandButton;

	public Element2D buyButton;

	public Element2D useButton;

	public Element2D flyButton;

	public Element2D zoomInButton;

	public Element2D sellPlaneButton;

	public Element2D specialIcon;

	public Element2D specialIconContent;

	public Element2D icon1;

	public Element2D icon2;

	public Element2D icon3;

	public Element2D icon4;

	public Element2D flavorTextElement;

	/// <summary>
	/// Makes Activate trigger at most one refresh per card.
	/// </summary>
	private bool wasActivated;

	/// <summary>
	/// Target y that Update eases toward; SetMode recomputes it whenever the background height
	/// changes.
	/// </summary>
	private float idealYPosition;

	/// <summary>
	/// Offset 10 px down from the card origin; it holds the background, icons, label and content
	/// buttons, while the expand and confirmation elements are added to the card itself.
	/// </summary>
	private Element2D mainContainer;

	public override void Update()
	{
		// Moves y a fraction of the remaining gap each frame, giving an eased slide. With a gap of
		// 100 and deltaTime 0.02 the step is 100 * 0.02 * 15 = 30. The clamp to the gap's size
		// stops overshoot: with deltaTime 0.1 the raw step of 150 is cut to 100, so the card lands
		// exactly.
		if (idealYPosition != base.y)
		{
			float num = idealYPosition - base.y;
			float num2 = Mathf.Abs(num);
			base.y += Mathf.Clamp(num * GameTime.deltaTime * 15f, -num2, num2);
		}
	}

	/// <summary>
	/// Can be called on an existing instance; it rebuilds the child tree and content from scratch.
	/// initContent false skips all source-specific content, leaving the generic graphic and an
	/// empty label, and hasOffset false leaves y and idealYPosition untouched.
	/// </summary>
	public void InitCard(CardType t, object sourceDataObject, string nID = "card_-1", bool initContent = true, bool hasOffset = true)
	{
		// Cleared first so the conditional addChild calls near the end attach only buttons created
		// in this call.
		this.buyButton = null;
		this.useButton = null;
		this.sellPlaneButton = null;
		this.gatesIndicator = null;
		this.flyButton = null;
		this.zoomInButton = null;
		this.yPosOffset = -26f;
		this.airportEntityTypeEnumValue = -99;
		this.timeInView = UnityEngine.Random.Range(0f, 2f);
		base.InitElement2D(Vector2.zero, null);
		this.myType = t;
		base.nameID = nID;
		this.cardMode = CardMode.collapsed;
		this.sourceDataObject = sourceDataObject;
		float alpha = 1f;
		bool flag = false;
		this.mainContainer = new Element2D();
		this.mainContainer.InitElement2D(new Vector2(0f, 10f), null);
		this.mainContainer.nameID = "mainContainer_" + base.nameID;
		base.addChild(this.mainContainer);
		// Card types other than parent, child and gray fall back to the collapsed child
		// background.
		Texture2D background;
		if (this.myType == CardType.parent)
		{
			background = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_parent"];
		}
		else if (this.myType == CardType.child)
		{
			background = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"];
		}
		else if (this.myType == CardType.gray)
		{
			background = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_unused"];
		}
		else
		{
			background = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"];
		}
		this.backgroundContainer = new Element2D();
		this.backgroundContainer.InitElement2D(new Vector2((float)CardManager.xPosOffset, 0f), background);
		this.backgroundContainer.nameID = "bgdContainer_" + base.nameID;
		this.mainContainer.addChild(this.backgroundContainer);
		// Two icon columns, 171 and 210 px right of the card's x offset; the special icon sits at
		// y 35 and icon1/icon2 at y 73.
		float num = CardManager.xPosOffset + 171f;
		float num2 = CardManager.xPosOffset + 210f;
		float topoffset = 35f;
		float num3 = 73f;
		// Height of the normal repair icon, used to place the bottom icon row.
		float height = AMCore.Instance.libraries.airportGUI.repairIcons[HealthClassification.normal].height;
		this.specialIcon = new Element2D();
		this.specialIcon.InitElement2D(new Vector2(num, topoffset), null);
		this.mainContainer.addChild(this.specialIcon);
		this.specialIconContent = new Element2D();
		this.specialIconContent.InitElement2D(new Vector2(this.specialIcon.x + 25f, this.specialIcon.y + 6f), null);
		this.mainContainer.addChild(this.specialIconContent);
		this.icon1 = new Element2D();
		this.icon1.InitElement2D(new Vector2(num, num3), null);
		this.icon1.nameID = "icon1_" + base.nameID;
		this.mainContainer.addChild(this.icon1);
		this.icon2 = new Element2D();
		this.icon2.InitElement2D(new Vector2(num2, num3), null);
		this.icon2.nameID = "icon2_" + base.nameID;
		this.mainContainer.addChild(this.icon2);
		this.icon3 = new Element2D();
		// The bottom row sits 12 px above the background's bottom edge less one icon height, e.g.
		// background 300 and icon 30 give y = -12 + 300 - 30 = 258.
		this.icon3.InitElement2D(new Vector2(num, -12f + (float)background.height - height), null);
		this.icon3.nameID = "icon3_" + base.nameID;
		this.mainContainer.addChild(this.icon3);
		this.icon4 = new Element2D();
		this.icon4.InitElement2D(new Vector2(num2, -12f + (float)background.height - height), null);
		this.icon4.nameID = "icon4_" + base.nameID;
		this.mainContainer.addChild(this.icon4);
		Texture2D texture2D = null;
		if (initContent)
		{
			if (sourceDataObject is AirplaneWO)
			{
				AirplaneWO airplaneWO = (AirplaneWO)sourceDataObject;
				// A disposed airplane gets no content and falls through to the generic graphic
				// below.
				if (airplaneWO != null && !airplaneWO.isDisposed)
				{
					texture2D = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(airplaneWO);
					string text = DictionaryDeserializer.GetText("AirplaneName_" + airplaneWO.Key, true);
					// Label is the localized airplane name followed by its current airport key in
					// parentheses.
					this.labelText = text + " (" + airplaneWO.CurrentAirport.Key + ")";
					this.flavorText = DictionaryDeserializer.GetText("AirplaneDescr_" + airplaneWO.Key, true);
					this.specialIcon.texture = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Passengers", true), Color.white, LCFontSize._16, LCFont.Verdana, -1, true, true, false);
					this.specialIcon.y -= 5f;
					int passengerUnits = airplaneWO.airplanePassengers.GetPassengerUnits();
					// Shows passengers against capacity as "units/capacity", e.g. "12/40".
					this.specialIconContent.texture = GRPCore.Instance.textureUtility.TextToTexture2D(string.Concat(new object[]
					{
						string.Empty,
						passengerUnits,
						"/",
						airplaneWO.mySharedInfo.Capacity
					}), Color.white, LCFontSize._22, LCFont.Noa, -1, true, true, false);
					this.specialIconContent.x = this.specialIcon.x + 6f;
					this.specialIconContent.y += 4f;
					this.icon1.texture = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getIceLevelIcon(airplaneWO.AmountOfIce);
					this.icon2.texture = AMCore.Instance.libraries.airportGUI.repairIcons[GameStatsHelper.GetCurrent_AirplaneHealth(airplaneWO)];
					this.icon3.texture = AMCore.Instance.libraries.airportGUI.moneyMakerIcons[GameStatsHelper.GetOverTime_AirplaneMoneyMaking(airplaneWO, -1)];
					this.icon4.texture = AMCore.Instance.libraries.airportGUI.happinessIcons[GameStatsHelper.GetCurrent_AirplaneHappyness(airplaneWO, -1)];
					this.flyButton = new Element2D();
					// Each button texture is flattened from a base image with centered localized
					// text; the pressed version uses the down image and a different text color,
					// and SetIsButton receives it as the pressed state.
					List<FlattenTextureData> list = new List<FlattenTextureData>();
					Texture2D texture2D2 = AMCore.Instance.libraries.airportGUI.buttons_cards["fly"];
					list.Add(new FlattenTextureData(0, 0, texture2D2, 1f));
					list.Add(new FlattenTextureData(texture2D2.width / 2, texture2D2.height / 2, DictionaryDeserializer.GetText("ButtonFly", true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.MiddleCenter, -1, false));
					Texture2D texture2D3 = GRPCore.Instance.textureUtility.FlattenTexture(texture2D2.width, texture2D2.height, list.ToArray(), true, false, true);
					list.Clear();
					Texture2D texture2D4 = AMCore.Instance.libraries.airportGUI.buttons_cards["fly_down"];
					list.Add(new FlattenTextureData(0, 0, texture2D4, 1f));
					list.Add(new FlattenTextureData(texture2D4.width / 2, texture2D4.height / 2, DictionaryDeserializer.GetText("ButtonFly", true), ColorHelper.HexToColor("#E37222"), LCFont.Noa, LCFontSize._24, TextAnchor.MiddleCenter, -1, false));
					Texture2D texture2D5 = GRPCore.Instance.textureUtility.FlattenTexture(texture2D4.width, texture2D4.height, list.ToArray(), true, false, true);
					this.flyButton.InitElement2D(new Vector2(0f, (float)(10 + background.height - texture2D3.height)), texture2D3);
					this.flyButton.SetIsButton(texture2D5);
					// Visible only while no world event is active and the airplane is flying or
					// queued in the air.
					this.flyButton.visible = this.CheckFlyButtonValid(airplaneWO);
					this.flyButton.nameID = "flyButton_" + base.nameID;
				}
			}
			else if (sourceDataObject is AirportWO)
			{
				AirportWO airportWO = (AirportWO)sourceDataObject;
				if (airportWO != null)
				{
					texture2D = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(airportWO);
					this.labelText = DictionaryDeserializer.GetText("AirportCityName_" + airportWO.Key, true) + " (" + airportWO.Key + ")";
					this.flavorText = DictionaryDeserializer.GetText("AirportDescr_" + airportWO.Key, true);
					this.specialIcon.texture = AMCore.Instance.libraries.airportGUI.abilityIcons["connection"];
					this.gatesIndicator = new Element2D();
					int num4 = 0;
					int num5 = 0;
					// Fills the two counts drawn as "first/second" through out parameters; both
					// start at 0.
					GameStatsHelper.GetCurrent_AirportAvailableGates(airportWO, out num4, out num5);
					Texture2D texture2D6 = GRPCore.Instance.textureUtility.TextToTexture2D(string.Concat(new object[]
					{
						string.Empty,
						num4,
						"/",
						num5
					}), Color.white, LCFontSize._20, LCFont.Noa, -1, true, true, false);
					// Placed 4 px right of the connection icon and 6 px below the icon row top.
					this.gatesIndicator.InitElement2D(new Vector2(num + (float)this.specialIcon.texture.width + 4f, topoffset + 6f), texture2D6);
					this.icon1.texture = AMCore.Instance.libraries.airportGUI.popularityIcons[GameStatsHelper.GetCurrent_AirportPopularitySlots(airportWO)];
					this.icon2.texture = AMCore.Instance.libraries.airportGUI.maintenanceIcons[GameStatsHelper.GetCurrent_AirportMaintenance(airportWO)];
					this.icon3.texture = AMCore.Instance.libraries.airportGUI.landingIcons[GameStatsHelper.GetCurrent_AirportLandingCapacity(airportWO)];
					this.icon4.texture = AMCore.Instance.libraries.airportGUI.happinessIcons[GameStatsHelper.GetCurrent_AirportHappinessClass(airportWO, 33f)];
					List<FlattenTextureData> list2 = new List<FlattenTextureData>();
					// Reuses the fly button artwork with the zoom-in text at a smaller font size.
					Texture2D texture2D7 = AMCore.Instance.libraries.airportGUI.buttons_cards["fly"];
					list2.Add(new FlattenTextureData(0, 0, texture2D7, 1f));
					list2.Add(new FlattenTextureData(texture2D7.width / 2, texture2D7.height / 2, DictionaryDeserializer.GetText("ButtonZoomIn", true), Color.white, LCFont.Noa, LCFontSize._18, TextAnchor.MiddleCenter, -1, false));
					Texture2D texture2D8 = GRPCore.Instance.textureUtility.FlattenTexture(texture2D7.width, texture2D7.height, list2.ToArray(), true, false, true);
					list2.Clear();
					Texture2D texture2D9 = AMCore.Instance.libraries.airportGUI.buttons_cards["fly_down"];
					list2.Add(new FlattenTextureData(0, 0, texture2D9, 1f));
					list2.Add(new FlattenTextureData(texture2D9.width / 2, texture2D9.height / 2, DictionaryDeserializer.GetText("ButtonZoomIn", true), ColorHelper.HexToColor("#E37222"), LCFont.Noa, LCFontSize._18, TextAnchor.MiddleCenter, -1, false));
					Texture2D texture2D10 = GRPCore.Instance.textureUtility.FlattenTexture(texture2D9.width, texture2D9.height, list2.ToArray(), true, false, true);
					this.zoomInButton = new Element2D();
					this.zoomInButton.InitElement2D(new Vector2(0f, (float)(10 + background.height - texture2D8.height)), texture2D8);
					this.zoomInButton.nameID = "zoomInButton_" + base.nameID;
					this.zoomInButton.SetIsButton(texture2D10);
					this.zoomInButton.visible = this.CheckZoominButtonValid();
				}
			}
			else if (sourceDataObject is AirplaneSharedInfo)
			{
				AirplaneSharedInfo airplaneSharedInfo = (AirplaneSharedInfo)sourceDataObject;
				if (airplaneSharedInfo != null)
				{
					texture2D = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(airplaneSharedInfo);
					this.labelText = DictionaryDeserializer.GetText("AirplaneName_" + airplaneSharedInfo.Key, true);
					this.flavorText = DictionaryDeserializer.GetText("AirplaneDescr_" + airplaneSharedInfo.Key, true);
					this.specialIcon.texture = AMCore.Instance.libraries.airportGUI.specialIcons["seats"];
					this.specialIconContent.texture = GRPCore.Instance.textureUtility.TextToTexture2D(string.Empty + airplaneSharedInfo.Capacity, Color.white, LCFontSize._24, LCFont.Noa, -1, true, true, false);
					this.icon1.texture = AMCore.Instance.libraries.airportGUI.haulIcons[airplaneSharedInfo.RangeClass];
					this.icon2.texture = AMCore.Instance.libraries.airportGUI.speedIcons[airplaneSharedInfo.SpeedClassification];
					this.useButton = new Element2D();
					// Button y uses Screen.width / 100 with integer division, e.g. 1920 gives 19,
					// plus the background height minus the use button height.
					this.useButton.InitElement2D(new Vector2(0f, (float)(Screen.width / 100 + background.height - AMCore.Instance.libraries.airportGUI.buttons_cards["use"].height)), AMCore.Instance.libraries.airportGUI.buttons_cards["use"]);
					this.useButton.nameID = "useButton_" + base.nameID;
					this.useButton.SetIsButton(AMCore.Instance.libraries.airportGUI.buttons_cards["use_down"]);
					this.useButton.visible = this.CheckUseButtonValid();
					// Airplane-type cards are always shown gray; the later layout still uses the
					// local background chosen above, not this replacement texture.
					this.myType = CardType.gray;
					this.backgroundContainer.texture = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_unused"];
					Texture2D texture2D11 = AMCore.Instance.libraries.airportGUI.buttons_cards["sellPlane"];
					this.sellPlaneButton = new Element2D();
					this.sellPlaneButton.SetIsButton(AMCore.Instance.libraries.airportGUI.buttons_cards["sellPlaneDown"]);
					// Placed right of the use button with a gap of Screen.width / 200 as a float,
					// e.g. 9.6 px at 1920 wide.
					this.sellPlaneButton.InitElement2D(new Vector2(this.useButton.x + (float)Screen.width / 200f + this.useButton.width, this.useButton.y), texture2D11);
					this.sellPlaneButton.nameID = "sellAirplaneButton_" + base.nameID;
					this.sellPlaneButton.visible = this.CheckSellButtonValid();
				}
			}
			else if (sourceDataObject is AirportEntityWO)
			{
				AirportEntityWO airportEntityWO = (AirportEntityWO)sourceDataObject;
				if (airportEntityWO != null)
				{
					// Gates get a passenger view only while the card manager's passenger
					// visualiser flag is set; other entities, or gates without it, take the
					// building branch.
					if (CardManager.selectedPassengerVisualiser && (airportEntityWO.myData.airportEntityType == AirportEntityType.terminalGateModern || airportEntityWO.myData.airportEntityType == AirportEntityType.terminalGateOld))
					{
						GateWO gate = (GateWO)airportEntityWO;
						texture2D = AMCore.Instance.libraries.airportGUI.GetAirplaneCardGraphic(string.Empty, AirplaneState.idle);
						this.labelText = gate.ParentAirportKey + " > " + gate.DestinationKey;
						PassengerBridge bridge = AMCore.Instance.visualizers.passengerConnections.GetBridge(gate.ParentAirportKey, gate.DestinationKey, false, true);
						// Without a bridge the airplanes-on-connection badge is skipped and only
						// the waiting-passengers badge is added.
						if (bridge != null)
						{
							Element2D element2D = new Element2D();
							element2D.InitElement2D(new Vector2(num, topoffset), AMCore.Instance.libraries.airportGUI.Planes_On_Connection);
							this.mainContainer.addChild(element2D);
							Element2D element2D2 = new Element2D();
							AirplaneWO[] current_ConnectionAirplaneDependencies = GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(bridge.connectionAB);
							// Count of airplanes tied to the bridge's connection, drawn 35 px
							// right and 8 px down inside its badge.
							element2D2.InitElement2D(Vector2.zero, GRPCore.Instance.textureUtility.TextToTexture2D(current_ConnectionAirplaneDependencies.Length.ToString(), Color.white, LCFontSize._18, LCFont.Verdana, -1, true, true, false));
							element2D2.y = 8f;
							element2D2.x = 35f;
							element2D.addChild(element2D2);
						}
						Element2D element2D3 = new Element2D();
						element2D3.InitElement2D(new Vector2(num, num3), AMCore.Instance.libraries.airportGUI.Passengers_Waiting);
						this.mainContainer.addChild(element2D3);
						Element2D element2D4 = new Element2D();
						element2D4.InitElement2D(Vector2.zero, GRPCore.Instance.textureUtility.TextToTexture2D(gate.gatePassengers.GetPassengerUnits().ToString(), Color.white, LCFontSize._18, LCFont.Verdana, -1, true, true, false));
						element2D4.y = 8f;
						element2D4.x = 35f;
						element2D3.addChild(element2D4);
						this.icon3.texture = AMCore.Instance.libraries.airportGUI.popularityIcons[GameStatsHelper.GetCurrent_AirportPopularitySlots(gate.ParentAirport)];
						this.icon4.texture = AMCore.Instance.libraries.airportGUI.happinessIcons[GameStatsHelper.GetCurrent_AirportHappinessClass(gate.ParentAirport, 33f)];
					}
					else
					{
						texture2D = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(airportEntityWO);
						if (airportEntityWO.myData != null)
						{
							// Falls back to the enum name, then to "undefined"; a present shared
							// info replaces it with the localized building title keyed by ID.
							this.labelText = airportEntityWO.myData.airportEntityType.ToString();
						}
						else
						{
							this.labelText = "undefined";
						}
						if (airportEntityWO.GetSharedInfo() != null)
						{
							this.labelText = DictionaryDeserializer.GetText("BuildingTitle_" + airportEntityWO.ID, true);
							this.flavorText = DictionaryDeserializer.GetText("BuildingDescr_" + airportEntityWO.ID, true);
						}
						this.specialIcon.texture = null;
						if (airportEntityWO.myData != null)
						{
							// Each icon slot shows a buff image only when the building grants that
							// buff; UpgradeClassification.none leaves the slot empty.
							UpgradeClassification buff_PopularitySlots = GameStatsHelper.GetBuff_PopularitySlots(airportEntityWO.myData.airportEntityType);
							this.icon1.texture = ((buff_PopularitySlots == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.popularityIcons_buff[buff_PopularitySlots]);
							UpgradeClassification buff_MaintenanceIncrement = GameStatsHelper.GetBuff_MaintenanceIncrement(airportEntityWO.myData.airportEntityType);
							this.icon2.texture = ((buff_MaintenanceIncrement == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.repairIcons_buff[buff_MaintenanceIncrement]);
							UpgradeClassification buff_LandingSlots = GameStatsHelper.GetBuff_LandingSlots(airportEntityWO.myData.airportEntityType);
							this.icon3.texture = ((buff_LandingSlots == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.landingIcons_buff[buff_LandingSlots]);
							UpgradeClassification buff_HappinessIncrement = GameStatsHelper.GetBuff_HappinessIncrement(airportEntityWO.myData.airportEntityType);
							this.icon4.texture = ((buff_HappinessIncrement == UpgradeClassification.none) ? null : AMCore.Instance.libraries.airportGUI.luxuryIcons_buff[buff_HappinessIncrement]);
						}
					}
				}
			}
			else if (sourceDataObject is ConnectionData)
			{
				ConnectionData connectionData = (ConnectionData)sourceDataObject;
				if (connectionData != null)
				{
					texture2D = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(connectionData);
					this.labelText = connectionData.StartKey + " - " + connectionData.DestinationKey;
					this.specialIcon.texture = AMCore.Instance.libraries.airportGUI.specialIcons["airplanesInvolved"];
					// Shows how many airplanes currently depend on this connection.
					this.specialIconContent.texture = GRPCore.Instance.textureUtility.TextToTexture2D(string.Empty + GameStatsHelper.GetCurrent_ConnectionAirplaneDependencies(connectionData).Length, Color.white, LCFontSize._22, LCFont.Noa, -1, true, true, false);
					this.icon1.texture = AMCore.Instance.libraries.airportGUI.popularityIcons[GameStatsHelper.GetOverTime_ConnectionPopularity(connectionData, -1f)];
					this.icon2.texture = AMCore.Instance.libraries.airportGUI.moneyMakerIcons[GameStatsHelper.GetOverTime_ConnnectionMoneyMaking(connectionData, -1)];
					// Connection cards clear the bottom icon row.
					this.icon3.texture = null;
					this.icon4.texture = null;
				}
			}
		}
		// Any branch that produced no graphic, including initContent false or a disposed airplane,
		// ends up with the generic default.
		if (texture2D == null)
		{
			texture2D = AMCore.Instance.libraries.airportGUI.cardGraphic_Generic_default;
		}
		this.graphicsContainer = new Element2D();
		this.graphicsContainer.nameID = "cardBKG2_" + base.nameID;
		// 156x116 picture placed 12 px above the background's bottom, like the bottom icon row.
		this.graphicsContainer.InitElement2D(new Vector2((float)CardManager.xPosOffset + 12f, (float)(-12 + background.height - 116)), texture2D);
		this.graphicsContainer.alpha = alpha;
		this.graphicsContainer.width = 156f;
		this.graphicsContainer.height = 116f;
		this.labelContainer = new Element2D();
		this.labelContainer.nameID = "labelContainer_" + base.nameID;
		// Label width is capped so it can't run under the expand button, e.g. background 250 gives
		// a limit of 250 - 12 - 8 = 230.
		float num6 = (float)background.width - 12f - this.expandButtonMargin;
		this.labelContainer.InitElement2D(new Vector2((float)CardManager.xPosOffset + 12f, 10f), GRPCore.Instance.textureUtility.TextToTexture2D(this.labelText, Color.white, LCFontSize._20, LCFont.Noa, -1, true, true, false));
		if (this.labelContainer.width > num6)
		{
			this.labelContainer.width = num6;
		}
		this.mainContainer.addChild(this.labelContainer);
		// Created with no texture; SetMode renders the flavor text the first time a non-airplane
		// card expands.
		this.flavorTextElement = new Element2D();
		this.flavorTextElement.nameID = "bgdContainer_" + base.nameID;
		this.flavorTextElement.InitElement2D(new Vector2((float)CardManager.xPosOffset + 16f, this.graphicsContainer.y + this.graphicsContainer.height + 25f), null);
		this.mainContainer.addChild(this.flavorTextElement);
		Texture2D texture2D12 = AMCore.Instance.libraries.airportGUI.buttons_cards["expand"];
		this.expandButton = new Element2D();
		// Right-aligned within the background by expandButtonMargin and vertically centered on
		// mainContainer.y + 2.
		this.expandButton.InitElement2D(new Vector2((float)CardManager.xPosOffset + (float)background.width - (float)texture2D12.width - this.expandButtonMargin, this.mainContainer.y + 2f - (float)(texture2D12.height / 2)), texture2D12);
		this.expandButton.SetIsButton(AMCore.Instance.libraries.airportGUI.buttons_cards["expand_down"]);
		this.expandButton.nameID = "expandButton_" + base.nameID;
		// Grows the hit area by 20 px on each side beyond the visible button.
		this.expandButton.clickableArea = new Rect(-20f, -20f, this.expandButton.width + 40f, this.expandButton.height + 40f);
		base.addChild(this.expandButton);
		if (this.graphicsContainer != null)
		{
			this.mainContainer.addChild(this.graphicsContainer);
		}
		if (flag)
		{
			Texture2D texture2D13 = GRPCore.Instance.textureLoader["Locked"];
			Element2D element2D5 = new Element2D();
			element2D5.InitElement2D(new Vector2((float)CardManager.xPosOffset + 20f, this.backgroundContainer.height - 20f - (float)texture2D13.height), texture2D13);
			element2D5.nameID = "lockedIcon_" + base.nameID;
			this.mainContainer.addChild(element2D5);
		}
		if (this.buyButton != null)
		{
			this.mainContainer.addChild(this.buyButton);
		}
		if (this.useButton != null)
		{
			this.mainContainer.addChild(this.useButton);
		}
		if (this.flyButton != null)
		{
			this.flyButton.updateSize(false);
			this.mainContainer.addChild(this.flyButton);
		}
		if (this.sellPlaneButton != null)
		{
			this.mainContainer.addChild(this.sellPlaneButton);
		}
		if (this.zoomInButton != null)
		{
			this.mainContainer.addChild(this.zoomInButton);
		}
		if (this.gatesIndicator != null)
		{
			this.mainContainer.addChild(this.gatesIndicator);
		}
		this.specialIcon.updateSize(false);
		this.specialIconContent.updateSize(false);
		this.icon1.updateSize(true);
		this.icon2.updateSize(true);
		this.icon3.updateSize(true);
		this.icon4.updateSize(true);
		// The background's hit area extends 15 px past its width and down the full screen height.
		this.backgroundContainer.clickableArea = new Rect(0f, 0f, (float)CardManager.xPosOffset + this.backgroundContainer.width + 15f, (float)Screen.height);
		if (hasOffset)
		{
			// Starts both the target and the current y at the collapsed child resting height, so
			// the card appears in place without sliding; the collapsed child height is used
			// whatever the card type.
			this.idealYPosition = this.yPosOffset + (float)Screen.height - (float)AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"].height;
			base.y = this.yPosOffset + (float)Screen.height - (float)AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"].height;
		}
		if (this.myType == CardType.parent)
		{
			this.airportEntityTypeEnumValue = -1;
		}
	}

	/// <summary>
	/// Returns the first shared-info entry whose EntityType matches, or null when none does, as
	/// List.Find does.
	/// </summary>
	private AirportEntitySharedInfo getAirportInfoByType(AirportEntityType type)
	{
		return AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find((AirportEntitySharedInfo item) => item.EntityType == type);
	}

	public void Expand(bool showConfirmationPanel = false)
	{
		// Target is confirmation mode when requested, otherwise expanded; calling again for the
		// mode the card is already in does nothing, but switching from expanded to confirmation
		// goes through.
		CardMode cardMode = (!showConfirmationPanel) ? CardMode.expanded : CardMode.conformation;
		if (this.cardMode == cardMode)
		{
			return;
		}
		// Any other open card is collapsed before this one opens, so at most one card is expanded
		// through this path.
		AMCore.Instance.hudManager.cardManager.CollapseAnyExpandedCard();
		GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "UitklapSchermForwardSound", 0.25f, false, 0f, 1f, false);
		this.SetMode(cardMode);
	}

	/// <summary>
	/// Does nothing when already collapsed, so the sound and manager callback don't repeat.
	/// </summary>
	public void Collapse()
	{
		if (this.cardMode == CardMode.collapsed)
		{
			return;
		}
		GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "UitklapSchermBackwardSound", 0.25f, false, 0f, 1f, false);
		this.SetMode(CardMode.collapsed);
	}

	/// <summary>
	/// Swaps the background, recomputes idealYPosition from the new texture height so Update slides
	/// the card, rebuilds the expand button for the new state and notifies the card manager. A
	/// taller background lowers the target: Screen.height 1080, offset -26 and height 400 give 654.
	/// </summary>
	public void SetMode(CardMode cMode)
	{
		this.cardMode = cMode;
		if (this.cardMode == CardMode.expanded || this.cardMode == CardMode.conformation)
		{
			Texture2D texture2D = null;
			bool flag = this.cardMode == CardMode.conformation;
			if (this.myType == CardType.child)
			{
				texture2D = ((!flag) ? AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_child"] : AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_confirm_child"]);
			}
			else if (this.myType == CardType.parent)
			{
				texture2D = ((!flag) ? AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_parent"] : AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_confirm_parent"]);
			}
			else if (this.myType == CardType.gray)
			{
				texture2D = ((!flag) ? AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_unused"] : AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_confirm_unused"]);
			}
			// Re-initialising resets the container position as well as its texture, with width and
			// height taken from the new texture.
			this.backgroundContainer.InitElement2D(new Vector2((float)CardManager.xPosOffset, 0f), texture2D);
			this.backgroundContainer.width = (float)texture2D.width;
			this.backgroundContainer.height = (float)texture2D.height;
			this.backgroundContainer.texture = texture2D;
			this.idealYPosition = this.yPosOffset + (float)Screen.height - (float)texture2D.height;
			// Uses the open-state expand artwork, placed by the same right-edge rule as in
			// InitCard.
			this.expandButton.InitElement2D(new Vector2((float)CardManager.xPosOffset + (float)this.backgroundContainer.texture.width - (float)AMCore.Instance.libraries.airportGUI.buttons_cards["expand_open"].width - this.expandButtonMargin, this.mainContainer.y + 2f - (float)(AMCore.Instance.libraries.airportGUI.buttons_cards["expand_open"].height / 2)), AMCore.Instance.libraries.airportGUI.buttons_cards["expand_open"]);
			this.expandButton.SetIsButton(AMCore.Instance.libraries.airportGUI.buttons_cards["expand_open_down"]);
			this.expandButton.nameID = "expandButton_" + base.nameID;
			this.expandButton.clickableArea = new Rect(-20f, -20f, this.expandButton.width + 40f, this.expandButton.height + 40f);
			if (this.sourceDataObject is AirplaneWO)
			{
			}
			else if (this.flavorTextElement != null)
			{
				// Rendered once, wrapped at 220 px, and reused on later expands.
				if (this.flavorTextElement.texture == null)
				{
					Texture2D texture2D2 = GRPCore.Instance.textureUtility.TextToTexture2D(this.flavorText, Color.white, LCFontSize._16, LCFont.Noa, 220, true, true, false);
					this.flavorTextElement.texture = texture2D2;
					this.flavorTextElement.updateSize(false);
				}
				this.flavorTextElement.visible = true;
			}
			// Hidden in confirmation mode, where the ok and cancel buttons take over.
			this.expandButton.visible = !flag;
			// The use and sell buttons are hidden while expanded and restored by the collapsed
			// branch.
			if (this.sellPlaneButton != null)
			{
				this.sellPlaneButton.visible = false;
			}
			if (this.useButton != null)
			{
				this.useButton.visible = false;
			}
			AMCore.Instance.hudManager.cardManager.opendCard(this);
			if (flag)
			{
				// Confirmation mode additionally adds ok, cancel and price label elements to the
				// card.
				this.expandCardAndAskForConfirmation();
			}
		}
		else if (this.cardMode == CardMode.collapsed)
		{
			Texture2D image;
			if (this.myType == CardType.child)
			{
				image = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"];
			}
			else if (this.myType == CardType.parent)
			{
				image = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_parent"];
			}
			else if (this.myType == CardType.gray)
			{
				image = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_unused"];
			}
			else
			{
				image = AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"];
			}
			this.backgroundContainer.InitElement2D(new Vector2((float)CardManager.xPosOffset, 0f), image);
			this.backgroundContainer.width = (float)image.width;
			this.backgroundContainer.height = (float)image.height;
			this.backgroundContainer.texture = image;
			// The collapsed branch does not take off the confirmation elements;
			// removeConfirmationButtons has to be called for that.
			this.idealYPosition = this.yPosOffset + (float)Screen.height - (float)image.height;
			if (this.flavorTextElement != null)
			{
				this.flavorTextElement.visible = false;
			}
			this.expandButton.InitElement2D(new Vector2((float)CardManager.xPosOffset + (float)this.backgroundContainer.texture.width - (float)AMCore.Instance.libraries.airportGUI.buttons_cards["expand"].width - this.expandButtonMargin, this.mainContainer.y + 2f - (float)(AMCore.Instance.libraries.airportGUI.buttons_cards["expand"].height / 2)), AMCore.Instance.libraries.airportGUI.buttons_cards["expand"]);
			this.expandButton.SetIsButton(AMCore.Instance.libraries.airportGUI.buttons_cards["expand_down"]);
			this.expandButton.nameID = "expandButton_" + base.nameID;
			this.expandButton.clickableArea = new Rect(-20f, -20f, this.expandButton.width + 40f, this.expandButton.height + 40f);
			this.expandButton.visible = true;
			if (this.sellPlaneButton != null)
			{
				// Visibility is re-checked against active world events, not just restored.
				this.sellPlaneButton.visible = this.CheckSellButtonValid();
			}
			if (this.useButton != null)
			{
				this.useButton.visible = this.CheckUseButtonValid();
			}
			AMCore.Instance.hudManager.cardManager.closedAirplaneCard(this);
		}
	}

	/// <summary>
	/// Adds ok and cancel buttons and a sell-price label as direct children of the card, where
	/// removeConfirmationButtons looks for them by nameID.
	/// </summary>
	private void expandCardAndAskForConfirmation()
	{
		GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "ConfirmNotificationSound", 1f, false, 0f, 1f, false);
		float num = (float)AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_collapsed_child"].width;
		float num2 = (float)AMCore.Instance.libraries.airportGUI.cardBackgrounds["normal_expanded_confirm_child"].height;
		float num3 = 40f;
		float num4 = -6f;
		Texture2D texture2D = AMCore.Instance.libraries.airportGUI.buttons_confirmation["ok"];
		Texture2D texture2D2 = AMCore.Instance.libraries.airportGUI.buttons_confirmation["cancel"];
		Element2D element2D = new Element2D();
		// The ok button's right edge and the cancel button's left edge sit 20 px either side of
		// the card center. With xPosOffset 0 and width 200, ok ends at x 80 and cancel starts at
		// 120. Both bottoms sit 6 px above the confirmation background's height.
		element2D.InitElement2D(new Vector2((float)CardManager.xPosOffset - num3 / 2f + num / 2f - (float)texture2D.width, num4 + num2 - (float)texture2D.height), texture2D);
		element2D.nameID = "confirmButton_" + base.nameID;
		base.addChild(element2D);
		Element2D element2D2 = new Element2D();
		element2D2.InitElement2D(new Vector2((float)CardManager.xPosOffset + num3 / 2f + num / 2f, num4 + num2 - (float)texture2D2.height), texture2D2);
		element2D2.nameID = "cancelButton_" + base.nameID;
		base.addChild(element2D2);
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		if (this.sourceDataObject != null && this.sourceDataObject is AirplaneSharedInfo)
		{
			AirplaneSharedInfo airplaneSharedInfo = (AirplaneSharedInfo)this.sourceDataObject;
			if (airplaneSharedInfo != null)
			{
				// Sell price is the type's price times the configured sell percentage, truncated,
				// e.g. 1000 * 0.5 = 500; any other source shows 0.
				num7 = (int)((float)airplaneSharedInfo.Price * AMCore.Instance.settings.financial.AirplaneSellPercentage);
			}
		}
		DictionaryTextVariable[] variableList = new DictionaryTextVariable[]
		{
			new DictionaryTextVariable("price", num7)
		};
		Texture2D texture2D3 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetDynamicText("SellForGameMoney", variableList), out num5, out num6, Color.white, LCFontSize._24, LCFont.Noa, -1, true, true, false);
		Element2D element2D3 = new Element2D();
		// Centered horizontally using the rendered text width from the out parameter, at 73% of
		// the confirmation background height.
		element2D3.InitElement2D(new Vector2((float)CardManager.xPosOffset + num / 2f - (float)(num5 / 2), num2 * 0.73f), texture2D3);
		element2D3.nameID = "sellAirplaneLabel";
		base.addChild(element2D3);
	}

	/// <summary>
	/// Each search looks only at non-null direct children, matches nameID by substring and removes
	/// just the first match, disposing it before detaching it. Elements that aren't found are
	/// skipped.
	/// </summary>
	public void removeConfirmationButtons()
	{
		Element2D element2D = this.children.FindAll((Element2D child) => child != null).Find((Element2D item) => item.nameID.Contains("confirm"));
		if (element2D != null)
		{
			element2D.Dispose(false);
			base.removeChild(element2D, false);
		}
		Element2D element2D2 = this.children.FindAll((Element2D child) => child != null).Find((Element2D item) => item.nameID.Contains("cancel"));
		if (element2D2 != null)
		{
			element2D2.Dispose(false);
			base.removeChild(element2D2, false);
		}
		Element2D element2D3 = this.children.FindAll((Element2D child) => child != null).Find((Element2D item) => item.nameID.Contains("sellAirplaneLabel"));
		if (element2D3 != null)
		{
			element2D3.Dispose(false);
			base.removeChild(element2D3, false);
		}
	}

	public void Activate()
	{
		// A card with no source object leaves wasActivated false, so a later call can still
		// activate it.
		if (!this.wasActivated && this.sourceDataObject != null)
		{
			this.wasActivated = true;
			AMCore.Instance.hudManager.cardManager.RefreshCard(this);
		}
	}

	public void IncreaseTimeIsInView()
	{
		// Frame time is capped at 0.03 s, so a long frame adds little; with the initial random
		// seed of 1.5 and the default interval of 4, at least about 84 calls are needed to reach a
		// refresh.
		float num = Mathf.Clamp(Time.deltaTime, 0f, 0.03f);
		this.timeInView += num;
		if (this.timeInView >= this.refreshTimeInterval && this.sourceDataObject != null)
		{
			if (this.sourceDataObject is AirplaneWO)
			{
				AMCore.Instance.hudManager.cardManager.RefreshCard(this);
				AirplaneWO airplaneWO = (AirplaneWO)this.sourceDataObject;
				// Only flying airplanes with passenger and shared info alternate their picture.
				if (airplaneWO.State == AirplaneState.isFlying)
				{
					if (airplaneWO.airplanePassengers != null && airplaneWO.mySharedInfo != null)
					{
						if (!this.showFaces)
						{
							this.graphicsContainer.texture = AMCore.Instance.hudManager.cardManager.cardIconsHelper.getCardGraphic(airplaneWO);
						}
						else
						{
							// Passenger fill picks the image: 0 gives "_Empty" with no mood
							// suffix, up to half gives "_Medium" and above half "_Full", then
							// unhappy or angry adds "_Sad" and anything else "_Happy". For
							// example, 30 of 100 seats with happy passengers gives
							// Graphic_Plane_Medium_Happy.
							float num2 = (float)airplaneWO.airplanePassengers.GetPassengerUnits();
							float num3 = (float)airplaneWO.mySharedInfo.Capacity;
							float num4 = Mathf.Clamp01(num2 / num3);
							string path = "Graphic_Plane";
							if (num4 <= 0f)
							{
								path += "_Empty";
							}
							else
							{
								if (num4 <= 0.5f)
								{
									path += "_Medium";
								}
								else if (num4 > 0.5f)
								{
									path += "_Full";
								}
								HappinessClassification happinessClassification = GameStatsHelper.CalcHappinessClassification(airplaneWO.airplanePassengers.GetAverageHappiness(true));
								if (happinessClassification == HappinessClassification.unhappy || happinessClassification == HappinessClassification.angry)
								{
									path += "_Sad";
								}
								else
								{
									path += "_Happy";
								}
							}
							this.graphicsContainer.texture = GRPCore.Instance.textureLoader[path];
						}
						this.graphicsContainer.nameID = "cardBKG2_" + base.nameID;
						this.showFaces = !this.showFaces;
					}
				}
				else if (airplaneWO.State != AirplaneState.inAirQueue && this.cardMode == CardMode.collapsed)
				{
					AMCore.Instance.hudManager.cardManager.RefreshCard(this);
				}
				// Re-evaluated on every refresh, since the airplane's state and world events
				// change over time.
				this.flyButton.visible = this.CheckFlyButtonValid(airplaneWO);
			}
			else if (this.sourceDataObject is AirportWO)
			{
				AMCore.Instance.hudManager.cardManager.RefreshCard(this);
			}
		}
	}

	/// <summary>
	/// The zoom-in, use and sell checks all depend only on whether a world event is active.
	/// </summary>
	private bool CheckZoominButtonValid()
	{
		return !AMCore.Instance.worldEvents.manager.CheckEventActive();
	}

	private bool CheckFlyButtonValid(AirplaneWO airplane)
	{
		return !AMCore.Instance.worldEvents.manager.CheckEventActive() && (airplane.State == AirplaneState.isFlying || airplane.State == AirplaneState.inAirQueue);
	}

	private bool CheckUseButtonValid()
	{
		return !AMCore.Instance.worldEvents.manager.CheckEventActive();
	}

	private bool CheckSellButtonValid()
	{
		return !AMCore.Instance.worldEvents.manager.CheckEventActive();
	}

	/// <summary>
	/// Disposes the element tree through the base first, then drops the references to child
	/// elements and to the source object.
	/// </summary>
	public override void Dispose(bool unloadAllResources = false)
	{
		base.Dispose(unloadAllResources);
		this.backgroundContainer = null;
		this.graphicsContainer = null;
		this.labelContainer = null;
		this.sellPlaneButton = null;
		this.expandButton = null;
		this.buyButton = null;
		this.useButton = null;
		this.specialIcon = null;
		this.flyButton = null;
		this.specialIconContent = null;
		this.icon1 = null;
		this.icon2 = null;
		this.icon3 = null;
		this.icon4 = null;
		this.gatesIndicator = null;
		this.flavorTextElement = null;
		this.zoomInButton = null;
		this.sourceDataObject = null;
	}
}
