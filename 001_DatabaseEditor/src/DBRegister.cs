/*
 * Builds one register record from the reader's current row, reading key, value, timestamp and
 * quality by the column names in the query's ConfigColumns. Failing or absent timestamp and
 * quality columns fall back to the current time and a quality code, and records sort by key in
 * descending order.
 */
using System;
using System.Data;

namespace DatabaseEditor
{
	public class DBRegister : IComparable<DBRegister>
	{
		public string key;
		public object value;
		public DateTime timestamp;
		public short quality;

		public DBRegister(IDataReader reader, DBQuery q)
		{
			//  0: key
			//  1: value
			//  2: timestamp
			//  3: quality

			int i;
			string[] cols = q.ConfigColumns;

			//Key
			key = Convert.ToString(reader[cols[0]]);
			// Strips trailing padding and line breaks, e.g. "TAG1  \r\n" becomes "TAG1".
			key = key.TrimEnd(' ', '\n', '\r');

			//Value
			i = reader.GetOrdinal(cols[1]);
			value = reader.IsDBNull(i) ? null : reader.GetValue(i);

			//Timestamp
			if (q.HasTimeStampCol())
			{
				try
				{
					i = reader.GetOrdinal(cols[2]);
					// A DBNull timestamp leaves the field at DateTime.MinValue, unlike the
					// fallbacks that use the current time.
					if (!reader.IsDBNull(i))
					{
						object obj = reader.GetValue(i);
						if (obj is DateTime)
							timestamp = (DateTime)obj;
						else if (obj is long)
							timestamp = new DateTime((long)obj);
						else if (obj is decimal)
						{
							// Decimal values are read as ticks, like the long case.
							long lg = Convert.ToInt64((decimal)obj);
							timestamp = new DateTime(lg);
						}
						else
							timestamp = Convert.ToDateTime(obj);
					}
				}
				catch (Exception)
				{
					// Any failure, such as a missing column or an unconvertible value, falls back
					// to the current local time.
					timestamp = DateTime.Now;
				}
			}
			else
				timestamp = DateTime.Now;

			//Quality
			if (q.HasQualityCol())
			{
				try
				{
					i = reader.GetOrdinal(cols[3]);
					quality = reader.IsDBNull(i) ? (short)192 : Convert.ToInt16(reader.GetValue(i));
					//192: 0xC0 -- GOOD (Quality Flag), means that the value returned is correct
				}
				catch (Exception)
				{
					quality = 64;   //0x40 - Bad (Quality Flag), means that the value isn't valid 
				}
			}
			else
				quality = 192;
		}

		int IComparable<DBRegister>.CompareTo(DBRegister other)
		{
			// Comparing other to this reverses the usual order, so "B" sorts before "A".
			return other.key.CompareTo(key);
		}
	}
}
