using System;
using System.Collections.Generic;
using System.Globalization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
	/// <summary>
	/// Parser helper class.
	/// </summary>
	public class ParserHelper
	{
		/// <summary>
		/// Invisible characters that are removed from script lines, with their description.
		/// </summary>
		private static Dictionary<string, string> HInvalidCharacters = new Dictionary<string, string>
		{
			{ "\u200B", "Zero-Width Space" },
			{ "\u200C", "Zero Width Non-Joiner" },
			{ "\u200D", "Zero Width Joiner" },
			{ "\u200E", "Left-To-Right Mark" },
			{ "\u200F", "Right-To-Left Mark" }
		};

		/// <summary>
		/// Parses the invalid characters.
		/// </summary>
		/// <param name="functionName">The function name.</param>
		/// <param name="line">The line.</param>
		/// <returns></returns>
		public static string ParseInvalidsCharacter(string functionName, string line)
		{
			try
			{
				foreach (string character in HInvalidCharacters.Keys)
				{
					if (!line.Contains(character)) continue;

					string description = HInvalidCharacters[character];
					// Each removed kind logs one warning, however often it occurs in the line.
					line = line.Replace(character, string.Empty);

					string message = string.Format(StringTable.Script_InvalidCharacter, functionName, description);

					Logger.Log(LogLevel.MessageSeverity.WARNING, message);
				}

				return line;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Converts to int.
		/// </summary>
		/// <param name="sValue">The s value.</param>
		/// <returns></returns>
		public static int ConvertToInt(string sValue)
		{
			try
			{
				int iValue;

				if (int.TryParse(sValue, out iValue)) return iValue;

				double dValue;

				// Reached only when the text is not a whole number, e.g. "2.6" under a period
				// culture gives 3.
				if (double.TryParse(sValue, out dValue))
				{
					// Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
					// Convert.ToInt32 throws OverflowException past the int range.
					dValue = Math.Round(dValue);
					return Convert.ToInt32(dValue);
				}

				bool bValue;

				// "True" or "false", in any letter case, maps to 1 or 0.
				if (bool.TryParse(sValue, out bValue))
				{
					return bValue ? 1 : 0;
				}
				
				throw new Exception();
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Converts to double.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <returns></returns>
		public static double ConvertToDouble(string input)
		{
			try
			{
				double value;
				
				// The current culture is tried first, so "1,5" reads as 1.5 under a comma culture
				// but as 15 under a period culture, where the comma is a group separator.
				if (double.TryParse(input, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value)) return value;
				if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) return value;

				throw new Exception();
			}
			catch
			{
				throw;
			}
        }

        /// <summary>
        /// Try to convert string formatted number with either ',' or '.' as decimal separator to double.
        /// </summary>
        /// <param name="inputValue">The input.</param>
        /// <param name="outputValue">The converted value.</param>
        /// <returns></returns>
        public static bool TryToConvertStringToDouble(string inputValue, out double outputValue)
        {
			string decimalPointer = CultureInfo.CurrentCulture?.NumberFormat?.NumberDecimalSeparator;

			string work = inputValue;

			// Only "." and "," cultures are adjusted; any other separator leaves the input as is.
			// With "." as separator, "3,5" becomes "3.5"; with ",", "3.5" becomes "3,5". Every
			// comma or period is swapped, so group separators turn into decimal separators too.
			if (decimalPointer == ".")
				work = inputValue?.Replace(",", decimalPointer);
			else if (decimalPointer == ",")
				work = inputValue?.Replace(".", decimalPointer);

			return double.TryParse(work, out outputValue);
		}
	}
}
