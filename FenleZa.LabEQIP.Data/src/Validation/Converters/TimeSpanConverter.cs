/*
 * Converts between TimeSpan and short text made of whole days, hours and minutes, such as "2d 3h
 * 15m", with "<1m" for a positive span under a minute. Both directions use the same suffix
 * constants, so ConvertToTimeSpan accepts what ConvertToString writes, but seconds and smaller
 * parts are lost.
 */
using System;
using System.Linq;
using System.Text;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Data.Validation.Converters
{
	public static class TimeSpanConverter
	{
		private const string DAY = "d";
		private const string HOUR = "h";
		private const string MINUTE = "m";
		private const string LESS_THAN_MINUTE = "<1m";

		public static TimeSpan ConvertToTimeSpan(string value) {
			if (String.IsNullOrWhiteSpace(value))
				return TimeSpan.Zero;

			value = value.Trim();

			if (value == LESS_THAN_MINUTE)
				return TimeSpan.Zero;

			// Tokens may come in any order and suffixes match ignoring case, so "15M 2d" gives 2
			// days 15 minutes. A repeated unit, a token with no known suffix, or a bare suffix
			// throws FormatException.
			string[] items = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

			int? days = null;
			int? hours = null;
			int? minutes = null;

			foreach (string item in items) {
				if (item.EndsWith(DAY, StringComparison.InvariantCultureIgnoreCase) && item.Length > 1) {
					if (days.HasValue)
						throw new FormatException(StringResources.IncorrectTimeFormatDays);

					days = Int32.Parse(item.Substring(0, item.Length - 1));
					continue;
				}
				if (item.EndsWith(HOUR, StringComparison.InvariantCultureIgnoreCase) && item.Length > 1) {
					if (hours.HasValue)
						throw new FormatException(StringResources.IncorrectTimeFormatHours);

					hours = Int32.Parse(item.Substring(0, item.Length - 1));
					continue;
				}
				if (item.EndsWith(MINUTE, StringComparison.InvariantCultureIgnoreCase) && item.Length > 1) {
					if (minutes.HasValue)
						throw new FormatException(StringResources.IncorrectTimeFormatMinutes);

					minutes = Int32.Parse(item.Substring(0, item.Length - 1));
					continue;
				}
				throw new FormatException(StringResources.Validation_TimeFormat);
			}

			// Units are not range-limited, so "30h" becomes 1 day 6 hours, which ConvertToString
			// writes as "1d 6h ".
			return new TimeSpan(days ?? 0, hours ?? 0, minutes ?? 0, 0);
		}

		public static string ConvertToString(TimeSpan value) {
			var sb = new StringBuilder();

			if (value.Days > 0) {
				sb.Append(value.Days);
				sb.Append(DAY);
				sb.Append(" ");
			}
			if (value.Hours > 0) {
				sb.Append(value.Hours);
				sb.Append(HOUR);
				sb.Append(" ");
			}
			if (value.Minutes > 0) {
				sb.Append(value.Minutes);
				sb.Append(MINUTE);
				sb.Append(" ");
			}

			string resultString = sb.ToString();
			// Each written part keeps a trailing space. Zero and negative spans give an empty
			// string because no component is positive.
			if (string.IsNullOrEmpty(resultString) && value > TimeSpan.Zero)
				return LESS_THAN_MINUTE;

			return resultString;
		}

		public static string ConvertToString(double value) {
			return ConvertToString(Convert.ToInt64(value));
		}

		/// <summary>
		/// The long is a tick count in 100 ns units, and the double overload rounds to the nearest
		/// tick first.
		/// </summary>
		public static string ConvertToString(long value) {
			return ConvertToString(new TimeSpan(value));
		}
	}
}
