/*
 * Builds a modal full-screen statistics panel on the first Open, then rebuilds its tab buttons,
 * column headers and row list on every Open or header tap. Populate turns the current tab, sort
 * column and sort direction into rows: it fetches the tab's data, has StatsSorter order it, and
 * gives the StatsShowerElement rows to a new PictureShower. The rows, the route labels and
 * rowTargets are shared state that ClearRows empties together, so they always match the rows on
 * screen. The host forwards taps to handleClick and calls update and onGui each frame; while
 * hidden, all three do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statistics window of the game (settings panel "SP_stats"): the averages of the last flights of the player's
/// routes, fleet or airports (StatsHelper), one StatsShowerElement row each under a header of StatsContent columns.
/// Tapping a column header sorts the rows on it (StatsSorter), tapping the zoom icon of a row flies to it on the globe.
/// </summary>
public class StatsWindow : Element2D
{
	/// <summary>
	/// CreateHeader appends a column title to this prefix to make each header's nameID, and
	/// handleClick strips it off again, so the tapped title becomes sortColumn.
	/// </summary>
	private const string HEADER_ID = "Stats_Header_";
	/// <summary>
	/// Passed as the count argument to each StatsHelper query.
	/// </summary>
	private const int historyCount = 10;
	/// <summary>
	/// Also used as the height of the header band when Populate places the list below the headers.
	/// </summary>
	private const int rowHeight = 30;
	private const int rowSpacing = 4;
	/// <summary>
	/// The screen inset: tabs sit at margin/2 (20) from the top and headers at margin*2 (80). The
	/// close button stays margin*2 from the right edge, and the list stops margin above the bottom.
	/// </summary>
	private const int margin = 40;

	/// <summary>
	/// Sort state that StatsSorter reads in Populate; Open resets it to the alphabetical column,
	/// not reversed.
	/// </summary>
	private StatsTab currentTab = StatsTab.airport;
	private string sortColumn = StatsContent.ALPHABET;
	private bool sortReversed;

	private Element2D background;
	private Element2D tabContainer;
	private Element2D headerContainer;
	private PictureShower rowShower;

	/// <summary>
	/// The rows of the current list. ClearRows calls Cleanup on each of them before emptying the
	/// list.
	/// </summary>
	private List<StatsShowerElement> rows = new List<StatsShowerElement>();
	/// <summary>
	/// The route labels inside fleet rows, kept separately so that update can tick each one every
	/// frame.
	/// </summary>
	private List<StatsRouteElement> routeElements = new List<StatsRouteElement>();

	//the world object or route behind the zoom icon of each row, by the row's nameID
	private Dictionary<string, object> rowTargets = new Dictionary<string, object>();

	/// <summary>
	/// Starts hidden and with no children; CreateWindow builds them on the first Open.
	/// </summary>
	public StatsWindow()
	{
		InitElement2D(Vector2.zero, null);
		visible = false;
	}

	/// <summary>
	/// Tab buttons also come through here. Every tab change therefore resets sorting and records a
	/// page visit, e.g. "/Game/Statistics/fleet".
	/// </summary>
	public void Open(StatsTab tab)
	{
		// background is null only until CreateWindow has run, so it serves as the built-once
		// check.
		if (background == null)
		{
			CreateWindow();
		}

		currentTab = tab;
		sortColumn = StatsContent.ALPHABET;
		sortReversed = false;

		Populate();

		visible = true;
		AnalyticsBinding.doPageVisit("/Game/Statistics/" + tab);
	}

	/// <summary>
	/// The early return keeps a second Close from cleaning up twice. Closing drops all rows, so the
	/// next Open always repopulates.
	/// </summary>
	public void Close()
	{
		if (!visible)
		{
			return;
		}

		visible = false;
		ClearRows();
	}

	/// <summary>
	/// Returns true when the tap is consumed. The checks run in order: close, tab buttons, column
	/// headers, row zoom icons, background. Any other name returns false, as does any tap while
	/// hidden.
	/// </summary>
	public bool handleClick(string elementName)
	{
		if (!visible || string.IsNullOrEmpty(elementName))
		{
			return false;
		}

		if (elementName == Button.STATS_BACK)
		{
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "GenericButton");
			Close();
			return true;
		}
		if (elementName == Button.STATS_ROUTES || elementName == Button.STATS_FLEET || elementName == Button.STATS_AIRPORTS)
		{
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.sharedLayers, "GenericButton");
			// Picks the tab from the button name; any name that is neither routes nor fleet falls
			// through to airport.
			StatsTab tab = (elementName == Button.STATS_ROUTES) ? StatsTab.route : (elementName == Button.STATS_FLEET ? StatsTab.fleet : StatsTab.airport);
			Open(tab);
			return true;
		}
		if (elementName.StartsWith(HEADER_ID))
		{
			string column = elementName.Substring(HEADER_ID.Length);
			// Tapping the active column flips the direction. A new column starts reversed unless
			// it is the alphabetical one: a first tap on a column other than alphabetical gives
			// true, and a second tap on it gives false.
			sortReversed = (column == sortColumn) ? !sortReversed : (column != StatsContent.ALPHABET);
			sortColumn = column;
			// A full repopulate also redraws the headers, so the highlight moves to the new
			// column.
			Populate();
			return true;
		}

		object target;
		// Only rows that got a zoom target in AddRow are found here.
		if (rowTargets.TryGetValue(elementName, out target))
		{
			// While the list is sliding, the tap is consumed without zooming.
			if (rowShower != null && rowShower.isSliding)
			{
				return true;
			}
			ZoomTo(target);
			return true;
		}

		// the window is modal: taps on it or its background go nowhere else
		return elementName == "Stats_bkg";
	}

	public void update()
	{
		if (!visible)
		{
			return;
		}

		if (rowShower != null)
		{
			rowShower.UpdateContent();
		}

		for (int i = 0; i < routeElements.Count; i++)
		{
			routeElements[i].update();
		}
	}

	public void onGui()
	{
		if (visible && rowShower != null)
		{
			rowShower.OnGui();
		}
	}

	/// <summary>
	/// The dark backdrop is 85% opaque, sized to the screen at build time and clickable over its
	/// whole area. The two empty containers are refilled by CreateTabs and CreateHeader.
	/// </summary>
	private void CreateWindow()
	{
		background = new Element2D();
		background.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["Black_2X2"]);
		background.width = Screen.width;
		background.height = Screen.height;
		background.clickableArea = new Rect(0, 0, Screen.width, Screen.height);
		background.alpha = 0.85f;
		background.nameID = "Stats_bkg";
		addChild(background);

		tabContainer = new Element2D();
		tabContainer.InitElement2D(new Vector2(margin, margin / 2), null);
		addChild(tabContainer);

		headerContainer = new Element2D();
		headerContainer.InitElement2D(new Vector2(margin, margin * 2), null);
		addChild(headerContainer);
	}

	/// <summary>
	/// Runs on every Populate. It passes true as the second Button argument only for the current
	/// tab's button.
	/// </summary>
	private void CreateTabs()
	{
		tabContainer.removeAllChildren(false);

		string[] ids = new string[] { Button.STATS_ROUTES, Button.STATS_FLEET, Button.STATS_AIRPORTS };
		StatsTab[] tabs = new StatsTab[] { StatsTab.route, StatsTab.fleet, StatsTab.airport };

		float tabX = 0;
		for (int i = 0; i < ids.Length; i++)
		{
			Button tab = new Button(DictionaryDeserializer.GetText(ids[i]), tabs[i] == currentTab, new Vector2(tabX, 0), ids[i]);
			tabContainer.addChild(tab);
			// Tabs run left to right, each starting 10 units after the previous button's maxWidth.
			tabX += tab.maxWidth + 10;
		}

		Button back = new Button(DictionaryDeserializer.GetText("Close"), false, Vector2.zero, Button.STATS_BACK);
		// Right-aligns the close button inside the margin.
		back.x = Screen.width - margin * 2 - back.maxWidth;
		tabContainer.addChild(back);
	}

	private void CreateHeader(List<StatsData> columns)
	{
		headerContainer.removeAllChildren(false);

		for (int i = 0; i < columns.Count; i++)
		{
			StatsData column = columns[i];
			Texture2D icon = GRPCore.Instance.textureLoader[column.picPath];

			Element2D header = new Element2D();
			header.InitElement2D(Vector2.zero, icon);
			// Centres the icon on the column, e.g. an xPos of 200 with a 40-wide icon gives x =
			// 180.
			header.x = column.xPos - header.width / 2;
			header.nameID = HEADER_ID + column.title;
			// The sort column's header is fully opaque; the others are drawn at 0.6.
			header.alpha = (column.title == sortColumn) ? 1f : 0.6f;
			header.EnlargeClickableArea(10, 10);
			headerContainer.addChild(header);
		}
	}

	/// <summary>
	/// Fills the window with the rows of the current tab, sorted on the current column.
	/// </summary>
	private void Populate()
	{
		// Clearing first releases the old rows and shower before new ones go into the same lists.
		ClearRows();
		CreateTabs();

		List<StatsData> columns = StatsContent.GetStatsDataByStatsTab(currentTab);
		CreateHeader(columns);

		// The same column positions are given to every row's CreateContent, and the route labels
		// use them too.
		List<int> xPositions = new List<int>();
		for (int i = 0; i < columns.Count; i++)
		{
			xPositions.Add(columns[i].xPos);
		}

		switch (currentTab)
		{
			case StatsTab.route:
				AddRouteRows(xPositions);
				break;
			case StatsTab.fleet:
				AddFleetRows(xPositions, columns);
				break;
			case StatsTab.airport:
				AddAirportRows(xPositions);
				break;
		}

		// Rows start below the header band: 80 + 30 + 2*4 = 118. The list height fills the rest of
		// the screen, less the bottom margin.
		float top = headerContainer.y + rowHeight + rowSpacing * 2;
		rowShower = new PictureShower();
		rowShower.InitShower<StatsShowerElement>(new Vector2(margin, top), true, Screen.height - top - margin, rows, rowSpacing);
		addChild(rowShower);

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("StatsWindow: " + currentTab + ", " + rows.Count + " rows sorted on " + sortColumn + (sortReversed ? " (reversed)" : ""));
	}

	private void AddRouteRows(List<int> xPositions)
	{
		List<StatsRouteData> data = StatsHelper.GetRouteDate(historyCount);
		StatsSorter.HandleRouteSorting(sortColumn, ref data, sortReversed);

		foreach (StatsRouteData stat in data)
		{
			string[] values = new string[] {
				stat.startAirport + " - " + stat.endAirport,
				stat.numberOfPlanes.ToString(),
				stat.occupancy + "%",
				stat.income.ToString(),
				stat.fuelCost.ToString(),
				stat.repairsCost.ToString(),
				stat.delaysCost.ToString(),
				stat.compensationCost.ToString(),
				stat.profit.ToString()
			};
			// Route rows zoom to a string pair of start and end airport, which ZoomTo reads as
			// route[0] and route[1].
			AddRow(values, xPositions, new string[] { stat.startAirport, stat.endAirport });
		}
	}

	private void AddFleetRows(List<int> xPositions, List<StatsData> columns)
	{
		List<StatsAirplanesData> data = StatsHelper.GetAirplaneData(historyCount);
		StatsSorter.HandleAirplaneSorting(sortColumn, ref data, sortReversed);

		// FindIndex gives -1 when the fleet columns have no route column, and then no route labels
		// are made.
		int routeColumn = columns.FindIndex(item => item.title == StatsContent.ROUTE);

		foreach (StatsAirplanesData stat in data)
		{
			// The route cell is left empty; a scrolling StatsRouteElement is added over that
			// column instead.
			string[] values = new string[] {
				stat.planeName,
				string.Empty,
				stat.occupancy + "%",
				stat.income.ToString(),
				stat.fuelCost.ToString(),
				stat.repairsCost.ToString(),
				stat.delaysCost.ToString(),
				stat.profit.ToString()
			};
			// A null result, when no plane has that ID, makes a row without a zoom icon or target.
			AirplaneWO airplane = AMCore.Instance.worldData.airplanes.Find(item => item.ID == stat.planeId);
			StatsShowerElement row = AddRow(values, xPositions, airplane);

			//the route of the plane scrolls through its column
			if (routeColumn >= 0 && stat.route != null)
			{
				StatsRouteElement route = new StatsRouteElement(string.Join(" - ", stat.route.ToArray()), stat.route.Count);
				// Centres the label's mask on the route column.
				route.x = xPositions[routeColumn] - route.maskwidth / 2;
				route.isGroup = true;
				route.groupWidth = route.maskwidth;
				route.groupHeight = rowHeight;
				route.isTappable = false;
				row.addChild(route);
				routeElements.Add(route);
			}
		}
	}

	private void AddAirportRows(List<int> xPositions)
	{
		List<StatsAirportData> data = StatsHelper.GetAirportData(historyCount);
		StatsSorter.HandleAirportSorting(sortColumn, ref data, sortReversed);

		foreach (StatsAirportData stat in data)
		{
			string[] values = new string[] {
				stat.key,
				stat.waitingPassengers.ToString(),
				stat.landingCapacity.ToString(),
				stat.popularity.ToString(),
				stat.luxury.ToString(),
				stat.income.ToString(),
				stat.fuelCost.ToString(),
				stat.repairCost.ToString(),
				stat.delayCost.ToString(),
				stat.compensationCost.ToString(),
				stat.profit.ToString()
			};
			// As with planes, an unknown key gives a row that can't zoom.
			AirportWO airport = AMCore.Instance.worldData.airports.Find(item => item.Key == stat.key);
			AddRow(values, xPositions, airport);
		}
	}

	/// <summary>
	/// Adds the row to rows and shows a zoom icon only when a target exists. The target is stored
	/// under the row's nameID; if two rows share a nameID, the later one wins.
	/// </summary>
	private StatsShowerElement AddRow(string[] values, List<int> xPositions, object zoomTarget)
	{
		StatsShowerElement row = new StatsShowerElement(values, rowHeight, zoomTarget != null);
		row.CreateContent(xPositions);
		rows.Add(row);

		if (zoomTarget != null)
		{
			rowTargets[row.nameID] = zoomTarget;
		}
		return row;
	}

	private void ZoomTo(object target)
	{
		// Outside the world layer the tap is still consumed by handleClick, but nothing happens.
		if (AMCore.Instance.gameLayerManager.currentGameLayer != GameLayerType.world)
		{
			return;
		}

		// Closing first clears the rows and targets before the camera is sent to the target.
		Close();

		if (target is AirportWO)
		{
			AMCore.Instance.worldInputManager.SelectAndGotoAirport(target as AirportWO, "Statistics", true);
		}
		else if (target is AirplaneWO)
		{
			AMCore.Instance.worldInputManager.SelectAndGotoAirplane(target as AirplaneWO);
		}
		else if (target is string[])
		{
			string[] route = target as string[];
			AMCore.Instance.worldInputManager.SelectAndGotoRoute(route[0], route[1]);
		}
	}

	/// <summary>
	/// Cleans up each row and the shower, detaches the shower, and empties the route labels and
	/// targets in the same pass. No stale target is left behind for handleClick.
	/// </summary>
	private void ClearRows()
	{
		foreach (StatsShowerElement row in rows)
		{
			row.Cleanup();
		}
		rows.Clear();

		if (rowShower != null)
		{
			rowShower.Cleanup();
			removeChild(rowShower, true);
			rowShower = null;
		}

		routeElements.Clear();
		rowTargets.Clear();
	}
}
