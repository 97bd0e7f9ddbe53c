/*
 * Builds a settings page with one row per on/off option: a label, an Enable and a Disable
 * checkbox, and a check mark over the current choice. Each checkbox and the mark are children of
 * the background and are named from the option's settings key. HandleTab sends a click on a box
 * name on to store the new bool and move the mark onto that box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsTab : SettingsPanelTab
{
	/// <summary>
	/// These are parallel lists: display text i belongs to settings key i.
	/// </summary>
	private List<string> SettingsOptions;

	private List<string> SettingsIdentifiers;

	public SettingsTab()
	{
		List<string> list = new List<string>();
		list.Add(DictionaryDeserializer.GetText("AutoSave", true));
		list.Add(DictionaryDeserializer.GetText("Sound", true));
		this.SettingsOptions = list;
		List<string> list2 = new List<string>();
		list2.Add(Settings.AutoSaveKey);
		list2.Add(Settings.SoundKey);
		this.SettingsIdentifiers = list2;
		this.Indetifier = "SP_setting";
	}

	public override void CreateTab(Element2D parent)
	{
		base.CreateTab(parent);
		this.AddTextsAndCheckBoxes();
	}

	private void AddTextsAndCheckBoxes()
	{
		Element2D element2D = new Element2D();
		this.background.addChild(element2D);
		List<FlattenTextureData> list = new List<FlattenTextureData>();
		// num is the row's y, 20 for the first row and then 60 lower for each row after it; num2,
		// num3 and num4 are the x positions of the label, Enable and Disable columns.
		int num = 20;
		int num2 = 20;
		int num3 = 300;
		int num4 = 450;
		Texture2D texture2D = GRPCore.Instance.textureLoader["menu_check_box"];
		for (int i = 0; i < this.SettingsOptions.Count; i++)
		{
			list.Add(new FlattenTextureData(num2, num, this.SettingsOptions[i], Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1, false));
			list.Add(new FlattenTextureData(num3, num, DictionaryDeserializer.GetText("Enable", true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1, false));
			list.Add(new FlattenTextureData(num4, num, DictionaryDeserializer.GetText("Disable", true), Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1, false));
			string text = this.SettingsIdentifiers[i];
			Element2D element2D2 = new Element2D();
			// The box sits left of its column's text by its own texture width, and 5 above the
			// row's y.
			element2D2.InitElement2D(new Vector2((float)(num3 - texture2D.width), (float)(num - 5)), texture2D);
			element2D2.clickableArea = new Rect(0f, 0f, 100f, 30f);
			element2D2.nameID = text + "_Enable";
			element2D2.EnlargeClickableArea(15, 30);
			this.background.addChild(element2D2);
			Element2D element2D3 = new Element2D();
			element2D3.InitElement2D(new Vector2((float)(num4 - texture2D.width), (float)(num - 5)), texture2D);
			element2D3.clickableArea = new Rect(0f, 0f, 100f, 30f);
			element2D3.nameID = text + "_Disable";
			element2D3.EnlargeClickableArea(15, 30);
			this.background.addChild(element2D3);
			Element2D element2D4 = new Element2D();
			element2D4.InitElement2D(new Vector2(element2D2.x, element2D2.y), GRPCore.Instance.textureLoader["menu_check_sign"]);
			element2D4.nameID = text + "_Checker";
			this.background.addChild(element2D4);
			// The mark starts on the Enable box and moves to the Disable box when the stored value
			// is false.
			bool boolValue = Settings.GetBoolValue(text);
			if (!boolValue)
			{
				element2D4.x = element2D3.x;
			}
			num += 60;
		}
		Texture2D content = GRPCore.Instance.textureUtility.FlattenTexture(600, 400, list.ToArray(), true, false, true);
		element2D.InitElement2D(Vector2.zero, content);
	}

	public override bool HandleTab(string elementName)
	{
		this.doAnalytics(elementName);
		// Returns true when a checkbox was handled; any other name, such as the mark's, falls to
		// the base and returns false.
		if (elementName.Contains("_Enable"))
		{
			this.HandleCheckBoxTab(true, elementName);
			return true;
		}
		if (elementName.Contains("_Disable"))
		{
			this.HandleCheckBoxTab(false, elementName);
			return true;
		}
		return base.HandleTab(elementName);
	}

	private void doAnalytics(string elementName)
	{
		for (int i = 0; i < this.SettingsOptions.Count; i++)
		{
			// Matches by display text with spaces removed, and logs an event labelled Enable or
			// Disable for each option it finds.
			if (elementName.Contains(this.SettingsOptions[i].Replace(" ", string.Empty)))
			{
				if (elementName.Contains("_Enable"))
				{
					AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Settings - " + this.SettingsOptions[i], "Enable", 0L);
				}
				else if (elementName.Contains("_Disable"))
				{
					AnalyticsBinding.doEvent(AnalyticsEventTypes.ButtonTap, "Settings - " + this.SettingsOptions[i], "Disable", 0L);
				}
			}
		}
	}

	private void HandleCheckBoxTab(bool enable, string name)
	{
		// The key is the text before the first underscore, so this relies on settings keys that
		// contain none.
		string idenifier = name.Split(new char[]
		{
			'_'
		})[0];
		// The value is stored even when the box or the mark is not found; the sound and the move
		// of the mark need both.
		Settings.SetData<bool>(idenifier, enable);
		Element2D element2D = this.background.children.Find((Element2D item) => item.nameID == name);
		Element2D element2D2 = this.background.children.Find((Element2D item) => item.nameID == idenifier + "_Checker");
		if (element2D != null && element2D2 != null)
		{
			GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton", 1f, false, 0f, 1f, true);
			element2D2.x = element2D.x;
		}
	}

	public override void DeleteTab()
	{
		base.DeleteTab();
	}
}
