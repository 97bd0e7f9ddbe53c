/*
 * Shows a popup listing the buildings an airport lost to a world event, with a countdown until the
 * airport resumes. OpenWithData logs analytics and builds the window only if the popup is not
 * already on the popups layer. It then has CountBuildings render the report into one flattened
 * texture inside textholder. Update refreshes the countdown while the popup is on that layer, and
 * any tap closes it. Close removes every child, so the next open rebuilds the background.
 */
using System;
using System.Collections.Generic;

public class WorldEventDestructionScreen : Element2D
{
	private const string header = "DestructionReportHeader";

	private const string subheader = "DestructionReportSub1";

	private const string subsubheader = "DestructionReportSub2";

	private int popupWidth = 850;

	private int popupHeight = 400;

	private Element2D textholder;

	private Element2D timeHolder;

	private AirportWO selectedAirport;

	private float oldTimeLeft;

	public WorldEventDestructionScreen()
	{
	}

	/// <summary>
	/// A null airport returns with no analytics and no display change. If the popup is already
	/// open, its existing textholder is reused and only the contents are replaced.
	/// </summary>
	public void OpenWithData(AirportWO airport)
	{
		if (airport == null)
		{
			return;
		}
		AnalyticsBinding.doEvent(AnalyticsEventTypes.InteractableTap, "Airport destruction report", airport.Key, 0L);
		AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Opened airport destruction report", airport.Key, 0L);
		this.selectedAirport = airport;
		if (!AMCore.Instance.hudManager.popupsLayer.contains(this))
		{
			this.CreateBackground();
		}
		string text = DictionaryDeserializer.GetText("AirportFullName_" + airport.Key, true);
		this.CountBuildings(text, airport.TypesRemovedByEvent);
	}

	/// <summary>
	/// Counts destroyed entity types by their localized building title and lays the counts out in
	/// two columns. For example, types [A, A, B] give "2x A" in one column and "1x B" in the other.
	/// </summary>
	private void CountBuildings(string airportName, List<AirportEntityType> destroyedTypes)
	{
		// Clears the previous report's countdown and damage image before building new ones.
		this.textholder.removeAllChildren(false);
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		for (int i = destroyedTypes.Count - 1; i > -1; i--)
		{
			AirportEntitySharedInfo airportEntitySharedInfo = AMCore.Instance.libraries.sharedInfo.AirportEntitySharedInfo.Find((AirportEntitySharedInfo item) => item.EntityType == destroyedTypes[i]);
			// Types with no shared info are left out of the report and are logged only at log
			// level 2 or higher.
			if (airportEntitySharedInfo == null)
			{
				if (DebugMaster.LOGS_LEVEL >= 2)
				{
					UnityEngine.Debug.LogWarning("No shared info found : " + destroyedTypes[i]);
				}
			}
			else
			{
				string text = DictionaryDeserializer.GetText("BuildingTitle_" + airportEntitySharedInfo.EntityType, true);
				// The key is the localized title, so different entity types that share a title are
				// merged into one count.
				if (!dictionary.ContainsKey(text))
				{
					dictionary.Add(text, 1);
				}
				else
				{
					dictionary[text]++;
				}
			}
		}
		string text2 = string.Empty;
		string text3 = string.Empty;
		int num = 0;
		foreach (KeyValuePair<string, int> current in dictionary)
		{
			// Entries alternate by enumeration position: even positions go to the left column at x
			// 0, odd positions to the right column at x 300.
			if (num % 2 == 0)
			{
				string text4 = text2;
				text2 = string.Concat(new object[]
				{
					text4,
					current.Value,
					"x ",
					current.Key,
					"\n"
				});
			}
			else
			{
				string text4 = text3;
				text3 = string.Concat(new object[]
				{
					text4,
					current.Value,
					"x ",
					current.Key,
					"\n"
				});
			}
			num++;
		}
		UnityEngine.Color color = ColorHelper.HexToColor("0x00a1de");
		List<FlattenTextureData> list = new List<FlattenTextureData>();
		list.Add(new FlattenTextureData(0, 0, airportName + " " + DictionaryDeserializer.GetText("DestructionReportHeader", true), color, LCFont.Noa, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, -1, false));
		// The countdown that UpdateTime places at (0, 30) sits on this same row, left of this
		// line, which starts at x 60.
		list.Add(new FlattenTextureData(60, 30, DictionaryDeserializer.GetText("DestructionReportSub1", true), ColorHelper.HexToColor("0xe37222"), LCFont.Noa, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, -1, false));
		list.Add(new FlattenTextureData(0, 72, DictionaryDeserializer.GetText("DestructionReportSub2", true), color, LCFont.Noa, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, -1, false));
		list.Add(new FlattenTextureData(0, 96, text2, color, LCFont.Noa, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, -1, false));
		list.Add(new FlattenTextureData(300, 96, text3, color, LCFont.Noa, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, -1, false));
		UnityEngine.Texture2D texture = GRPCore.Instance.textureUtility.FlattenTexture(this.popupWidth, this.popupHeight, list.ToArray(), true, false, true);
		this.textholder.InitElement2D(new UnityEngine.Vector2(this.textholder.x, this.textholder.y), texture);
		// A new countdown element is created on every open and filled by the UpdateTime call
		// below.
		this.timeHolder = new Element2D();
		this.UpdateTime();
		this.textholder.addChild(this.timeHolder);
		Element2D element2D = new Element2D();
		UnityEngine.Texture2D texture2D = GRPCore.Instance.textureLoader["damage_image"];
		// Right-aligns the damage image 40 px from the popup edge and centres it vertically,
		// raised by 10 px. For a 200x200 image this gives x = 850 - 200 - 40 = 610 and y = 200 -
		// 100 - 10 = 90.
		element2D.InitElement2D(new UnityEngine.Vector2((float)this.popupWidth - (float)texture2D.width - 40f, (float)(this.popupHeight / 2 - texture2D.height / 2 - 10)), texture2D);
		this.textholder.addChild(element2D);
	}

