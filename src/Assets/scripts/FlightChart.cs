/*
 * Draws a horizontal route timeline for one selected airplane: one city item per destination key,
 * with a connection item between each neighbouring pair, laid out left to right in a sub-container
 * over a stretched three-part background. setNewPlane subscribes to the airplane's route-inverted
 * and state-changed events and to the controller's before-removed event, then builds the items
 * with makeNewContent; clearCurrent unsubscribes and disposes them. While the chart is visible
 * with a plane selected, each update call moves the orange progress line, the tracker and the dot
 * colours from currentItem and a state-derived percentage. State events move currentItem,
 * currentCity and currentConnection and rewrite item texts, and handleClick runs a two-step
 * confirm for removing the route's last stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlightChart : Element2D
{
	
	
	/// <summary>
	/// Placed near the bottom of the screen in the constructor; mainSubContainer inside it holds
	/// every chart element and is shifted horizontally in makeNewContent.
	/// </summary>
	private Element2D mainContainer;
	/// <summary>
	/// Draw order of its children follows the order of its children list, which is why several
	/// methods move elements to the end of that list.
	/// </summary>
	public Element2D mainSubContainer;
	private Element2D backgroundLeft;
	private Element2D backgroundRight;
	private Element2D backgroundMid;
	private Element2D orangeLine;
	private Element2D greyLine;
	private Element2D tracker;
	private Element2D removeButton;
	
	/// <summary>
	/// nameID given to the remove button and matched against the clicked name in handleClick.
	/// </summary>
	private readonly static string REMOVEBUTTON="REMOVEBUTTON";
	
	
	private Element2D confirmRemoveButton;
	private Element2D cancelRemoveButton;
	
	private Texture2D trackerForward;
	private Texture2D trackerRetour;
	private Texture2D trackerIdle;
	/// <summary>
	/// timelineY is the y of the grey line and the dot row; timelineX is the x where the first city
	/// item starts.
	/// </summary>
	private int timelineY=40;
	private int timelineX=10;
	/// <summary>
	/// cityItems follow DestinationKeys order; connectionItems[i] sits between cityItems[i] and
	/// cityItems[i+1] and is named "fromKey_toKey".
	/// </summary>
	private List<FlightChartItem> cityItems;
	private List<FlightChartItem> connectionItems;
	private AirplaneWO selectedAirplane;
	
	/// <summary>
	/// Index into cityItems of the airport the plane is at, set by makeNewContent and
	/// updateCurrentItem.
	/// </summary>
	private int currentItem=0;
	/// <summary>
	/// Progress across the current leg from 0 to 1, set in updateLine: flight covers 0 to 0.8 and
	/// descent 0.8 to 1.
	/// </summary>
	private float percentage=0;
	/// <summary>
	/// Distance between the first and last city dots, set in makeNewContent; dividing it by the leg
	/// count gives the width added per unit of percentage.
	/// </summary>
	private float totalWidth=0;
	

	
	private FlightChartItem currentCity;
	private FlightChartItem currentConnection;
	
	
	
	/// <summary>
	/// Builds the fixed scaffolding once and leaves the chart hidden; per-plane items are added
	/// later by makeNewContent. The remove button is not attached here, since makeNewContent
	/// inserts it into the children list itself.
	/// </summary>
	public FlightChart()
	{
	    
		InitElement2D(Vector2.zero);
		nameID="flightchart";
		trackerForward=GRPCore.Instance.textureLoader["flight_tracker_forward"];
		trackerRetour=GRPCore.Instance.textureLoader["flight_tracker_retour"];
		trackerIdle=GRPCore.Instance.textureLoader["flight_tracker"];
		
		mainContainer=new Element2D();
		mainContainer.InitElement2D(new Vector2(20+0,0));
		addChild(mainContainer);
		mainContainer.nameID="Maincontainer";
		
		mainSubContainer=new Element2D();
		mainSubContainer.InitElement2D(new Vector2(0,0));
		mainContainer.addChild(mainSubContainer);
		mainSubContainer.nameID="Mainsubcontainer";		
		
		
		
		
		
		backgroundLeft=new Element2D ();
		// Lowered by half the dot height minus 5 so the background strip lines up with the dot
		// row.
		backgroundLeft.InitElement2D(new Vector2(0,timelineY+(AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotGrey"].height/2-5)), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["backgroundLeft"]);
		mainSubContainer.addChild(backgroundLeft);
		backgroundLeft.nameID="backgroundLeft";
			
		
		backgroundMid=new Element2D ();
		// The middle piece starts where the left piece ends; its width is stretched to the route
		// length in makeNewContent.
		backgroundMid.InitElement2D(new Vector2(backgroundLeft.width,backgroundLeft.y), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["backgroundMid"]);
		mainSubContainer.addChild(backgroundMid);
		backgroundMid.nameID="backgroundMid";		
			
	    backgroundRight=new Element2D ();
		backgroundRight.InitElement2D(new Vector2(backgroundMid.x+backgroundMid.width,backgroundMid.y), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["backgroundRight"]);
	    mainSubContainer.addChild(backgroundRight);
		backgroundRight.nameID="backgroundRight";
		
		greyLine=new Element2D ();
		greyLine.InitElement2D(new Vector2(0,timelineY), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["lineGrey"]);
	    mainSubContainer.addChild(greyLine);
		greyLine.nameID="greyLine";
		
		orangeLine=new Element2D ();
		// Starts at the grey line's right end; updateLine later overwrites both its x and its
		// width.
		orangeLine.InitElement2D(new Vector2(greyLine.x+greyLine.width,greyLine.y), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["lineOrange"]);
	    mainSubContainer.addChild(orangeLine);
		orangeLine.nameID="orangeLine";
	
		tracker=new Element2D ();
		tracker.InitElement2D(Vector2.zero, trackerIdle);
	    mainSubContainer.addChild(tracker);
		tracker.nameID="tracker";
		
		
		
		
		removeButton=new Element2D ();
		
		// Two images are flattened, normal and pressed, each with the same localized label drawn
		// 10 px left of centre; only the text colour differs between them.
		List<FlattenTextureData> iconData=new List<FlattenTextureData>(); 
		
		
		Texture2D removeTexture=AMCore.Instance.libraries.airportGUI.buttons_cards["remove"];		
		iconData.Add(new FlattenTextureData(0,0, removeTexture));
		iconData.Add(new FlattenTextureData(removeTexture.width/2-10,removeTexture.height/2, DictionaryDeserializer.GetText("ButtonRemoveConnection", true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.MiddleCenter, -1));
		Texture2D buttonRemove=GRPCore.Instance.textureUtility.FlattenTexture(removeTexture.width, removeTexture.height, iconData.ToArray(), true, false, true);
		
        iconData.Clear();		
		
		Texture2D removeDownTexture=AMCore.Instance.libraries.airportGUI.buttons_cards["remove_down"];		
		iconData.Add(new FlattenTextureData(0,0, removeDownTexture));
		iconData.Add(new FlattenTextureData(removeDownTexture.width/2-10,removeDownTexture.height/2, DictionaryDeserializer.GetText("ButtonRemoveConnection", true), ColorHelper.HexToColor("#E37222"), LCFont.Noa, LCFontSize._24, TextAnchor.MiddleCenter, -1));
		Texture2D buttonRemoveDown=GRPCore.Instance.textureUtility.FlattenTexture(removeDownTexture.width, removeDownTexture.height, iconData.ToArray(), true, false, true);
		
		
		removeButton.InitElement2D(new Vector2(0,0), buttonRemove);
		removeButton.SetIsButton(buttonRemoveDown);
		
		removeButton.nameID=REMOVEBUTTON;
		
		
        // The confirm and cancel buttons stay hidden until showConfirmationButtons(true) places
        // them.
        confirmRemoveButton=new Element2D();
		confirmRemoveButton.InitElement2D(new Vector2(0,0), AMCore.Instance.libraries.airportGUI.buttons_confirmation["ok"]);
		confirmRemoveButton.nameID="FC_confirmRemoveButton";
		confirmRemoveButton.visible=false;
		mainSubContainer.addChild(confirmRemoveButton);
		
		cancelRemoveButton=new Element2D();
		cancelRemoveButton.InitElement2D(new Vector2(0,0), AMCore.Instance.libraries.airportGUI.buttons_confirmation["cancel"]);
		cancelRemoveButton.nameID="FC_cancelRemoveButton";
		cancelRemoveButton.visible=false;
		mainSubContainer.addChild(cancelRemoveButton);
		
		cityItems=new List<FlightChartItem>();
		connectionItems=new List<FlightChartItem>();
		
		totalWidth=0;
		currentItem=0;
		
		
		// Leaves room for the right background piece, the forward tracker and a margin of 0.4% of
		// screen height: with a screen 1000 high, a background 100 high and a tracker 40 high,
		// yPos = 1000 - 100 - 40 - 4 = 856.
		float yPos=Screen.height-backgroundRight.texture.height-trackerForward.height-Screen.height*0.004f;
		
		mainContainer.y=yPos;
		
		
		visible=false;
		
	
	}
	
	
	/// <summary>
	/// Intended to be called repeatedly; updateContent does nothing while the chart is hidden or
	/// has no plane.
	/// </summary>
	public void update()
	{

		updateContent();
		
		
		
		
	}
	
	/// <summary>
	/// Requires a non-null plane, since its events are subscribed right after. Clearing first drops
	/// the previous plane's handlers and items, so the same chart can be reused for another plane.
	/// </summary>
	public void setNewPlane(AirplaneWO newPlane)
	{
		
		
		clearCurrent();
		selectedAirplane=newPlane;
		
		
				
		selectedAirplane.OnRouteInverted += new WorldObjectEvent(OnRouteInverted);
		selectedAirplane.OnStateChanged +=new AirplaneStateEvent(OnStateChanged);
		AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved += new WorldObjectEvent(OnAirplaneRemoved);
		
		

		makeNewContent();
	    
	}
	
	/// <summary>
	/// Removal by a fresh delegate works because C# matches delegates by target and method. Items
	/// are disposed before the lists are cleared, so no list entry refers to a disposed item
	/// afterwards.
	/// </summary>
	public void clearCurrent(bool deselectAirplane=true)
	{
		
		
		if(selectedAirplane!=null)
		{
			
			selectedAirplane.OnRouteInverted -= new WorldObjectEvent(OnRouteInverted);
			selectedAirplane.OnStateChanged -=new AirplaneStateEvent(OnStateChanged);
			
			AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved -= new WorldObjectEvent(OnAirplaneRemoved);
			
		}
		
		visible=false;
		
		
		foreach(FlightChartItem tempItem in cityItems)
		{
			
			removeChild(tempItem, false);
			tempItem.Dispose();
			
		}
		
		foreach(FlightChartItem tempItem in connectionItems)
		{
			
			removeChild(tempItem, false);
			tempItem.Dispose();
			
		}
		
		// Passing false keeps the reference so that RemoveLastPointInConnection can rebuild the
		// chart for the same plane.
		if(deselectAirplane)
		{
			selectedAirplane=null;			
		}
		
		cityItems.Clear();
		connectionItems.Clear();
	}
	
	/// <summary>
	/// After the base dispose, the handlers are detached so the airplane and the controller no
	/// longer call back into this chart.
	/// </summary>
	public override void Dispose (bool unloadAllResources = false)
	{
		base.Dispose (unloadAllResources);
		
		if(selectedAirplane!=null)
		{			
			selectedAirplane.OnRouteInverted -= new WorldObjectEvent(OnRouteInverted);
			selectedAirplane.OnStateChanged -=new AirplaneStateEvent(OnStateChanged);			
			AMCore.Instance.controllers.airplanes.BeforeAirplaneRemoved -= new WorldObjectEvent(OnAirplaneRemoved);
		}
	}
	
	/// <summary>
	/// Only wipes the numbers and texts on every item; the layout and the current indexes stay as
	/// they are.
	/// </summary>
	private void OnRouteInverted(WorldObject sender)
	{
		
		resetCharts();
	}
	
	/// <summary>
	/// Indexes are moved first so that updateTexts writes to the newly chosen city and connection.
	/// </summary>
	private void OnStateChanged(AirplaneWO sender, AirplaneState oldState, AirplaneState targetState)
	{
		updateCurrentItem(targetState);
		updateTexts(targetState);
	}
	
	/// <summary>
	/// The controller event fires for any airplane; only removal of this chart's plane clears it.
	/// </summary>
	private void OnAirplaneRemoved(WorldObject sender)
	{
		if(selectedAirplane==sender)
		{

			clearCurrent(true);
			
		}
	}
	
	
	private void updateContent()
	{
		
		
		if(visible==true && selectedAirplane!=null)
		{
			updateDots();
			updateLine();
		}

	}
	
	
	/// <summary>
	/// While the plane is in the air, queueing or descending, the connection shows trip expense
	/// plus queue penalty; setBottomNumber draws it only if the sum is positive. The city's bottom
	/// text follows the new state, and on taxiToMaintenance or isFlying its income and maintenance
	/// cost are redrawn.
	/// </summary>
	private void updateTexts(AirplaneState state)
	{
		if(currentConnection!=null)
		{
			if(selectedAirplane.State==AirplaneState.isFlying || 
				selectedAirplane.State==AirplaneState.inAirQueue ||
				selectedAirplane.State==AirplaneState.isDescending)
			{
				currentConnection.setBottomNumber((selectedAirplane.CurrentTripExpense+selectedAirplane.CurrentInAirQueuePanalty));
				activateConnectionItem(currentConnection.name);
			}
		}
		
		if(currentCity!=null)
		{
			if(state==AirplaneState.taxiToMaintenance)
			{
				currentCity.SetTopNumbers(selectedAirplane.CurrentTripIncome, selectedAirplane.CurrentMaintenanceCost);
				
				
				currentCity.setBottomText(DictionaryDeserializer.GetText("Repairing", true));
			}
			else if(state==AirplaneState.atDropOff)
			{
				currentCity.setBottomText(DictionaryDeserializer.GetText("Disembarking", true));
			}
			else if(state==AirplaneState.atGate || selectedAirplane.State==AirplaneState.taxiToGate)
			{
				currentCity.setBottomText(DictionaryDeserializer.GetText("Boarding", true));
			}			
			else if(state==AirplaneState.isDeparting)
			{
				currentCity.setBottomText(DictionaryDeserializer.GetText("Departing", true)); 
			}
			else if(state==AirplaneState.isFlying)
			{
				currentCity.SetTopNumbers(selectedAirplane.CurrentTripIncome, selectedAirplane.CurrentMaintenanceCost);
			}
		}
	}
	
	/// <summary>
	/// Dims every city and highlights only the connection whose name equals currentConnection's.
	/// The loop stops before the last connection, which makeNewContent emptied under the remove
	/// button; setActive(false) would restore that item's saved holder texture.
	/// </summary>
	private void activateConnectionItem(string exceptName)
	{
		
		foreach(FlightChartItem tempItem in cityItems)
		{			
			tempItem.setActive(false);			
		}
				
		if(connectionItems!=null && connectionItems.Count>0)
		{			
			
			for(int ai=0; ai<connectionItems.Count-1; ai++)
			{
								
				FlightChartItem tempItem=connectionItems[ai];
				
				if(currentConnection.name==tempItem.name)
				{					
					tempItem.setActive(true);
				}
				else
				{
					tempItem.setActive(false);					
				}
			}
		}
		
	}
	
	/// <summary>
	/// Outbound, dots 0..currentItem turn orange; on a return trip, dots currentItem..end do. With
	/// 4 cities and currentItem 2, that is dots 0, 1 and 2 outbound and dots 2 and 3 on return.
	/// </summary>
	private void updateDots()
	{
		
				
		for(int i=0; i<cityItems.Count; i++)
		{
			
			if(selectedAirplane.isFlyingRetour==false)
			{
				if(i<=currentItem)
				{
					cityItems[i].changeDotColor(true);												
				}
				else
				{
					cityItems[i].changeDotColor(false);					
				}
			}
			else
			{
				if(i>=currentItem)
				{
					cityItems[i].changeDotColor(true);
				}
				else
				{
					cityItems[i].changeDotColor(false);
				}
			}
		
				
		}

	}
	
	/// <summary>
	/// On idle or taxiToDropOff, the city named after CurrentAirportKey becomes current and the leg
	/// progress restarts at 0. With no match, currentItem is left unchanged; with duplicate keys,
	/// the last match becomes current.
	/// </summary>
	private void updateCurrentItem(AirplaneState state)
	{
		
		
		if(state==AirplaneState.idle || state==AirplaneState.taxiToDropOff)
		{
			
			for(int i=0; i<cityItems.Count; i++)
			{
				
				cityItems[i].setActive(false);
				
				if(cityItems[i].name==selectedAirplane.CurrentAirportKey)
				{
					currentItem=i;
					percentage=0;

					currentCity=cityItems[i];
					currentCity.setActive(true);
				}
				
			}
			
		}
		
		
		// Connection items are named in outbound order, so on a return trip the key pair is
		// swapped before searching. Finding the departing leg also hides any pending remove
		// confirmation.
		if(state==AirplaneState.isDeparting)
		{
			
			string findName=selectedAirplane.CurrentAirportKey+"_"+selectedAirplane.CurrentDestinationKey;
			
			if(selectedAirplane.isFlyingRetour==true)
			{
				findName=selectedAirplane.CurrentDestinationKey+"_"+selectedAirplane.CurrentAirportKey;	
			}
			
			FlightChartItem tempItem=connectionItems.Find((FlightChartItem item)=>{return item.name ==findName;});
			
			if(tempItem!=null)
			{
				currentConnection=tempItem;
				cancelRemoveButton.visible=false;
				confirmRemoveButton.visible=false;
			}
			
		}
	}
	
	private void resetCharts()
	{
		foreach(FlightChartItem tempItem in cityItems)
		{			
			
			tempItem.clearInfo();				
		}
		
		foreach(FlightChartItem tempItem in connectionItems)
		{			
			
			tempItem.clearInfo();				
		}
	}
	
	/// <summary>
	/// Line width starts as the distance from the first dot to the current dot, then adds one
	/// average leg times percentage, clamped to the grey line. With totalWidth 600 and 4 cities,
	/// each leg is 200; if currentItem is 1 outbound and StatePosition is 0.5 while flying, width =
	/// 200 + 200 * 0.4 = 280.
	/// </summary>
	private void updateLine()
	{
				
		
		if(orangeLine!=null && cityItems!=null && cityItems.Count!=0)
		{
			
			if(selectedAirplane.isFlyingRetour==false)
			{
				orangeLine.width=cityItems[currentItem].dot.x-cityItems[0].dot.x;
			}
			else
			{				
				orangeLine.width=cityItems[cityItems.Count-1-currentItem].dot.x-cityItems[0].dot.x;
			}
														
			
			// States other than these three leave percentage at its previous value.
			if(selectedAirplane.State==AirplaneState.isFlying || selectedAirplane.State==AirplaneState.gotoDiversionAirport)
			{
				percentage=selectedAirplane.StatePosition*0.8f;
			}
			
			if(selectedAirplane.State==AirplaneState.isDescending)
			{
				percentage=0.8f+selectedAirplane.StatePosition*0.2f;
			}
			
			if(selectedAirplane.State==AirplaneState.inAirQueue)
			{
				percentage=0.8f;
			}
			
			orangeLine.width=Mathf.Clamp(orangeLine.width+(totalWidth/(cityItems.Count-1))*percentage, 0, greyLine.width);			
						
			
			// Outbound, the line grows from the grey line's left end and the tracker centres on
			// its right tip; on return, it grows leftward from the right end and the tracker
			// centres on its left tip.
			if(selectedAirplane.isFlyingRetour==false)
			{		
				orangeLine.x=Mathf.Clamp(greyLine.x, greyLine.x, greyLine.x+greyLine.width);
				tracker.x=(orangeLine.width+orangeLine.x)-tracker.width/2;
			}
			else
			{			
				orangeLine.x=Mathf.Clamp(greyLine.x+greyLine.width-orangeLine.width, greyLine.x, greyLine.x+greyLine.width);
				tracker.x=orangeLine.x-tracker.width/2;
			}
			
			// A directional tracker image is shown only mid-leg (strictly between 0 and 1);
			// otherwise the idle image is used. Each texture is assigned only when it differs from
			// the current one.
			if(percentage>0 && percentage<1)
			{
				
				if(selectedAirplane.isFlyingRetour==false)
				{
					if(tracker.texture!=trackerForward)
					{
						tracker.texture=trackerForward;
					}
				}
				else
				{
					if(tracker.texture!=trackerRetour)
					{
						tracker.texture=trackerRetour;
					}
				}
				
			}
			else
			{
				if(tracker.texture!=trackerIdle)
				{
					tracker.texture=trackerIdle;
				}
			}
			
		}
			
	}
	
	/// <summary>
	/// Each city is followed by a connection except the last, and dotPos.x advances by each
	/// holder's width plus 5 px of padding. The last connection carries the remove button, and its
	/// holder is emptied so that only the button shows.
	/// </summary>
	private void makeNewContent()
	{
		
		
		List<string> towns=selectedAirplane.DestinationKeys;
		
		int padding=5;
		
  		Vector2 dotPos=new Vector2(timelineX, timelineY);
	
		
		for(int ai=0; ai<towns.Count; ai++)
		{
		
			FlightChartItem flightItem=new FlightChartItem(true, dotPos, towns[ai]);
			dotPos.x=dotPos.x + flightItem.holderWidth+padding;			
			mainSubContainer.addChild(flightItem);			
			cityItems.Add(flightItem);
			

			
			if(ai!=towns.Count-1)
			{
				FlightChartItem flightConnectionItem=new FlightChartItem(false, dotPos);
				
				dotPos.x=dotPos.x + flightConnectionItem.holderWidth+padding;
				
				mainSubContainer.addChild(flightConnectionItem);
				connectionItems.Add(flightConnectionItem);
				
				flightConnectionItem.name=towns[ai]+"_"+towns[ai+1];
				

				
				if(ai==towns.Count-2)
				{
					
					removeButton.x=flightConnectionItem.chartHolder.x;
					removeButton.y=flightConnectionItem.chartHolder.y;
					
					flightConnectionItem.setActive(false, true);
				}
				
			}
			
			// By this point the connection after city ai has already been appended, so
			// connectionItems[ai] exists for every city but the last. On a return trip the current
			// leg is the one before the city (ai - 1); outbound it is the one after it.
			if(towns[ai]==selectedAirplane.CurrentAirportKey)
			{
				currentItem=ai;
				currentCity=cityItems[ai];
				
				if(selectedAirplane.isFlyingRetour==true)
				{
					currentConnection=connectionItems[Mathf.Clamp(ai-1,0, connectionItems.Count-1)];
				}
				else
				{
					currentConnection=connectionItems[Mathf.Clamp(ai,0, connectionItems.Count-1)];
				}
				currentCity.setActive(true);
			}
			
			// Re-appending the remove button on each pass keeps it last in the children list, so
			// it draws above every item added so far.
			mainSubContainer.children.Remove(removeButton);
			mainSubContainer.children.Add(removeButton);
		}
		
		// Stretches the middle piece so that left, middle and right together reach 5 px past the
		// last holder, and keeps its clickable area the same width.
		backgroundMid.width=backgroundMid.clickableArea.width=dotPos.x-backgroundRight.width-backgroundLeft.width+5;
		backgroundRight.x=backgroundMid.x+backgroundMid.width;
		
		
		
		// The grey line runs from the centre of the first dot across the first-to-last dot
		// distance, which also becomes totalWidth for updateLine.
		greyLine.x=cityItems[0].dot.x+cityItems[0].dot.width/2;
		greyLine.width=totalWidth=cityItems[cityItems.Count-1].dot.x-cityItems[0].dot.x;
				
		percentage=0;

		showHistory(); 
		updateContent();
		
		showConfirmationButtons(false);

		// Scrolls the content so the tracker sits about 100 px from the container's left edge.
		mainSubContainer.x=-tracker.x+100;
		visible=true;
	}
	
	/// <summary>
	/// Histories are read newest first: step i uses entry Count-1-i. Outbound walks cities
	/// 0..currentItem; a return trip walks them from the last one back. A value is kept from the
	/// previous step when its history is too short. The connection at the current position gets its
	/// cost only once the plane is past the ground and departure states.
	/// </summary>
	private void showHistory()
	{
		
		int currentIncome=0;
		int currentExpense=0;
		int currentConnetionExpense=0;
		
		if(selectedAirplane.isFlyingRetour==true)
		{
			for(int i=0; i<=cityItems.Count-1-currentItem; i++)
			{
				if(i<selectedAirplane.incomeHistory.Count && selectedAirplane.incomeHistory.Count!=0)
				{
					currentIncome=selectedAirplane.incomeHistory[selectedAirplane.incomeHistory.Count-1-i].value;
				}
				
				if(i<selectedAirplane.expenseMaintenanceHistory.Count && selectedAirplane.expenseMaintenanceHistory.Count!=0)
				{
					currentExpense=selectedAirplane.expenseMaintenanceHistory[selectedAirplane.expenseMaintenanceHistory.Count-1-i].value;
				}
				
				cityItems[cityItems.Count-1-i].SetTopNumbers(currentIncome, currentExpense);
				
				if(i<selectedAirplane.expenseFuelHistory.Count && selectedAirplane.expenseFuelHistory.Count!=0)
				{			
					currentConnetionExpense=selectedAirplane.expenseFuelHistory[selectedAirplane.expenseFuelHistory.Count-1-i].value;
				}
				
				if(i<selectedAirplane.expensePenaltyHistory.Count && selectedAirplane.expensePenaltyHistory.Count!=0)
				{			
					currentConnetionExpense+=selectedAirplane.expensePenaltyHistory[selectedAirplane.expensePenaltyHistory.Count-1-i].value;
				}
								
				if(i==cityItems.Count-1-currentItem)
				{					
					if(selectedAirplane.State!=AirplaneState.idle && 
						selectedAirplane.State!=AirplaneState.taxiToGate &&
						selectedAirplane.State!=AirplaneState.atGate &&
						selectedAirplane.State!=AirplaneState.taxiToRunway &&
						selectedAirplane.State!=AirplaneState.isDeparting)
					{
						
						if(i<connectionItems.Count)
						{							
							connectionItems[connectionItems.Count-1-i].setBottomNumber(currentConnetionExpense);
						}
					}
				}
				else
				{
					connectionItems[connectionItems.Count-1-i].setBottomNumber(currentConnetionExpense);
				}
				
			}
		}
		else
		{
			for(int i=0; i<=currentItem; i++)
			{
				
				if(i<selectedAirplane.incomeHistory.Count && selectedAirplane.incomeHistory.Count!=0)
				{
					currentIncome=selectedAirplane.incomeHistory[selectedAirplane.incomeHistory.Count-1-i].value;
				}
				
				if(i<selectedAirplane.expenseMaintenanceHistory.Count && selectedAirplane.expenseMaintenanceHistory.Count!=0)
				{
					currentExpense=selectedAirplane.expenseMaintenanceHistory[selectedAirplane.expenseMaintenanceHistory.Count-1-i].value;
				}
				
					cityItems[i].SetTopNumbers(currentIncome, currentExpense);
				
				
				
				if(i<selectedAirplane.expenseFuelHistory.Count && selectedAirplane.expenseFuelHistory.Count!=0)
				{			
					currentConnetionExpense=selectedAirplane.expenseFuelHistory[selectedAirplane.expenseFuelHistory.Count-1-i].value;
				}
				
				if(i<selectedAirplane.expensePenaltyHistory.Count && selectedAirplane.expensePenaltyHistory.Count!=0)
				{			
					currentConnetionExpense+=selectedAirplane.expensePenaltyHistory[selectedAirplane.expensePenaltyHistory.Count-1-i].value;
				}
				
				if(i==currentItem)
				{					
					
					if(selectedAirplane.State!=AirplaneState.idle && 
						selectedAirplane.State!=AirplaneState.taxiToGate &&
						selectedAirplane.State!=AirplaneState.atGate &&
						selectedAirplane.State!=AirplaneState.taxiToRunway &&
						selectedAirplane.State!=AirplaneState.isDeparting)
					{
						
						
						if(i<connectionItems.Count)
						{							
							connectionItems[i].setBottomNumber(currentConnetionExpense);
						}
						
					}
				}
				else
				{
					connectionItems[i].setBottomNumber(currentConnetionExpense);
				}
				
			}
		}
		
	}
	
	
	/// <summary>
	/// A click sound plays for every name passed in; true is returned only for the remove, confirm
	/// and cancel names, so the caller can tell whether this chart handled the click.
	/// </summary>
	public bool handleClick(string itemName)
	{
		
		bool found=false;
		
		
		GRPCore.Instance.simpleAudioManager.Play(2,"GenericButton");
				
		if(itemName==REMOVEBUTTON)
		{
			
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection", "On flight chart");
			found=true;
			showConfirmationButtons(true);		
		}
		else if(itemName=="FC_confirmRemoveButton")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection - Confirm", "On flight chart");
			found=true;
			showConfirmationButtons(false);
			RemoveLastPointInConnection();
		}
		else if(itemName=="FC_cancelRemoveButton")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Remove connection - Cancel", "On flight chart");
			found=true;
			showConfirmationButtons(false);
		}
		
		return found;
		
		
	}
	
	
	
	
	/// <summary>
	/// Places confirm to the left and cancel to the right of the remove button's centre. On a
	/// screen 1000 wide, Screen.width/500 is integer division giving 2, and the gap is 1000/200f =
	/// 5 px on each side. Both buttons are moved to the end of the children list so they draw on
	/// top.
	/// </summary>
	private void showConfirmationButtons(bool show)
	{
		
		if(show==true)
		{
			confirmRemoveButton.x=-Screen.width/500+(removeButton.x+removeButton.width/2)-confirmRemoveButton.width-(Screen.width/200f);
			confirmRemoveButton.y=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityBlue"].height-20;
			mainSubContainer.children.Remove(confirmRemoveButton);
			mainSubContainer.children.Add(confirmRemoveButton);
			
			cancelRemoveButton.x=-Screen.width/500+(removeButton.x+removeButton.width/2)+(Screen.width/200f);
			cancelRemoveButton.y=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityBlue"].height-20;
			mainSubContainer.children.Remove(cancelRemoveButton);
			mainSubContainer.children.Add(cancelRemoveButton);
		}
		
		confirmRemoveButton.visible=show;
		cancelRemoveButton.visible=show;
					
	}
	
	/// <summary>
	/// With more than two stops, the last destination is removed, the airports controller is asked
	/// to drop the last leg's connection if nothing else uses it, and the chart is rebuilt for the
	/// same plane. With two or fewer stops, the plane goes to inventory, all its connections are
	/// offered for removal, and the chart clears and deselects.
	/// </summary>
	private void RemoveLastPointInConnection()
	{
		
		
		if(selectedAirplane.DestinationKeys.Count>2)
		{
		
		
			int lastIndex=selectedAirplane.DestinationKeys.Count;
			
			// Read before the destination is removed, so the pair names the leg being dropped.
			string[] changedDest ={selectedAirplane.DestinationKeys[lastIndex - 1], selectedAirplane.DestinationKeys[lastIndex - 2]};
			

			
			AirplanesStateHelper.RemoveAirplaneDestination(selectedAirplane, selectedAirplane.DestinationKeys[lastIndex-1]);			
			AMCore.Instance.controllers.airports.RemoveConnectionsIfUnused(changedDest);
			

			clearCurrent(false);
			setNewPlane(selectedAirplane);
		}
		else
		{
			
			// Captured before the plane is sent to inventory, so every stop on its route is passed
			// on.
			string[] changedDest=selectedAirplane.DestinationKeys.ToArray();

			
			AMCore.Instance.controllers.airplanes.SendAirplaneToInventory(selectedAirplane, true);			
			AMCore.Instance.controllers.airports.RemoveConnectionsIfUnused(changedDest);
			

			if(AMCore.Instance.gameLayerManager.currentGameLayer==GameLayerType.world)
			{
				// Airplane cards are refreshed only while the world layer is shown.
				AMCore.Instance.hudManager.cardManager.PopulateCards<AirplaneWO>(AMCore.Instance.worldData.airplanes);
			}
			
			clearCurrent(true);
		}
		
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Removed connection", "On flight chart");

	}
	
	
}
