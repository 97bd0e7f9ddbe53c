/*
 * Builds and runs the in-game pause menu: a full-screen background with a title, a close control,
 * a login avatar, a cascading column of menu buttons and one content tab at a time. Expand(true)
 * calls CreatePanel, which builds the background and buttons and opens the requested tab.
 * Expand(false) tears all of it down through DeletePanel. Update fades the buttons in after
 * opening, and handleClick maps a clicked element's nameID to its action, passing any unknown name
 * to the open tab. The Gigya login/logout subscription exists only between CreatePanel and
 * DeletePanel, so the avatar is rebuilt whenever the login state changes while the menu is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsPanel : Element2D
{
	public bool isExpanded;

	private ColoredElement2D pausedBackground;

	/// <summary>
	/// Filled by CreateButtons and emptied by DeletePanel; its order is the cascade order used by
	/// Expand and handleTransition.
	/// </summary>
	private List<Button> buttons;

	private List<string> buttonLabels;

	private List<string> buttonIds;

	/// <summary>
	/// Button ids left out when the column is built; Refresh adds "SP_Switch" here.
	/// </summary>
	private List<string> exceptionList;

	private List<SettingsPanelTab> tabs;

	private SettingsPanelTab opendTab;

	private bool isBusy;

	/// <summary>
	/// Alpha each button gains per second during the opening cascade.
	/// </summary>
	private float cascadingButtonsSpeed;

	/// <summary>
	/// Vertical distance in pixels between consecutive buttons.
	/// </summary>
	private int labelMarginY;

	private Material maskMaterial;

	private Element2D loginContainer;

	public SettingsPanel()
	{
		this.buttons = new List<Button>();
		// Labels are matched to buttonIds by index, so both lists must keep the same order and
		// length (seven each here).
		List<string> list = new List<string>();
		list.Add(DictionaryDeserializer.GetText("Timeline", true));
		list.Add(DictionaryDeserializer.GetText("Userguide", true));
		list.Add(DictionaryDeserializer.GetText("Questions", true));
		list.Add(DictionaryDeserializer.GetText("SwitchMode", true));
		list.Add(DictionaryDeserializer.GetText("Settings", true));
		list.Add(DictionaryDeserializer.GetText("Save", true));
		list.Add(DictionaryDeserializer.GetText("SaveAndExitButton", true));
		this.buttonLabels = list;
		List<string> list2 = new List<string>();
		list2.Add("SP_time");
		list2.Add("SP_help");
		list2.Add("SP_fb");
		list2.Add("SP_Switch");
		list2.Add("SP_setting");
		list2.Add("SP_save");
		list2.Add("SP_menu");
		this.buttonIds = list2;
		this.exceptionList = new List<string>();
		this.tabs = new List<SettingsPanelTab>();
		this.cascadingButtonsSpeed = 8.5f;
		this.labelMarginY = 50;
		base.InitElement2D(Vector2.zero, null);
		// OpenTab looks tabs up by their Indetifier; the second tab is only added when the
		// dictionary language is "Chinese".
		this.tabs.Add(new SettingsTab());
		if (DictionaryDeserializer.dictionary.Language == "Chinese")
		{
			this.tabs.Add(new ChineseFindUsTab());
		}
		this.maskMaterial = Resources.Load<Material>("Materials/GuiLoginMaskMenu");
	}

	private void CreatePanel(string openWithTabOpen = "SP_setting")
	{
		// Paired with the unsubscribe in DeletePanel, so login or logout results only rebuild the
		// avatar while the panel exists.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse += new GigyaGeneralEventHandler(this.OnGigyaResponse);
		this.CreateBackground();
		this.CreateButtons(this.buttonLabels, this.buttonIds, this.exceptionList, openWithTabOpen);
		this.OpenTab(openWithTabOpen);
		Element2D element2D = new Element2D();
		// Places the timeline advisor texture in the bottom-right corner by subtracting its size
		// from the screen size.
		element2D.InitElement2D(new Vector2((float)Screen.width - (float)AMCore.Instance.libraries.airportGUI.timelineAdvisor.width, (float)Screen.height - (float)AMCore.Instance.libraries.airportGUI.timelineAdvisor.height), AMCore.Instance.libraries.airportGUI.timelineAdvisor);
		this.pausedBackground.addChild(element2D);
	}

	private void CreateBackground()
	{
		this.pausedBackground = new ColoredElement2D();
		this.pausedBackground.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["White_2X2"]);
		// The background and its clickable area cover the whole screen, so clicks behind the menu
		// land on "SP_bkg".
		this.pausedBackground.width = (float)Screen.width;
		this.pausedBackground.height = (float)Screen.height;
		this.pausedBackground.color = ColorHelper.HexToColor("0x00a1de");
		this.pausedBackground.nameID = "SP_bkg";
		this.pausedBackground.clickableArea = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
		this.addChild(this.pausedBackground);
		Texture2D content = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Settings", true), Color.white, LCFontSize._40, LCFont.Noa, -1, true, true, false);
		Element2D element2D = new Element2D();
		element2D.InitElement2D(new Vector2(200f, 40f), content);
		this.pausedBackground.addChild(element2D);
		Element2D element2D2 = new Element2D();
		// The close icon sits 10 pixels in from the top-right corner.
		element2D2.InitElement2D(new Vector2((float)(Screen.width - AMCore.Instance.libraries.airportGUI.timelineItemClose.width - 10), 10f), AMCore.Instance.libraries.airportGUI.timelineItemClose);
		Element2D element2D3 = new Element2D();
		int b;
		int c;
		Texture2D content2 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Close", true), out b, out c, ColorHelper.HexToColor("FFFFFF"), LCFontSize._32, LCFont.Noa, -1, true, true, false);
		// The "Close" text ends 10 pixels left of the icon (b is the rendered text width) and is
		// vertically centered on the icon.
		element2D3.InitElement2D(new Vector2(element2D2.x - (float)b - 10f, element2D2.y + element2D2.height / 2f - (float)(content2.height / 2)), content2);
		// Icon and text share "SP_back", so clicking either one closes the menu through
		// handleClick.
		element2D2.nameID = (element2D3.nameID = "SP_back");
		this.addChild(element2D3);
		this.addChild(element2D2);
		// Makes the icon's hit box larger than its texture, reaching 100 pixels left of and above
		// its corner.
		element2D2.clickableArea = new Rect(-100f, -100f, 300f, 170f);
		this.CreateLoginButton();
	}

	private void CreateLoginButton()
	{
		// Runs again after each login or logout, so the previous container is detached and emptied
		// before a new one is built.
		if (this.loginContainer != null)
		{
			base.removeChild(this.loginContainer, false);
			this.loginContainer.removeAllChildren(false);
		}
		this.loginContainer = new Element2D();
		this.loginContainer.InitElement2D(new Vector2(20f, 20f), null);
		this.loginContainer.nameID = "SP_login";
		Gigya gigya = GRPCore.Instance.socialNetworkingManager.gigya;
		Texture2D texture2D = GRPCore.Instance.textureLoader["Ava_inlog"];
		Element2D element2D = new Element2D();
		element2D.InitElement2D(new Vector2(5f, 5f), texture2D);
		// The avatar is drawn at 70x70 with a matching hit box and is masked by the material
		// loaded in the constructor.
		element2D.width = (element2D.height = (element2D.clickableArea.width = (element2D.clickableArea.height = 70f)));
		// Every child shares "SP_login", so a click on any part reaches the login branch of
		// handleClick.
		element2D.nameID = this.loginContainer.nameID;
		element2D.material = this.maskMaterial;
		this.loginContainer.addChild(element2D);
		if (gigya.isLoggedIn)
		{
			// The Facebook label is the fallback for any provider not matched below.
			Texture2D content = GRPCore.Instance.textureLoader["social_label_facebook"];
			if (gigya.loginProvider == loginPlatform.GooglePlus)
			{
				content = GRPCore.Instance.textureLoader["social_label_google"];
			}
			else if (gigya.loginProvider == loginPlatform.Twitter)
			{
				content = GRPCore.Instance.textureLoader["social_label_twitter"];
			}
			else if (gigya.loginProvider == loginPlatform.RenRen)
			{
				content = GRPCore.Instance.textureLoader["social_label_renren"];
			}
			else if (gigya.loginProvider == loginPlatform.QQ)
			{
				content = GRPCore.Instance.textureLoader["social_label_qq"];
			}
			else if (gigya.loginProvider == loginPlatform.Sina)
			{
				content = GRPCore.Instance.textureLoader["social_label_sina"];
			}
			Element2D element2D2 = new Element2D();
			element2D2.InitElement2D(new Vector2(0f, 0f), content);
			this.loginContainer.addChild(element2D2);
			element2D2.nameID = this.loginContainer.nameID;
			// When logged in, the placeholder avatar texture is replaced by the profile picture.
			element2D.texture = gigya.profilePicture;
		}
		this.addChild(this.loginContainer);
	}

	private void CreateButtons(List<string> buttonLabels, List<string> buttonIds, List<string> exceptions, string openWithTabOpen = "SP_setting")
	{
		// The column starts at (20, 130) and moves down labelMarginY for each button actually
		// created. Skipped ids leave no gap: with "SP_Switch" excluded, "SP_setting" sits at y 280
		// instead of 330.
		int x = 20;
		int num = 130;
		for (int i = 0; i < buttonLabels.Count; i++)
		{
			string text = string.Empty;
			// A label without a matching id gets an empty id.
			if (buttonIds.Count > i)
			{
				text = buttonIds[i];
			}
			if (!exceptions.Contains(text))
			{
				bool movable = true;
				// The button for the tab being opened is created not movable.
				if (text == openWithTabOpen)
				{
					movable = false;
				}
				Button button = new Button(buttonLabels[i], movable, new Vector2((float)x, (float)num), text, 100, 0, false);
				this.buttons.Add(button);
				this.pausedBackground.addChild(button);
				num += this.labelMarginY;
			}
		}
	}

	private void OpenTab(string openWithTabOpen)
	{
		// Only one tab is shown at a time, so the current one is removed before the next is looked
		// up.
		if (this.opendTab != null)
		{
			this.opendTab.DeleteTab();
		}
		SettingsPanelTab settingsPanelTab = this.tabs.Find((SettingsPanelTab item) => item.Indetifier == openWithTabOpen);
		// If no tab matches the identifier, no new tab is shown.
		if (settingsPanelTab == null)
		{
			return;
		}
		settingsPanelTab.CreateTab(this.pausedBackground);
		this.opendTab = settingsPanelTab;
	}

	private void DeletePanel()
	{
		// Removing a newly built delegate works because delegates compare equal by target and
		// method.
		GRPCore.Instance.socialNetworkingManager.gigya.generalResponse -= new GigyaGeneralEventHandler(this.OnGigyaResponse);
		this.loginContainer = null;
		this.buttons.Clear();
		// Removes the background and everything built on it; the panel itself stays and is rebuilt
		// by the next Expand(true).
		this.removeAllChildren(false);
	}

	public override void Update()
	{
		this.handleTransition();
	}

	private void OnGigyaResponse(GigyaEventTypes type, string status, object result)
	{
		// Only successful login or logout results count; the avatar and provider label are rebuilt
		// to show the new state.
		if (type == GigyaEventTypes.Login || type == GigyaEventTypes.Logout)
		{
			if (status == Gigya.SUCCES_STATUS)
			{
				this.CreateLoginButton();
			}
		}
	}

	public void Expand(bool val, string openWithTabOpen = "SP_setting")
	{
		// Requests made during a layer transition are dropped, and no state changes.
		if (AMCore.Instance.gameLayerManager.transitionBusy)
		{
			return;
		}
		bool wasExpanded = this.isExpanded;
		this.isExpanded = val;
		// Runs before CreatePanel so the free-to-play exception is in place when the buttons are
		// built.
		this.Refresh();
		AMCore.Instance.hudManager.showArrow(!val);
		if (val)
		{
			this.CreatePanel(openWithTabOpen);
			AMCore.Instance.hudManager.inventoryBar.Close();
			GRPCore.Instance.simpleAudioManager.Play(4, "PauzeButton", 0.3f, false, 0f, 1f, false);
			for (int i = 0; i < this.buttons.Count; i++)
			{
				// Staggers the starting alpha from 0 for the first button down to -1 for the last;
				// with seven buttons the fourth starts at -0.5. handleTransition raises them all
				// at the same rate, so lower buttons appear later.
				float num = (float)i / (float)(this.buttons.Count - 1);
				this.buttons[i].alpha = -num;
			}
			this.isBusy = true;
			AnalyticsBinding.doPageVisit("/Game/Menu");
		}
		else
		{
			this.DeletePanel();
			GRPCore.Instance.simpleAudioManager.Play(4, "PauzeButton", 0.3f, false, 0f, 1f, false);
			// ReturnedToGame is reported only when an open menu is actually closed.
			if (wasExpanded)
			{
				AMCore.Instance.gameLayerManager.ReturnedToGame();
			}
		}
	}

	public void handleTransition()
	{
		if (!this.isBusy)
		{
			return;
		}
		if (!this.isExpanded)
		{
			return;
		}
		// flag is checked before this frame's increase, so the cascade ends one frame after every
		// button has reached 1, and then all are set to exactly 1.
		bool flag = true;
		// At 8.5 per second the first button goes from 0 to 1 in about 0.12 s, and the last goes
		// from -1 in about 0.24 s.
		float num = Time.deltaTime * this.cascadingButtonsSpeed;
		for (int i = 0; i < this.buttons.Count; i++)
		{
			if (this.buttons[i].alpha < 1f)
			{
				flag = false;
			}
			// While freeToPlay is set, a button named "SP_Switch" is not advanced.
			if (!AMCore.Instance.objectiveManager.freeToPlay || !(this.buttons[i].nameID == "SP_Switch"))
			{
				this.buttons[i].alpha += num;
				Mathf.Clamp(this.buttons[i].alpha, -10f, 1f);
			}
		}
		if (flag)
		{
			this.isBusy = false;
			for (int j = 0; j < this.buttons.Count; j++)
			{
				this.buttons[j].alpha = 1f;
			}
		}
	}

	public void Refresh()
	{
		if (AMCore.Instance.objectiveManager.freeToPlay)
		{
			// Ids added here are skipped by CreateButtons the next time the panel is built.
			this.exceptionList.Add("SP_Switch");
		}
	}

	/// <summary>
	/// Returns true when the click was consumed. "SP_back" and "SP_login" return false, and
	/// unrecognized names go to the open tab's HandleTab.
	/// </summary>
	public bool handleClick(string elementName)
	{
		bool result = false;
		bool flag = DictionaryDeserializer.dictionary.Language == "Chinese";
		if (elementName == "SP_cog")
		{
			this.ColorSelected(elementName);
			if (this.isExpanded)
			{
				GameTime.Resume();
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu", "Close", 0L);
			}
			else
			{
				GameTime.Pause();
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu", "Open", 0L);
			}
			this.Expand(!this.isExpanded, "SP_setting");
			result = true;
		}
		else if (elementName == "SP_menu")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Save & Exit", "Menu", 0L);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Save & Exit", null, 0L);
			this.ColorSelected(elementName);
			this.Expand(false, "SP_setting");
			GRPCore.Instance.sceneTransitionManager.GotoMainMenu(true);
			result = true;
		}
		else if (elementName == "SP_save")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Save", "Menu", 0L);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Save", null, 0L);
			this.ColorSelected(elementName);
			this.Expand(false, "SP_setting");
			GRPCore.Instance.saveGameManager.startSaveGame();
			result = true;
		}
		else if (elementName == "SP_help")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Userguide", null, 0L);
			this.ColorSelected(elementName);
			this.Expand(false, "SP_setting");
			this.Refresh();
			GameTime.Pause();
			AMCore.Instance.hudManager.helpScreen.Show(true);
			result = true;
		}
		else if (elementName == "SP_stats")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Statistics", null, 0L);
			GRPCore.Instance.simpleAudioManager.Play(4, "PlayButton", 0.3f, false, 0f, 1f, false);
			GameTime.Resume();
			this.Expand(false, "SP_setting");
			AMCore.Instance.hudManager.storePopup.Close();
			AMCore.Instance.hudManager.inventoryBar.Close();
			AMCore.Instance.hudManager.statsWindow.Open(StatsTab.airport);
			AMCore.Instance.hudManager.cardManager.removeAllCards();
			result = true;
		}
		else if (elementName == "SP_time")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Timeline", null, 0L);
			AnalyticsBinding.doEvent(AnalyticsEventTypes.PlayerAction, "Open timeline", "Menu", 0L);
			this.ColorSelected(elementName);
			AMCore.Instance.hudManager.switchToTimeline();
			result = true;
		}
		else if (elementName == "SP_fb")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Questions", null, 0L);
			this.ColorSelected(elementName);
			// Outside the Chinese language the game is auto-saved and paused before the Facebook
			// page opens; in Chinese the in-panel tab for "SP_fb" is opened instead.
			if (!flag)
			{
				GRPCore.Instance.saveGameManager.SaveGameToStorage(SaveGameManager.SavePackageKey_Resume, "Auto");
				GameTime.Pause();
				GRPCore.Instance.socialNetworkingManager.facebookUrlOpener.openUrl("https://www.facebook.com/" + GRPCore.Instance.debugMaster.facebookURLId);
			}
			else
			{
				this.OpenTab("SP_fb");
			}
			result = true;
		}
		else if (elementName == "SP_setting")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Settings", null, 0L);
			this.ColorSelected(elementName);
			this.OpenTab("SP_setting");
			result = true;
		}
		else if (elementName == "SP_Switch")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Menu - Gamemode switch", null, 0L);
			this.ColorSelected(elementName);
			this.Expand(false, "SP_setting");
			GameTime.Resume();
			AMCore.Instance.hudManager.createSwitchPopup();
			result = true;
		}
		else if (elementName == "SP_back")
		{
			AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Close", "Gamemenu", 0L);
			GameTime.Resume();
			this.Expand(false, "SP_setting");
		}
		else if (elementName == "SP_login")
		{
			Gigya gigya = GRPCore.Instance.socialNetworkingManager.gigya;
			// Confirming logout subscribes logoutChoice to the static choice event, and
			// logoutChoice removes it again.
			if (gigya.isLoggedIn)
			{
				AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Logout", "Gamemenu", 0L);
				AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("LogoutChoiceMsg", true), DictionaryDeserializer.GetText("Yes", true), DictionaryDeserializer.GetText("No", true), null, null, true, false, false);
				ChoiceWindow.OnChoiceMade += new ChoiceEvent(this.logoutChoice);
			}
		}
		else if (this.opendTab != null)
		{
			return this.opendTab.HandleTab(elementName);
		}
		return result;
	}

	private void logoutChoice(int choice)
	{
		// Choice 1 sends the logout request and choice 2 only closes the window; both unsubscribe.
		// Any other value keeps the handler subscribed.
		if (choice == 1)
		{
			GRPCore.Instance.socialNetworkingManager.gigya.sendGigyaEvent(GigyaEventTypes.Logout, false, 60f, new string[0]);
			AMCore.Instance.hudManager.choiceWindow.close();
			ChoiceWindow.OnChoiceMade -= new ChoiceEvent(this.logoutChoice);
		}
		else if (choice == 2)
		{
			AMCore.Instance.hudManager.choiceWindow.close();
			ChoiceWindow.OnChoiceMade -= new ChoiceEvent(this.logoutChoice);
		}
	}

	private void ColorSelected(string elementName)
	{
		// The button whose nameID matches gets selected set to false, and every other button gets
		// true.
		for (int i = 0; i < this.buttons.Count; i++)
		{
			Button button = this.buttons[i];
			if (button.nameID == elementName)
			{
				button.selected = false;
			}
			else
			{
				button.selected = true;
			}
		}
	}
}
