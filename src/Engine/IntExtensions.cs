/*
 * Appends an English ordinal suffix, e.g. 1st, 22nd, 113th; endings 11 to 13 take th.
 */
namespace Engine
{
	public static class IntExtensions
	{
		public static string Ordinal(this int number)
		{
			int lastTwo = number % 100;
			int last = number % 10;
			if (lastTwo >= 11 && lastTwo <= 13)
				return number + "th";
			return number + (last == 1 ? "st" : last == 2 ? "nd" : last == 3 ? "rd" : "th");
		}
	}
}
