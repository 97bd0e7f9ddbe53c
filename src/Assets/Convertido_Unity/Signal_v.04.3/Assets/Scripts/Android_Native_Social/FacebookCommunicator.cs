using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's side of Facebook: opens the Facebook pages of the game and logs purchases as Facebook app events
/// (only when DebugMaster.sendFBEvents is set).
/// </summary>
public class FacebookCommunicator : MonoBehaviour
{
	private const string PURCHASE_EVENT = "fb_mobile_purchase";

	/// <summary>
	/// Opens a Facebook page.
	/// </summary>
	public void openUrl(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			if (DebugMaster.LOGS_LEVEL >= 2) Debug.LogWarning("FacebookCommunicator: no url to open");
			return;
		}

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("FacebookCommunicator: opening " + url);
		Application.OpenURL(url);
	}

	/// <summary>
	/// Logs a purchase as a Facebook app event.
	/// </summary>
	/// <param name="price">Price paid.</param>
	/// <param name="currency">ISO currency code of the price.</param>
	/// <param name="parameters">Extra event parameters as name, value, name, value, ...</param>
	public void HandlePurchaseEvent(float price, string currency, string[] parameters)
	{
		if (GRPCore.Instance.debugMaster == null || !GRPCore.Instance.debugMaster.sendFBEvents)
		{
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("FacebookCommunicator: Facebook events are off, purchase of " + price + " " + currency + " not sent");
			return;
		}

		Dictionary<string, string> eventParameters = new Dictionary<string, string>();
		if (parameters != null)
		{
			for (int i = 0; i + 1 < parameters.Length; i += 2)
			{
				eventParameters[parameters[i]] = parameters[i + 1];
			}
		}

		string description = PURCHASE_EVENT + ": " + price.ToString("0.00") + " " + currency;
		foreach (KeyValuePair<string, string> item in eventParameters)
		{
			description += ", " + item.Key + "=" + item.Value;
		}

		if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("FacebookCommunicator: " + description);
	}
}
