using System.Collections.Generic;
using UnityEngine;

public class ChineseFindUsTab : SettingsPanelTab
{
	private List<string> SettingsOptions;

	private List<string> SettingsIdentifiers;

	public ChineseFindUsTab()
	{
		List<string> list = new List<string>();
		list.Add(DictionaryDeserializer.GetText("AutoSave"));
		list.Add(DictionaryDeserializer.GetText("Sound"));
		SettingsOptions = list;
		list = new List<string>();
		list.Add(Settings.AutoSaveKey);
		list.Add(Settings.SoundKey);
		SettingsIdentifiers = list;
		base.Indetifier = "SP_fb";
	}

	public override void CreateTab(Element2D parent)
	{
		base.CreateTab(parent);
		if (DictionaryDeserializer.dictionary.Language == "Chinese")
		{
			Texture2D texture2D = GRPCore.Instance.textureLoader["weibo_logo"];
			Element2D element2D = new Element2D();
			element2D.InitElement2D(new Vector2(50f, 50f), texture2D);
			element2D.nameID = "weibo_logo_settings";
			background.addChild(element2D);
			Texture2D texture2D2 = GRPCore.Instance.textureLoader["wechat_qr"];
			Element2D element2D2 = new Element2D();
			element2D2.InitElement2D(new Vector2(50f, 50 + texture2D.height + 10), texture2D2);
			element2D2.nameID = "wechat_logo_settings";
			background.addChild(element2D2);
		}
		else if (DebugMaster.LOGS_LEVEL >= 2)
		{
			Debug.LogWarning("You are trying to create the chinese find us on... but your language is not chinese...");
		}
	}

	public override bool HandleTab(string elementName)
	{
		if (elementName == "weibo_logo_settings")
		{
			playButtonClicked();
			if (!InternetConnectivityChecker.InternetReachable)
			{
				if (AMCore.Instance.hudManager.choiceWindow != null)
				{
					AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true, false, false);
				}
			}
			else
			{
				if (DebugMaster.LOGS_LEVEL >= 2)
				{
					Debug.LogWarning("[IMPORTANT!] REPLACE WITH THE WEIBO OFFICIAL CONTOSO AE SITE!");
				}
				Application.OpenURL("http://weibo.com/exampleairline");
			}
			return true;
		}
		if (elementName == "wechat_logo_settings")
		{
			playButtonClicked();
			if (!InternetConnectivityChecker.InternetReachable)
			{
				if (AMCore.Instance.hudManager.choiceWindow != null)
				{
					AMCore.Instance.hudManager.choiceWindow.createChoice(DictionaryDeserializer.GetText("NotConnectedMainMenu"), DictionaryDeserializer.GetText("Ok"), null, null, null, true, false, false);
				}
			}
			else
			{
				QRDownloadBinding.DownloadQR();
			}
			return true;
		}
		return base.HandleTab(elementName);
	}

	public override void DeleteTab()
	{
		base.DeleteTab();
	}

	public void playButtonClicked()
	{
		GRPCore.Instance.simpleAudioManager.Play(1, "GenericButton", 1f, false, 0f, 1f, false);
	}
}
