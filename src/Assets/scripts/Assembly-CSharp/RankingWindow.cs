/*
 * Shows a ranking panel with three tabs: connections by passenger happiness (option 0),
 * connections by profit (option 1) and owned airports by popularity (option 2). The constructor
 * builds the panel hidden. Open toggles it and hides other HUD parts, and handleClick switches
 * tabs or closes it. While the panel is shown, Update rebuilds the rows on a timer.
 * PopulateConnections or PopulateAirports picks the best and worst entries, and Populate turns
 * them into column-aligned rows. The last-value dictionaries persist across rebuilds, so each row
 * can show an up, down or no-change arrow against the previous refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingWindow : Element2D
{
	/// <summary>
	/// Accumulates frame time between refreshes. The constructor starts it equal to the interval,
	/// so the first visible frame with nonzero deltaTime triggers a refresh.
	/// </summary>
	private float elapsedRefreshTime;

	public Element2D panelContainer;

	private Element2D invisibleBackground;

	private Element2D background;

	private Element2D tabButton1;

	private Element2D tabButton2;

	private Element2D tabButton3;

	private int numberOfBestItemsToShow = 2;

	private int numberOfWorstItemsToShow = 5;

	/// <summary>
	/// Selected tab: 0 = happiness, 1 = profit, 2 = airports. Any other value makes Refresh and
	/// UpdateTabButtons do nothing.
	/// </summary>
	private int currentOption = 2;

	/// <summary>
	/// Y offsets inside the background of the first best row and the first worst row; further rows
	/// stack below them by RankingWindowItem.totalHeight.
	/// </summary>
	private float firstListPositionY = 55f;

	private float secondListPositionY = 235f;

	private float refreshTimeInterval = 5f;

	/// <summary>
	/// Computed once from the screen width at construction: on a 1200 px wide screen the margin is
	/// 20 px and the spacing is 4.8 px.
	/// </summary>
	private float horizontalMargin = (float)Screen.width / 60f;

	private float spacingBetweenElements = (float)Screen.width / 250f;

	private List<RankingWindowItem> bestItems = new List<RankingWindowItem>();

	private List<RankingWindowItem> worstItems = new List<RankingWindowItem>();

	private float historyTimeRange = 60f;

	private Element2D bestItemsTitleLabel;

	private Element2D worstItemsTitleLabel;

	/// <summary>
	/// Last popularity points seen per airport key, used as the baseline for the change arrow.
	/// </summary>
	private Dictionary<string, int> lastAirportPP = new Dictionary<string, int>();

	/// <summary>
	/// Last happiness and last profit per connection instance, used as baselines for the arrows on
	/// the two connection tabs.
	/// </summary>
	private Dictionary<ConnectionData, float> lastConnectionHP = new Dictionary<ConnectionData, float>();

	private Dictionary<ConnectionData, float> lastConnectionMoney = new Dictionary<ConnectionData, float>();

	public RankingWindow()
	{
		// Overrides the 5 s field initialiser, so refreshes run every 2 s.
		elapsedRefreshTime = (refreshTimeInterval = 2f);
		InitElement2D(Vector2.zero);
		invisibleBackground = new Element2D();
		invisibleBackground.InitElement2D(Vector2.zero, AMCore.Instance.libraries.airportGUI.Transparent_2x2);
		invisibleBackground.nameID = "RW_bkg";
		// Covers the whole screen, so a click outside the panel lands on "RW_bkg" and closes the
		// window.
		invisibleBackground.clickableArea = new Rect(0f, 0f, Screen.width, Screen.height);
		invisibleBackground.visible = false;
		this.addChild(invisibleBackground);
		panelContainer = new Element2D();
		panelContainer.InitElement2D(Vector2.zero);
		panelContainer.visible = false;
		this.addChild(panelContainer);
		Texture2D rankingWindow_background = AMCore.Instance.libraries.airportGUI.RankingWindow_background;
		background = new Element2D();
		// Centred horizontally; vertically centred, then moved down 25 px and up Screen.height/30.
		// For a 1280x720 screen and an 800x500 texture this gives x = 240 and y = 25 + 360 - 250 -
		// 24 = 111.
		background.InitElement2D(new Vector2((float)(Screen.width / 2 - rankingWindow_background.width / 2), 25f + (float)(Screen.height / 2) - (float)(rankingWindow_background.height / 2) - (float)Screen.height / 30f), rankingWindow_background);
		panelContainer.addChild(background);
		float f = (float)Screen.width / 30f;
		float num = 11f;
		tabButton1 = new Element2D();
		// Tabs overlap the background's top edge by 11 px and start Screen.width/30 from its left.
		// Each tab steps right by the width of the first tab.
		tabButton1.InitElement2D(new Vector2(f + background.x, num + background.y - (float)AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2.height), AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1);
		tabButton1.nameID = "RW_tb1";
		panelContainer.addChild(tabButton1);
		tabButton2 = new Element2D();
		tabButton2.InitElement2D(new Vector2(f + background.x + (float)AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1.width, num + background.y - (float)AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2.height), AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2);
		tabButton2.nameID = "RW_tb2";
		panelContainer.addChild(tabButton2);
		tabButton3 = new Element2D();
		tabButton3.InitElement2D(new Vector2(f + background.x + (float)AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1.width * 2f, num + background.y - (float)AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2.height), AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3);
		tabButton3.nameID = "RW_tb3";
		panelContainer.addChild(tabButton3);
		// The titles start with empty text; UpdateTitleLabels replaces the texture and position
		// once content exists.
		Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(string.Empty, Color.white, LCFontSize._22, LCFont.Noa);
		bestItemsTitleLabel = new Element2D();
		bestItemsTitleLabel.InitElement2D(new Vector2(horizontalMargin, firstListPositionY), texture);
		background.addChild(bestItemsTitleLabel);
		Texture2D texture2 = GRPCore.Instance.textureUtility.TextToTexture2D(string.Empty, Color.white, LCFontSize._22, LCFont.Noa);
		worstItemsTitleLabel = new Element2D();
		worstItemsTitleLabel.InitElement2D(new Vector2(horizontalMargin, secondListPositionY - RankingWindowItem.totalHeight), texture2);
		background.addChild(worstItemsTitleLabel);
		// Only the root is made visible here; the panel itself stays hidden until Open.
		Show(true);
		UpdateTabButtons();
	}

	/// <summary>
	/// The selected tab's Down texture becomes its normal texture, and the other tabs show their
	/// plain texture. Each tab's SetIsButton receives the opposite texture of the pair.
	/// </summary>
	private void UpdateTabButtons()
	{
		if (currentOption == 0)
		{
			Element2D element2D = tabButton1;
			Texture2D rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1_Down;
			tabButton1.texture = rankingWindow_tabButton1_Down;
			element2D.originalTexture = rankingWindow_tabButton1_Down;
			tabButton1.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1);
			Element2D element2D2 = tabButton2;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2;
			tabButton2.texture = rankingWindow_tabButton1_Down;
			element2D2.originalTexture = rankingWindow_tabButton1_Down;
			tabButton2.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2_Down);
			Element2D element2D3 = tabButton3;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3;
			tabButton3.texture = rankingWindow_tabButton1_Down;
			element2D3.originalTexture = rankingWindow_tabButton1_Down;
			tabButton3.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3_Down);
		}
		else if (currentOption == 1)
		{
			Element2D element2D4 = tabButton1;
			Texture2D rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1;
			tabButton1.texture = rankingWindow_tabButton1_Down;
			element2D4.originalTexture = rankingWindow_tabButton1_Down;
			tabButton1.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1_Down);
			Element2D element2D5 = tabButton2;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2_Down;
			tabButton2.texture = rankingWindow_tabButton1_Down;
			element2D5.originalTexture = rankingWindow_tabButton1_Down;
			tabButton2.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2);
			Element2D element2D6 = tabButton3;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3;
			tabButton3.texture = rankingWindow_tabButton1_Down;
			element2D6.originalTexture = rankingWindow_tabButton1_Down;
			tabButton3.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3_Down);
		}
		else if (currentOption == 2)
		{
			Element2D element2D7 = tabButton1;
			Texture2D rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1;
			tabButton1.texture = rankingWindow_tabButton1_Down;
			element2D7.originalTexture = rankingWindow_tabButton1_Down;
			tabButton1.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton1_Down);
			Element2D element2D8 = tabButton2;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2;
			tabButton2.texture = rankingWindow_tabButton1_Down;
			element2D8.originalTexture = rankingWindow_tabButton1_Down;
			tabButton2.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton2_Down);
			Element2D element2D9 = tabButton3;
			rankingWindow_tabButton1_Down = AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3_Down;
			tabButton3.texture = rankingWindow_tabButton1_Down;
			element2D9.originalTexture = rankingWindow_tabButton1_Down;
			tabButton3.SetIsButton(AMCore.Instance.libraries.airportGUI.RankingWindow_tabButton3);
		}
	}

	public override void Update()
	{
		// Refreshing runs only while both the root and the panel are shown, so the timer pauses
		// while the window is closed.
		if (visible && panelContainer.visible)
		{
			handleRefresh();
		}
	}

	public void Show(bool val)
	{
		visible = val;
	}

	/// <summary>
	/// Shows or hides the panel and the full-screen catcher together, and sets the listed HUD parts
	/// to the opposite state. The generic label is touched only in the airport layer; elsewhere it
	/// keeps its current state.
	/// </summary>
	private void OpenWindow(bool val)
	{
		panelContainer.visible = val;
		invisibleBackground.visible = val;
		AMCore.Instance.hudManager.cardsContainer.visible = !val;
		AMCore.Instance.hudManager.parentCardContainer.visible = !val;
		AMCore.Instance.hudManager.checklist.visible = !val;
		AMCore.Instance.hudManager.topbar._butExpand.visible = !val;
		AMCore.Instance.hudManager.layerControlPanel.visible = !val;
		if (AMCore.Instance.gameLayerManager.currentGameLayer == GameLayerType.airport)
		{
			AMCore.Instance.hudManager.genericHudLabel.visible = !val;
		}
	}

	/// <summary>
	/// Appends one row per AirportWO or ConnectionData element; other types are skipped. Rows go
	/// below any rows already in the target list, so callers clear first with RemoveAllItems. For
	/// example, the third best row lands at y = 55 + 2 * totalHeight.
	/// </summary>
	private void Populate<T>(List<T> objects, bool best)
	{
		for (int i = 0; i < objects.Count; i++)
		{
			if (objects[i] is AirportWO)
			{
				AirportWO airportWO = objects[i] as AirportWO;
				if (airportWO != null)
				{
					List<Texture2D> list = new List<Texture2D>();
					int current_AirportCumulativePopularityPoints = GameStatsHelper.GetCurrent_AirportCumulativePopularityPoints(airportWO);
					float current_AirportHappinessPercentage = GameStatsHelper.GetCurrent_AirportHappinessPercentage(airportWO, 0f);
					// The first sighting stores the current value, so a new airport shows the
					// no-change arrow.
					if (!lastAirportPP.ContainsKey(airportWO.Key))
					{
						lastAirportPP.Add(airportWO.Key, current_AirportCumulativePopularityPoints);
					}
					int num = lastAirportPP[airportWO.Key];
					if (current_AirportCumulativePopularityPoints > num)
					{
						list.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentUp);
					}
					else if (current_AirportCumulativePopularityPoints < num)
					{
						list.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentDown);
					}
					else
					{
						list.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_changeEmpty);
					}
					// The baseline moves only on change, so each arrow compares against the value
					// of the previous refresh.
					if (current_AirportCumulativePopularityPoints != num)
					{
						lastAirportPP[airportWO.Key] = current_AirportCumulativePopularityPoints;
					}
					// The popularity icon follows which list the row belongs to, not the airport's
					// own value.
					list.Add(AMCore.Instance.libraries.airportGUI.popularityIcons[(!best) ? PopularityClassification.unwanted : PopularityClassification.popular]);
					list.Add(AMCore.Instance.libraries.airportGUI.happinessIcons[GameStatsHelper.CalcHappinessClassification(current_AirportHappinessPercentage)]);
					List<string> list2 = new List<string>();
					string text = DictionaryDeserializer.GetText("AirportFullName_" + airportWO.Key);
					list2.Add(text);
					float num2 = Mathf.Round(current_AirportHappinessPercentage);
					list2.Add(" = " + current_AirportCumulativePopularityPoints);
					list2.Add(" = " + num2 + "%");
					// These tags name the kind of each child in order, interleaving the three
					// icons with the three strings.
					List<string> list3 = new List<string>();
					list3.Add("icon");
					list3.Add("text");
					list3.Add("icon");
					list3.Add("text");
					list3.Add("icon");
					list3.Add("text");
					int count = (!best) ? worstItems.Count : bestItems.Count;
					RankingWindowItem rankingWindowItem = new RankingWindowItem(new Vector2(horizontalMargin, ((!best) ? secondListPositionY : firstListPositionY) + (float)count * RankingWindowItem.totalHeight), list, list2, list3);
					background.addChild(rankingWindowItem);
					if (best)
					{
						bestItems.Add(rankingWindowItem);
					}
					else
					{
						worstItems.Add(rankingWindowItem);
					}
				}
			}
			else
			{
				if (!(objects[i] is ConnectionData))
				{
					continue;
				}
				ConnectionData connectionData = objects[i] as ConnectionData;
				if (connectionData == null)
				{
					continue;
				}
				List<Texture2D> list4 = new List<Texture2D>();
				List<string> list5 = new List<string>();
				list5.Add(connectionData.StartKey + " - " + connectionData.DestinationKey);
				if (currentOption == 0)
				{
					// Negative averages are clamped to 0, so -5 is shown as 0%.
					float num3 = Mathf.Max(0f, connectionData.Gate.gatePassengers.GetAverageHappiness());
					if (!lastConnectionHP.ContainsKey(connectionData))
					{
						lastConnectionHP.Add(connectionData, num3);
					}
					float num4 = lastConnectionHP[connectionData];
					if (num3 > num4)
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentUp);
					}
					else if (num3 < num4)
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentDown);
					}
					else
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_changeEmpty);
					}
					if (num3 != num4)
					{
						lastConnectionHP[connectionData] = num3;
					}
					list4.Add(AMCore.Instance.libraries.airportGUI.happinessIcons[GameStatsHelper.CalcHappinessClassification(num3)]);
					float num5 = Mathf.Round(num3);
					list5.Add(" = " + num5 + "%");
				}
				else if (currentOption == 1)
				{
					float num6 = GameStatsHelper.GetOverTime_ConnectionAbsolutProfit(connectionData);
					if (!lastConnectionMoney.ContainsKey(connectionData))
					{
						lastConnectionMoney.Add(connectionData, num6);
					}
					float num7 = lastConnectionMoney[connectionData];
					if (num6 > num7)
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentUp);
					}
					else if (num6 < num7)
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_wentDown);
					}
					else
					{
						list4.Add(AMCore.Instance.libraries.airportGUI.RankingWindow_changeEmpty);
					}
					if (num6 != num7)
					{
						lastConnectionMoney[connectionData] = num6;
					}
					// As with airports, the icon depends on the best/worst list rather than the
					// profit amount.
					list4.Add(AMCore.Instance.libraries.airportGUI.moneyMakerIcons[(!best) ? MoneyMakingClassification.ruinous : MoneyMakingClassification.goldMine]);
					float num8 = Mathf.Round(num6);
					list5.Add(" = " + num8);
				}
				else if (DebugMaster.LOGS_LEVEL >= 3)
				{
					Debug.Log("currentOption: " + currentOption);
				}
				// With option 2 no icons or values are added. Only the name text then fills the
				// four slots.
				List<string> list6 = new List<string>();
				list6.Add("icon");
				list6.Add("text");
				list6.Add("icon");
				list6.Add("text");
				int count2 = (!best) ? worstItems.Count : bestItems.Count;
				RankingWindowItem rankingWindowItem2 = new RankingWindowItem(new Vector2(horizontalMargin, ((!best) ? secondListPositionY : firstListPositionY) + (float)count2 * RankingWindowItem.totalHeight), list4, list5, list6);
				background.addChild(rankingWindowItem2);
				if (best)
				{
					bestItems.Add(rankingWindowItem2);
				}
				else
				{
					worstItems.Add(rankingWindowItem2);
				}
			}
		}
		// First pass: for each child index, find the widest texture across all rows of both lists.
		// Rows may have at most ten children.
		List<float> list7 = new List<float>();
		for (int j = 0; j < 10; j++)
		{
			list7.Add(0f);
		}
		List<RankingWindowItem> list8 = new List<RankingWindowItem>();
		list8.AddRange(bestItems);
		list8.AddRange(worstItems);
		for (int k = 0; k < list8.Count; k++)
		{
			Element2D element2D = list8[k];
			for (int l = 0; l < element2D.children.Count; l++)
			{
				Element2D element2D2 = element2D.children[l];
				// The first row seeds each column; later rows only widen it.
				if (k == 0)
				{
					list7[l] = element2D2.texture.width;
				}
				else if ((float)element2D2.texture.width > list7[l])
				{
					list7[l] = element2D2.texture.width;
				}
			}
		}
		// Second pass: each child's x is the sum of the previous column widths plus spacing.
		// Widths 20 and 150 with 4.8 spacing give x = 0, 24.8 and 179.6.
		for (int m = 0; m < list8.Count; m++)
		{
			Element2D element2D3 = list8[m];
			float num9 = 0f;
			for (int n = 0; n < element2D3.children.Count; n++)
			{
				Element2D element2D4 = element2D3.children[n];
				element2D4.x = num9;
				num9 += list7[n] + spacingBetweenElements;
			}
		}
	}

	/// <summary>
	/// Considers owned airports only. Best quota = clamp(count/2, 1, 2) and worst quota =
	/// min(count/2, 5); five owned airports give 2 and 2, one gives 1 and 0.
	/// </summary>
	private void PopulateAirports()
	{
		RemoveAllItems();
		List<AirportWO> list = AMCore.Instance.worldData.airports.FindAll((AirportWO item) => item.Owned);
		if (list.Count <= 0)
		{
			UpdateTitleLabels(DictionaryDeserializer.GetText("NoOwnedAirports"), string.Empty);
			return;
		}
		int num = Mathf.Clamp(list.Count / 2, 1, numberOfBestItemsToShow);
		int num2 = Mathf.Min(list.Count / 2, numberOfWorstItemsToShow);
		// Sorts by popularity points, highest first.
		list.Sort((AirportWO x, AirportWO y) => GameStatsHelper.GetCurrent_AirportCumulativePopularityPoints(y).CompareTo(GameStatsHelper.GetCurrent_AirportCumulativePopularityPoints(x)));
		List<AirportWO> list2 = new List<AirportWO>();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Connections.Count > 0)
			{
				list2.Add(list[i]);
			}
			// The quota is checked after each add, so the loop stops as soon as it is met.
			// Airports without connections are skipped.
			if (list2.Count >= num)
			{
				break;
			}
		}
		if (list2.Count > 0)
		{
			Populate(list2, true);
		}
		// Reversed so that the scan starts from the least popular. Airports already in the best
		// list are excluded, so no airport appears twice.
		list.Reverse();
		List<AirportWO> list3 = new List<AirportWO>();
		for (int num3 = 0; num3 < list.Count; num3++)
		{
			if (list[num3].Connections.Count > 0 && !list2.Contains(list[num3]))
			{
				list3.Add(list[num3]);
			}
			if (list3.Count >= num2)
			{
				break;
			}
		}
		if (list3.Count > 0)
		{
			Populate(list3, false);
		}
		UpdateTitleLabels((list2.Count <= 0) ? DictionaryDeserializer.GetText("NoPopularDestinations") : DictionaryDeserializer.GetText("MostPopularDestinations"), (list3.Count <= 0) ? DictionaryDeserializer.GetText("NoUnpopularDestinations") : DictionaryDeserializer.GetText("LeastPopularDestinations"));
	}

	/// <summary>
	/// With numberOfBestItemsToShow at 2, the clamp's min and max are equal, so the best quota is
	/// always 2. The worst quota is min(count/2, 5): one connection gives 0, eleven give 5.
	/// </summary>
	private void PopulateConnections()
	{
		RemoveAllItems();
		List<ConnectionData> allConnections = AMCore.Instance.worldData.GetAllConnections();
		if (allConnections.Count <= 0)
		{
			UpdateTitleLabels(DictionaryDeserializer.GetText("NoConnections"), string.Empty);
			return;
		}
		int num = Mathf.Clamp(allConnections.Count / 2, 2, numberOfBestItemsToShow);
		int num2 = Mathf.Min(allConnections.Count / 2, numberOfWorstItemsToShow);
		List<ConnectionData> list = null;
		if (currentOption == 0)
		{
			// Happiness tab: a best candidate must have passengers and an average above 70; worst
			// candidates must be below 30. The profit tab only requires passengers.
			list = allConnections.FindAll((ConnectionData item) => item.Gate.gatePassengers.Count > 0 && item.Gate.gatePassengers.GetAverageHappiness() > 70f);
			list.Sort(ConnectionCompaireHappiness);
		}
		else if (currentOption == 1)
		{
			list = allConnections.FindAll((ConnectionData item) => item.Gate.gatePassengers.Count > 0);
			list.Sort(ConnectionCompaireProfit);
		}
		// Only options 0 and 1 build a list. Other values return with the rows already cleared and
		// the old titles left unchanged.
		if (list == null)
		{
			return;
		}
		if (list.Count > num)
		{
			list.RemoveRange(num, list.Count - num);
		}
		if (list.Count > 0)
		{
			Populate(list, true);
		}
		List<ConnectionData> list2 = null;
		if (currentOption == 0)
		{
			// The closure reads the trimmed best list, so no connection appears in both lists.
			list2 = allConnections.FindAll((ConnectionData item) => !list.Contains(item) && item.Gate.gatePassengers.Count > 0 && item.Gate.gatePassengers.GetAverageHappiness() < 30f);
			list2.Sort(ConnectionCompaireHappiness);
		}
		else if (currentOption == 1)
		{
			list2 = allConnections.FindAll((ConnectionData item) => !list.Contains(item) && item.Gate.gatePassengers.Count > 0);
			list2.Sort(ConnectionCompaireProfit);
		}
		if (list2 == null)
		{
			return;
		}
		// The comparers sort descending; reversing puts the lowest values first before trimming.
		list2.Reverse();
		if (list2.Count > num2)
		{
			list2.RemoveRange(num2, list2.Count - num2);
		}
		if (list2.Count > 0)
		{
			Populate(list2, false);
		}
		if (currentOption == 0)
		{
			UpdateTitleLabels((list.Count <= 0) ? DictionaryDeserializer.GetText("NoHappyConnections") : DictionaryDeserializer.GetText("HappiestConnections"), (list2.Count <= 0) ? DictionaryDeserializer.GetText("NoUnhappyConnections") : DictionaryDeserializer.GetText("UnhappiestConnections"));
		}
		else if (currentOption == 1)
		{
			UpdateTitleLabels((list.Count <= 0) ? DictionaryDeserializer.GetText("NoBestPerformingConnections") : DictionaryDeserializer.GetText("MostProfitableConnections"), (list2.Count <= 0) ? DictionaryDeserializer.GetText("NoPoorConnections") : DictionaryDeserializer.GetText("LeastProfitableConnections"));
		}
	}

	/// <summary>
	/// Compares b to a, so sorting orders connections by profit, highest first. Profit is
	/// recomputed on every comparison.
	/// </summary>
	private int ConnectionCompaireProfit(ConnectionData a, ConnectionData b)
	{
		return GameStatsHelper.GetOverTime_ConnectionAbsolutProfit(b).CompareTo(GameStatsHelper.GetOverTime_ConnectionAbsolutProfit(a));
	}

	private int ConnectionCompaireHappiness(ConnectionData a, ConnectionData b)
	{
		float num = a.Gate.gatePassengers.GetAverageHappiness();
		return b.Gate.gatePassengers.GetAverageHappiness().CompareTo(num);
	}

	/// <summary>
	/// Each row is detached from the background and disposed. Skipping this would stack new rows
	/// below the old ones, because Populate positions rows from the list counts.
	/// </summary>
	private void RemoveAllItems()
	{
		foreach (RankingWindowItem bestItem in bestItems)
		{
			background.removeChild(bestItem);
			bestItem.Dispose();
		}
		bestItems.Clear();
		foreach (RankingWindowItem worstItem in worstItems)
		{
			background.removeChild(worstItem);
			worstItem.Dispose();
		}
		worstItems.Clear();
	}

	private void handleRefresh()
	{
		elapsedRefreshTime += Time.deltaTime;
		if (elapsedRefreshTime > refreshTimeInterval)
		{
			// Resetting to zero rather than subtracting drops any overshoot, so the spacing is at
			// least the interval.
			elapsedRefreshTime = 0f;
			Refresh();
		}
	}

	public void Refresh()
	{
		if (currentOption == 0)
		{
			PopulateConnections();
			UpdateTabButtons();
		}
		else if (currentOption == 1)
		{
			PopulateConnections();
			UpdateTabButtons();
		}
		else if (currentOption == 2)
		{
			PopulateAirports();
			UpdateTabButtons();
		}
	}

	/// <summary>
	/// Toggles visibility without repopulating. Rows from the last rebuild stay until the timer
	/// next fires.
	/// </summary>
	public void Open()
	{
		OpenWindow(!panelContainer.visible);
		UpdateTabButtons();
	}

	public bool handleClick(string elementName)
	{
		bool result = false;
		if (elementName == "RW_show")
		{
		}
		else if (elementName == "RW_tb1")
		{
			// Tab clicks rebuild immediately instead of waiting for the timer; the timer is not
			// reset.
			currentOption = 0;
			PopulateConnections();
			UpdateTabButtons();
			result = true;
		}
		else if (elementName == "RW_tb2")
		{
			currentOption = 1;
			PopulateConnections();
			UpdateTabButtons();
			result = true;
		}
		else if (elementName == "RW_tb3")
		{
			currentOption = 2;
			PopulateAirports();
			UpdateTabButtons();
			result = true;
		}
		else if (elementName == "RW_close" || elementName == "RW_bkg")
		{
			OpenWindow(false);
			result = true;
		}
		return result;
	}

	/// <summary>
	/// An empty title hides its label. Otherwise the label is reinitialised one row height above
	/// its list, which is above the constructor's placement for the best title.
	/// </summary>
	private void UpdateTitleLabels(string title1, string title2)
	{
		if (title1 != string.Empty)
		{
			Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(title1, Color.white, LCFontSize._22, LCFont.Noa);
			bestItemsTitleLabel.InitElement2D(new Vector2(horizontalMargin, firstListPositionY - RankingWindowItem.totalHeight), texture);
			bestItemsTitleLabel.visible = true;
		}
		else
		{
			bestItemsTitleLabel.visible = false;
		}
		if (title2 != string.Empty)
		{
			Texture2D texture2 = GRPCore.Instance.textureUtility.TextToTexture2D(title2, Color.white, LCFontSize._22, LCFont.Noa);
			worstItemsTitleLabel.InitElement2D(new Vector2(horizontalMargin, secondListPositionY - RankingWindowItem.totalHeight), texture2);
			worstItemsTitleLabel.visible = true;
		}
		else
		{
			worstItemsTitleLabel.visible = false;
		}
	}
}
