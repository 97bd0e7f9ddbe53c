/*
 * Builds and animates a newspaper popup that reports a hurricane event's outcome. The constructor
 * composes one texture from a background image and three localized text blocks chosen by the
 * event's damage counts and false-alarm flag. It centers that texture on screen inside a container
 * and adds a share button unless the event was a false alarm. Update then spins and grows the
 * container for about one second and leaves it still afterwards.
 */
using System;

public class HurricaneNewsPaper : Element2D
{
	private const string copy_HeadLine_FalseAlarm = "HurrNewsHeadlineFalseAlarm";

	private const string copy_HeadLine_Default = "HurrNewsHeadlineDefault";

	private const string copy_HeadLine_AirportsHit = "HurrNewsHeadlineAirports";

	private const string copy_HeadLine_AirplanesHit = "HurrNewsHeadlineAirplanes";

	private const string copy_HeadLine_BothHit = "HurrNewsHeadlineBoth";

	private const string copy_MainText_FalseAlarm = "HurrNewsMainFalseAlarm";

	private const string copy_MainText_Default = "HurrNewsMainDefault";

	private const string copy_MainText_AirportsHit = "HurrNewsMainAirports";

	private const string copy_MainText_AirplanesHit = "HurrNewsMainAirplanes";

	private const string copy_MainText_BothHit = "HurrNewsMainBoth";

	private const string copy_Report = "HurrNewsReport";

	/// <summary>
	/// Parent of the paper and the share button, so Update can rotate and scale both as one unit.
	/// </summary>
	private Element2D container;

	private UnityEngine.Texture2D paperTexture;

	private UnityEngine.Vector2 cornerPos;

	/// <summary>
	/// Intro time elapsed in seconds, clamped to 1, and also used directly as the scale factor.
	/// </summary>
	private float stateProgression;

	private bool playIntro;

	/// <summary>
	/// Pixel size of the flattened texture, also used to center it on screen.
	/// </summary>
	private int targetWidth = 615;

	private int targetHeight = 400;

	public HurricaneNewsPaper(HurricaneWorldEvent worldEvent)
	{
		this.Init(worldEvent);
		this.playIntro = true;
	}

