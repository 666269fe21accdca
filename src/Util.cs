/*
 * Static helpers for credit amounts as text, the promo platform name, whether a running sale backs
 * the second out-of-credits offer, and campaign parameters appended to a URL.
 */
using System;
using System.Globalization;

public static class Util
{
	public enum DecimalFormat { NoDecimals, OptionalDecimals }

	public static string GetPromoPlatform()
	{
		return "Android";
	}

	// abbreviate: millions as "1.5M"; abbreviateThousands (with abbreviate): thousands as "25K".
	public static string CreditFormat(double value, bool abbreviate = false, bool abbreviateThousands = false, DecimalFormat format = DecimalFormat.NoDecimals)
	{
		CultureInfo c = CultureInfo.InvariantCulture;
		// The invariant culture keeps separators fixed: 1500000 with abbreviate gives "1.5M",
		// 25000 with both flags gives "25K", and 1234.6 formatted plainly gives "1,235".
		if (abbreviate && Math.Abs(value) >= 1000000)
			return (value / 1000000).ToString("0.#", c) + "M";
		if (abbreviate && abbreviateThousands && Math.Abs(value) >= 1000)
			return (value / 1000).ToString("0.#", c) + "K";
		return value.ToString(format == DecimalFormat.OptionalDecimals ? "#,##0.##" : "#,##0", c);
	}

	// The second out-of-credits dialog offers the packages of the running sale.
	public static bool HasOOCv2Config()
	{
		return SaleManager.Instance.ActiveSale != null;
	}

	public static string SetAdjustParams(string url, string id, string source, string scheme)
	{
		// Joins with & when the URL already has a query, and with ? otherwise.
		return url + (url.Contains("?") ? "&" : "?") + "campaign=" + Uri.EscapeDataString(id) + "&adgroup=" + Uri.EscapeDataString(source)
			+ "&deep_link=" + Uri.EscapeDataString(scheme);
	}
}
