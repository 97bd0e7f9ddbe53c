/*
 * Adds a contact section to a settings tab, only when the dictionary language is Chinese: a logo
 * image and, below it, a QR image on the tab background. A click on either element plays a button
 * sound and then does one of two things: it shows a not-connected notice when the internet is
 * unreachable, or it opens a web page (logo) or starts the QR download (QR). Element names that
 * match neither are passed to the base tab handler.
 */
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
		// In any other language no child elements are added, so HandleTab has nothing here to
		// match.
		if (DictionaryDeserializer.dictionary.Language == "Chinese")
		{
			Texture2D weiboLogo = GRPCore.Instance.textureLoader["weibo_logo"];
			Element2D weiboLogoElement = new Element2D();
			weiboLogoElement.InitElement2D(new Vector2(50f, 50f), weiboLogo);
			weiboLogoElement.nameID = "weibo_logo_settings";
			background.addChild(weiboLogoElement);
			Texture2D wechatQr = GRPCore.Instance.textureLoader["wechat_qr"];
			Element2D wechatQrElement = new Element2D();
			// The QR image is placed 10 px below the logo: y = 50 + logo height + 10, so a 64 px
			// logo puts it at y = 124.
			wechatQrElement.InitElement2D(new Vector2(50f, 50 + weiboLogo.height + 10), wechatQr);
			wechatQrElement.nameID = "wechat_logo_settings";
			background.addChild(wechatQrElement);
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
			// When offline and no choice window exists, the click is still consumed and nothing is
			// shown.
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
			// Returning true tells the caller the click was handled.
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
		// Names not handled here fall through to the base tab.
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