	private void CreateSingleText(string LeftText)
	{
		int height = 0;
		int width = 0;
		UnityEngine.Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(LeftText, out width, out height, ColorHelper.HexToColor("0x003145"), LCFontSize._24, LCFont.Noa, -1, true, true, false);
		this.textholder.InitElement2D(new UnityEngine.Vector2(this.textholder.x, this.textholder.y), texture);
	}

	private void CreateMultipleText(string LeftText, string RightText)
	{
		Element2D element2D = new Element2D();
		Element2D element2D2 = new Element2D();
		int height = 0;
		int width = 0;
		UnityEngine.Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(LeftText, out width, out height, ColorHelper.HexToColor("0x003145"), LCFontSize._24, LCFont.Noa, -1, true, true, false);
		element2D.InitElement2D(UnityEngine.Vector2.zero, texture);
		this.textholder.addChild(element2D);
		texture = GRPCore.Instance.textureUtility.TextToTexture2D(RightText, out width, out height, ColorHelper.HexToColor("0x003145"), LCFontSize._24, LCFont.Noa, -1, true, true, false);
		element2D2.InitElement2D(new UnityEngine.Vector2((float)(this.popupWidth / 2), 24f), texture);
		this.textholder.addChild(element2D2);
	}

	private void CreateBackground()
	{
		// Centres the window on screen using integer halves, for example x = Screen.width / 2 -
		// 425.
		ColoredElement2D coloredElement2D = NineSliceHelper.nineSliceWindow(new UnityEngine.Vector2((float)(UnityEngine.Screen.width / 2 - this.popupWidth / 2), (float)(UnityEngine.Screen.height / 2 - this.popupHeight / 2)), this.popupWidth, this.popupHeight, 1f, string.Empty, NineSliceCornerSize.Automatic, false);
		this.addChild(coloredElement2D);
		this.textholder = new Element2D();
		// All report content is placed under textholder, at an inset of (20, 10) inside the
		// window.
		this.textholder.InitElement2D(new UnityEngine.Vector2(20f, 10f), null);
		coloredElement2D.addChild(this.textholder);
		// Being on the popups layer is the condition that OpenWithData and Update both check.
		AMCore.Instance.hudManager.popupsLayer.addChild(this);
	}

	private void UpdateTime()
	{
		// The remaining time is divided by the time scale to get real seconds, and negative values
		// are clamped to 0.
		float num = AMCore.Instance.controllers.airports.GetResumingDisableTime(this.selectedAirport);
		num /= GameTime.TimeScale;
		if (num < 0f)
		{
			num = 0f;
		}
		// NaN or infinite results keep the previous texture, and the texture is rebuilt only when
		// the value changes.
		if (!float.IsNaN(num) && !float.IsInfinity(num) && num != this.oldTimeLeft)
		{
			this.oldTimeLeft = num;
			TimeSpan timeSpan = TimeSpan.FromSeconds((double)num);
			// Shows only minutes and seconds, so hours are dropped: 3725 s shows as "02:05".
			string text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
			UnityEngine.Texture2D texture = GRPCore.Instance.textureUtility.TextToTexture2D(text, ColorHelper.HexToColor("0xe37222"), LCFontSize._24, LCFont.Noa, -1, true, true, false);
			this.timeHolder.InitElement2D(new UnityEngine.Vector2(0f, 30f), texture);
		}
	}

	public override void Update()
	{
		if (AMCore.Instance.hudManager.popupsLayer.contains(this))
		{
			this.UpdateTime();
		}
	}

	/// <summary>
	/// Closes on any tap, whatever the tapped name, and always returns false.
	/// </summary>
	public bool HandleClick(string tappedElementName)
	{
		this.Close();
		return false;
	}

	/// <summary>
	/// Removing all children discards the background too, which is why the next OpenWithData calls
	/// CreateBackground again.
	/// </summary>
	public void Close()
	{
		this.removeAllChildren(false);
		AMCore.Instance.hudManager.popupsLayer.removeChild(this, false);
	}
}
