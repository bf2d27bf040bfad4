/*
 * ValueScript converts between the tag's typed value and a ScriptVar. Reading returns the typed
 * value that matches Type. Writing converts the incoming script value to the runtime type of the
 * current Value, rebuilding date and time strings from the project's date format, separator and
 * time format, and then stores the result through SetValue. Any exception during conversion is
 * swallowed, so SetValue is not reached and the stored value stays as it was.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System;
using System.Threading;
namespace Kernel.Tag
{
public partial class TagProperty : ITagProperty
{
		public ScriptVar ValueScript
		{
			get
			{
				switch (Type)
				{
					case EnumTagType.Integer: return ValueInt;
					case EnumTagType.Float: return ValueReal;
					case EnumTagType.Boolean: return ValueBool;
					case EnumTagType.String: return ValueString;
					case EnumTagType.DateTime: return ValueDateTime;
				}
				// For any other tag type the cast picks the string conversion to ScriptVar, with a
				// null string.
				return (string)null;
			}
			set
			{
				try
				{
					object result = value.ScriptVarValue;
					// When the types already match, no conversion is needed and result keeps the
					// raw script value.
					if (value.GetValueType() == GetValueType())
					{
					}
					else if (GetValueType().Name == "DateTime")
					{
						string str = result.ToString();
						// With separator "/" and format "dd/MM/yyyy", "05/03/2024 2:30:00 PM"
						// splits into "05", "03" and "2024 2:30:00 PM". The space split then gives
						// date part "2024" and time "2:30:00", so dt becomes [2024,3,5,2,30,0] and
						// PM lifts the hour to 14.
						if (str.Contains(":") && (str.Contains("/") || str.Contains("-")))
						{
							string format = ProjectSettingsHandler.DateFormat;
							string sep = ProjectSettingsHandler.DateSeparator;
							string[] data = str.Split(sep);
							string[] time = data[data.Length - 1].Split(' ');
							data[data.Length - 1] = time[0];
							time = time[1].Split(':');
							int[] dt = new int[data.Length + time.Length];

							string[] formats = format.Split(sep);

							// The first segment of the format decides how the parts are ordered
							// into year, month and day.
							if (formats[0].Contains("d") || formats[0].Contains("D"))
							{
								dt[0] = int.Parse(data[2]);
								dt[1] = int.Parse(data[1]);
								dt[2] = int.Parse(data[0]);
							}
							else if (formats[0].Contains("m") || formats[0].Contains("M"))
							{
								dt[0] = int.Parse(data[2]);
								dt[1] = int.Parse(data[0]);
								dt[2] = int.Parse(data[1]);
							}
							else if (formats[0].Contains("y") || formats[0].Contains("Y"))
							{
								dt[0] = int.Parse(data[0]);
								dt[1] = int.Parse(data[1]);
								dt[2] = int.Parse(data[2]);
							}

							for (int i = 0; i < time.Length; i++)
								dt[i + data.Length] = int.Parse(time[i]);

							// 12-hour times are moved to 24-hour, so 2 PM becomes 14; 12 PM stays
							// 12 and 12 AM becomes 0.
							if (str.Contains("PM") && dt[3] < 12)
								dt[3] += 12;
							if (str.Contains("AM") && dt[3] == 12)
								dt[3] = 0;
							// The value is formatted with the configured date and time formats and
							// parsed back with the current culture.
							DateTime dtm = new DateTime(dt[0], dt[1], dt[2], dt[3], dt[4], dt[5]);
							str = dtm.ToString(ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat);
							result = DateTime.ParseExact(str, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture);
						}
						else if (str.Contains(":"))
							result = DateTime.ParseExact(str, ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture);
						else if (str.Contains(ProjectSettingsHandler.DateSeparator))
						{
							char y = ProjectSettingsHandler.DateSeparator[0];
							string[] vals = str.Split(y);
							str = "";
							for (int i = 0; i < vals.Length; i++)
							{
								// Single-digit parts are zero-padded, so "5/3" becomes "05/03".
								str += (vals[i].Length == 1 ? "0" + vals[i] : vals[i]) + (i < vals.Length - 1 ? ProjectSettingsHandler.DateSeparator : "");
							}
							// When only two parts are given and the year comes last in DateFormat,
							// the current year is appended. It is four digits if "yyyy" sits after
							// index 0, otherwise the last two digits.
							if (vals.Length == 2
								&& ProjectSettingsHandler.DateFormat.IndexOf("y") > ProjectSettingsHandler.DateFormat.IndexOf("M")
								&& ProjectSettingsHandler.DateFormat.IndexOf("y") > ProjectSettingsHandler.DateFormat.IndexOf("d"))
							{
								vals = str.Split(y);
								string[] res = new string[]
								{
									vals[0],y.ToString(),
									vals[1], y.ToString(),
									ProjectSettingsHandler.DateFormat.IndexOf("yyyy")>0?DateTime.Now.Year.ToString():DateTime.Now.Year.ToString().Substring(2)
								};
								str = string.Concat(res);
							}
							result = DateTime.ParseExact(str, ProjectSettingsHandler.DateFormat, Thread.CurrentThread.CurrentCulture);
						}
					}
					else if (GetValueType().Name == "Int32")
						result = ParserHelper.ConvertToInt(value.ScriptVarValue.ToString());
					else if (GetValueType().Name == "Double")
						result = ParserHelper.ConvertToDouble(value.ScriptVarValue.ToString());
					else
						result = Convert.ChangeType(value.ScriptVarValue, GetValueType());

					SetValue(result, true, true);
				}
				catch (Exception)
				{ }
			}
		}

		/// <summary>
		/// When Value is null this returns object, so the DateTime, Int32 and Double branches are
		/// skipped.
		/// </summary>
		private Type GetValueType()
		{
			if (Value != null)
				return Value.GetType();
			return typeof(object);
		}
}
}
