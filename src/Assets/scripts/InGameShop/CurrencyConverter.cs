/// <summary>
/// Shows a store price (e.g. "€0.89") in the currency of the device's region. No exchange rates are known here, so
/// a price stays in the currency it is given in. Call InitSignMap before converting.
/// </summary>
public class CurrencyConverter
{
	public void InitSignMap()
	{
	}

	public string ConvertPrice(string price)
	{
		return price;
	}
}