	private void Init(HurricaneWorldEvent worldEvent)
	{
		// On the first call the texture is still null; on a repeat call the old texture is
		// destroyed before a new one replaces it.
		if (this.paperTexture != null)
		{
			UnityEngine.Object.Destroy(this.paperTexture);
		}
		UnityEngine.Color color = ColorHelper.HexToColor("16263d");
		string reportText = DictionaryDeserializer.GetText("HurrNewsReport", true);
		// Adding the count to an empty string turns it into text, so 3 damaged airports puts "3"
		// in place of the placeholder.
		reportText = reportText.Replace("[AIRPORTS_HIT]", string.Empty + worldEvent.damagedAirportIDs.Count);
		reportText = reportText.Replace("[AIRPLANES_HIT]", string.Empty + worldEvent.damagedAirplaneIDs.Count);
		reportText = reportText.Replace("[AIRPLANES_DIVERTED]", string.Empty + worldEvent.touchedAirplaneIDs.Count);
		string headline = DictionaryDeserializer.GetText("HurrNewsHeadlineDefault", true);
		string mainText = DictionaryDeserializer.GetText("HurrNewsMainDefault", true);
		// The false alarm case is tested before any damage count, and the both-hit case before the
		// single cases; with 2 airports and 1 plane hit, only this order selects the both-hit
		// texts.
		if (worldEvent.isFalseAlarm)
		{
			headline = DictionaryDeserializer.GetText("HurrNewsHeadlineFalseAlarm", true);
			mainText = DictionaryDeserializer.GetText("HurrNewsMainFalseAlarm", true);
		}
		else if (worldEvent.damagedAirportIDs.Count > 0 && worldEvent.damagedAirplaneIDs.Count > 0)
		{
			headline = DictionaryDeserializer.GetText("HurrNewsHeadlineBoth", true);
			mainText = DictionaryDeserializer.GetText("HurrNewsMainBoth", true);
		}
		else if (worldEvent.damagedAirportIDs.Count > 0)
		{
			headline = DictionaryDeserializer.GetText("HurrNewsHeadlineAirports", true);
			mainText = DictionaryDeserializer.GetText("HurrNewsMainAirports", true);
		}
		else if (worldEvent.damagedAirplaneIDs.Count > 0)
		{
			headline = DictionaryDeserializer.GetText("HurrNewsHeadlineAirplanes", true);
			mainText = DictionaryDeserializer.GetText("HurrNewsMainAirplanes", true);
		}
		else
		{
			// With no damage and no false alarm, the default texts stay and a celebration sound
			// plays.
			GRPCore.Instance.simpleAudioManager.Play(AEAudioChannel.worldLayer, "TornadoCelebration", 1f, false, 0f, 1f, false);
		}
		// Positions are pixel offsets within the 615x400 texture, and the last number caps each
		// text block's wrap width.
		FlattenTextureData[] paperTexts = new FlattenTextureData[]
		{
			new FlattenTextureData(0, 0, GRPCore.Instance.textureLoader["Event_Hurricane_Newspaper" + DictionaryDeserializer.GetImageSuffix()], 1f),
			new FlattenTextureData(250, 140, headline, color, LCFont.Verdana, LCFontSize._24, UnityEngine.TextAnchor.UpperLeft, 360, false),
			new FlattenTextureData(250, 180, mainText, color, LCFont.Noa, LCFontSize._20, UnityEngine.TextAnchor.UpperLeft, 330, false),
			new FlattenTextureData(65, 280, reportText, color, LCFont.Noa, LCFontSize._20, UnityEngine.TextAnchor.UpperLeft, 340, false)
		};
		this.paperTexture = GRPCore.Instance.textureUtility.FlattenTexture(this.targetWidth, this.targetHeight, paperTexts, false, false, true);
		UnityEngine.Vector2 screenCenter = new UnityEngine.Vector2((float)(UnityEngine.Screen.width / 2), (float)(UnityEngine.Screen.height / 2));
		this.container = new Element2D();
		this.container.InitElement2D();
		Element2D paperBackground = new Element2D();
		// On a 1920x1080 screen the corner is (960-307, 540-200) = (653, 340); integer division
		// drops the half pixel of 615.
		this.cornerPos = new UnityEngine.Vector2(screenCenter.x - (float)(this.targetWidth / 2), screenCenter.y - (float)(this.targetHeight / 2));
		paperBackground.InitElement2D(this.cornerPos, this.paperTexture);
		paperBackground.nameID = "Newspaper_Background";
		this.container.addChild(paperBackground);
		this.addChild(this.container);
		if (!worldEvent.isFalseAlarm)
		{
			// The button is first anchored at the paper's bottom-right corner; the next two lines
			// move it up by half its height and left by its width plus 25.
			Button button = new Button(DictionaryDeserializer.GetText("ShareHurricaneButton", true), false, new UnityEngine.Vector2(paperBackground.x + paperBackground.maxWidth, paperBackground.y + paperBackground.maxHeight), "Newspaper_Share", -1, 0, false);
			button.y -= button.maxHeight / 2f;
			button.x -= button.maxWidth + 25f;
			this.container.addChild(button);
		}
	}

	private string GetNiceNumber(int number)
	{
		if (number <= 0)
		{
			return DictionaryDeserializer.GetText("ZeroText", true);
		}
		return number.ToString();
	}

	public override void Update()
	{
		base.Update();
		if (!this.playIntro)
		{
			return;
		}
		this.stateProgression += Element2DRenderer.deltaTime;
		if (this.stateProgression > 1f)
		{
			this.stateProgression = 1f;
			this.playIntro = false;
		}
		this.container.scalingPivot = (this.container.rotationPivot = new UnityEngine.Vector2((float)(UnityEngine.Screen.width / 2), (float)(UnityEngine.Screen.height / 2)));
		// Rotation falls from 720 degrees to 0 while scale grows from 0 to 1, both around screen
		// center; after 0.25 seconds the rotation is 540 and the scale is 0.25.
		this.container.rotation = (1f - this.stateProgression) * 720f;
		this.container.scale = new UnityEngine.Vector2(this.stateProgression, this.stateProgression);
	}

	public override void Dispose(bool unloadAllResources = false)
	{
		base.Dispose(unloadAllResources);
	}
}
