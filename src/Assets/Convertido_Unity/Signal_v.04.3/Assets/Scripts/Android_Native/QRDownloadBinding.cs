/*
 * Bridges QR-code downloading to the native Android layer and reports progress in a choice window.
 * DownloadQR takes the HUD's choice window when a HUD manager exists, otherwise the main menu's,
 * shows a waiting message there and starts the native download. DownloadResult later closes that
 * window and shows a success or error message with an Ok button. The static window field carries
 * the window from one call to the other, and Init clears it.
 */
using System;
using UnityEngine;
public class QRDownloadBinding
{
	/// <summary>
	/// Set by DownloadQR and DownloadResult, cleared by Init.
	/// </summary>
	private static ChoiceWindow window;

	public QRDownloadBinding()
	{
	}

	public static void Init()
	{
		QRDownloadBinding.window = null;
		try
		{
			AndroidBinding._initQRBinding();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
		}
	}

	public static void DownloadQR()
	{
		try
		{
			if (AMCore.Instance.hudManager != null)
			{
				QRDownloadBinding.window = AMCore.Instance.hudManager.choiceWindow;
			}
			else
			{
				QRDownloadBinding.window = GRPCore.Instance.mainMenu.choiceWindow;
			}
			if (QRDownloadBinding.window != null)
			{
				QRDownloadBinding.window.createChoice(DictionaryDeserializer.GetText("DownloadQRCodeMessage", true), null, null, null, null, true, false, false);
			}
			// Runs after the message is shown, so the window is already open when the native
			// download starts.
			AndroidBinding._downloadQR();
		}
		catch (Exception ex)
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError(ex.Message + ex.StackTrace);
			}
			if (QRDownloadBinding.window != null)
			{
				// Closes the waiting message on failure so it does not stay on screen.
				QRDownloadBinding.window.close();
			}
		}
	}

	public static void DownloadResult(string result)
	{
		if (QRDownloadBinding.window != null)
		{
			QRDownloadBinding.window.close();
			if (AMCore.Instance.hudManager != null)
			{
				QRDownloadBinding.window = AMCore.Instance.hudManager.choiceWindow;
			}
			else
			{
				QRDownloadBinding.window = GRPCore.Instance.mainMenu.choiceWindow;
			}
		}
		if (result.Equals("success"))
		{
			QRDownloadBinding.window.createChoice(DictionaryDeserializer.GetText("DownloadQRCodeSuccess", true), DictionaryDeserializer.GetText("Ok", true), null, null, null, true, false, false);
		}
		else
		{
			if (DebugMaster.LOGS_LEVEL >= 1)
			{
				Debug.LogError("Not able to download QR code");
			}
			QRDownloadBinding.window.createChoice(DictionaryDeserializer.GetText("DownloadQRCodeError", true), DictionaryDeserializer.GetText("Ok", true), null, null, null, true, false, false);
		}
	}
}
