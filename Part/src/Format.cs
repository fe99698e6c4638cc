/*
 * Formats a decimal with comma thousands grouping and exactly two decimals, regardless of the
 * current culture.
 */
using System.Globalization;

public class Format
{
	public static string FormatNumber(decimal number)
	{
		// For example, 1234.5m gives "1,234.50", and 0.5m gives "0.50" because of the "0"
		// placeholder.
		return number.ToString("#,##0.00", CultureInfo.InvariantCulture);
	}
}
