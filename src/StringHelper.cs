using System;

namespace ProTitration
{
	public class StringHelper
	{
		/// <summary>
		/// Pads text on the left with spaces to width, measured by STRING.GetLength_UnicodeCategory
		/// as DetectorData's peak export does; longer text keeps its rightmost characters.
		/// </summary>
		public static string GetLeftPadddedString(string text, int width)
		{
			while (STRING.GetLength_UnicodeCategory(text) > width)
			{
				text = text.Substring(1);
			}
			while (STRING.GetLength_UnicodeCategory(text) < width)
			{
				text = " " + text;
			}
			return text;
		} // GetLeftPadddedString
	} // class StringHelper
} // namespace ProTitration
