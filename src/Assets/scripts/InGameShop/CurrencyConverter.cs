using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Converts a store price string (e.g. "€0.89", "0,89 €") into the currency of the device's region, with fixed
/// exchange rates. Call InitSignMap before converting.
/// </summary>
public class CurrencyConverter
{
	private class CurrencyInfo
	{
		public string code;
		public string sign;
		public float perEuro;
		public int decimals;

		public CurrencyInfo(string code, string sign, float perEuro, int decimals)
		{
			this.code = code;
			this.sign = sign;
			this.perEuro = perEuro;
			this.decimals = decimals;
		}
	}

	//ISO code of the currency of the device's region, which prices are converted to
	private string targetCurrency;

	private Dictionary<string, CurrencyInfo> currenciesByCode;
	private Dictionary<string, CurrencyInfo> currenciesBySign;

	public CurrencyConverter()
	{
		try
		{
			targetCurrency = RegionInfo.CurrentRegion.ISOCurrencySymbol;
		}
		catch (System.Exception)
		{
			targetCurrency = "EUR";
		}
	}

	/// <summary>
	/// Sets up the known currencies: their signs and their (approximate) rates to the euro.
	/// </summary>
	public void InitSignMap()
	{
		currenciesByCode = new Dictionary<string, CurrencyInfo>();
		currenciesBySign = new Dictionary<string, CurrencyInfo>();

		AddCurrency(new CurrencyInfo("EUR", "€", 1f, 2));
		AddCurrency(new CurrencyInfo("USD", "$", 1.1f, 2));
		AddCurrency(new CurrencyInfo("GBP", "£", 0.72f, 2));
		AddCurrency(new CurrencyInfo("JPY", "¥", 133f, 0));
		AddCurrency(new CurrencyInfo("CNY", "CN¥", 6.9f, 2));
		AddCurrency(new CurrencyInfo("KRW", "₩", 1250f, 0));
		AddCurrency(new CurrencyInfo("INR", "₹", 70f, 2));
		AddCurrency(new CurrencyInfo("RUB", "₽", 65f, 2));
		AddCurrency(new CurrencyInfo("BRL", "R$", 3.6f, 2));
		AddCurrency(new CurrencyInfo("CHF", "CHF", 1.05f, 2));
		AddCurrency(new CurrencyInfo("AUD", "A$", 1.5f, 2));
		AddCurrency(new CurrencyInfo("CAD", "CA$", 1.4f, 2));
	}

	private void AddCurrency(CurrencyInfo info)
	{
		currenciesByCode[info.code] = info;
		currenciesBySign[info.sign] = info;
		currenciesBySign[info.code] = info;
	}

	/// <summary>
	/// Converts a price into the target currency.
	/// </summary>
	/// <returns>The converted price with its currency sign, or the price as given when its currency, its amount
	/// or the target currency is not known.</returns>
	public string ConvertPrice(string price)
	{
		if (currenciesBySign == null)
		{
			InitSignMap();
		}

		if (string.IsNullOrEmpty(price))
		{
			return price;
		}

		string trimmed = price.Trim();

		//split the amount from the currency sign, which may be in front or behind
		int start = 0;
		while (start < trimmed.Length && !char.IsDigit(trimmed[start]))
		{
			start++;
		}
		int end = trimmed.Length;
		while (end > start && !char.IsDigit(trimmed[end - 1]))
		{
			end--;
		}
		if (start >= end)
		{
			return price;
		}

		string sign = (trimmed.Substring(0, start) + trimmed.Substring(end)).Trim();
		string amountText = trimmed.Substring(start, end - start).Replace(" ", string.Empty);

		//"0,89" and "1.234,56" use a decimal comma
		int lastComma = amountText.LastIndexOf(',');
		int lastDot = amountText.LastIndexOf('.');
		if (lastComma > lastDot)
		{
			amountText = amountText.Replace(".", string.Empty).Replace(',', '.');
		}
		else
		{
			amountText = amountText.Replace(",", string.Empty);
		}

		float amount;
		CurrencyInfo source;
		CurrencyInfo target;
		if (!float.TryParse(amountText, NumberStyles.Float, CultureInfo.InvariantCulture, out amount)
			|| !currenciesBySign.TryGetValue(sign, out source)
			|| targetCurrency == null
			|| !currenciesByCode.TryGetValue(targetCurrency, out target))
		{
			if (DebugMaster.LOGS_LEVEL >= 3) Debug.Log("CurrencyConverter: cannot convert '" + price + "' to " + targetCurrency);
			return price;
		}

		float converted = amount / source.perEuro * target.perEuro;
		return target.sign + converted.ToString("F" + target.decimals, CultureInfo.InvariantCulture);
	}
}
