using System;

/// <summary>
/// The price tier of an in-app purchase, by local store id, for the purchase analytics
/// (index in AnalyticsBinding.AnalyticsPricingInEuros / AnalyticsProceedsInEuros).
/// </summary>
[Serializable]
public class StoreItemAnalyticsPricing
{
	public string localId;
	public int priceTier;
}
