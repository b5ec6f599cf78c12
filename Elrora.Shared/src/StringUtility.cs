using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Elrora.Shared {

	/// <summary>
	/// Represents utility functions related to strings, beyond what is present in <see cref="String"/> and <see cref="StringBuilder"/>.
	/// </summary>
	public class StringUtility {
		[DllImport("shlwapi.dll", EntryPoint="PathCompactPathExW")]
		private static extern int PathCompactPathExW([Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder result, [MarshalAs(UnmanagedType.LPWStr)] string pszPath, int cchMax, int reserved);

		/// <summary>
		/// Initializes a new instance of the <see cref="StringUtility"/> class.
		/// </summary>
		protected StringUtility() {
		}

		/// <summary>
		/// Returns the <see cref="String"/> representation of the given byte series.
		/// </summary>
		/// <param name="data">The series of bytes to convert to a string.</param>
		/// <returns>The converted string.</returns>
		public static string GetByteString(byte[] data) {
			// Capacity only; each byte adds two characters.
			StringBuilder buffer = new StringBuilder(data.Length * 5);
			for(int i = 0; i < data.Length; i++) {
				buffer.AppendFormat("{0:X2}", data[i]);
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Returns the <see cref="Byte"/> series represented by the given string.
		/// </summary>
		/// <param name="data">The string to convert.</param>
		public static byte[] GetStringBytes(string data) {
			// Two hex digits per byte, so an odd length cannot be converted.
			if(data.Length % 2 != 0)
				throw new ElroraException("E_Data2Digit");

			ArrayList bytes = new ArrayList();

			for(int i = 0; i < data.Length; i += 2) {
				// The first digit is the high nibble: "1F" gives 0x1F = 31.
				byte b = (byte)((ctob(data[i]) << 4) | ctob(data[i + 1]));
				bytes.Add(b);
			}

			byte[] result = new byte[bytes.Count];
			bytes.CopyTo(result);

			return result;
		}

		private static int ctob(char c) {
			if(c >= '0' && c <= '9')
				return c - '0';
			if(c >= 'A' && c <= 'F')
				return c - 'A' + 10;
			else if(c >= 'a' && c <= 'f')
				return c - 'a' + 10;
			else throw new FormatException();
		}

		/// <summary>
		/// Formats the given byte series as a hex dump string.
		/// </summary>
		/// <param name="data">The data to format.</param>
		/// <param name="offset">The offset within <paramref name="data"/> to start the formatting process at.</param>
		/// <param name="count">The count to cover the data within.</param>
		/// <param name="indexAdjustment">The adjustment value to be applied to the index of each column.</param>
		/// <returns>The hex dump string.</returns>
		public static string GetDumpString(byte[] data, int offset, int count, int indexAdjustment) {
			if(data == null)
				throw new ArgumentNullException("data");
			// The range offset through offset + count must lie inside data.
			if(offset > data.Length || offset + count > data.Length || offset < 0)
				throw new ArgumentOutOfRangeException("data", offset, null);

			StringBuilder buffer = new StringBuilder(data.Length * 5);

			int imax = offset + count;
			for(int i = offset; i < imax; i += 16) {
				// Each row starts with its index plus indexAdjustment, right-aligned to 8
				// characters.
				buffer.AppendFormat("{0,8:}: ", i + indexAdjustment);
				for(int colindex = 0; colindex < 16; colindex++) {
					if(i + colindex < imax)
						buffer.AppendFormat("{0:X2} ", data[i + colindex]);
					else buffer.Append("   ");
					// An extra space after every fourth column splits the 16 bytes into groups of
					// four.
					if(colindex % 4 == 3)
						buffer.Append(" ");
				}
				for(int charindex = 0; charindex < 16; charindex++) {
					if(i + charindex < imax) {
						// Bytes below 32 show as "."; others are cast directly to a character.
						if(data[i + charindex] < 32 || data[i + charindex] > 255)
							buffer.Append(".");
						else buffer.Append((char)data[i + charindex]);
					} else {
						buffer.Append(" ");
					}
				}
				buffer.Append("\n");
			}

			return buffer.ToString();
		}

		/// <summary>
		/// Formats the given byte series as a hex dump string.
		/// </summary>
		/// <param name="data">The data to format.</param>
		/// <param name="offset">The offset within <paramref name="data"/> to start the formatting process at.</param>
		/// <param name="count">The count to cover the data within.</param>
		/// <returns>The hex dump string.</returns>
		public static string GetDumpString(byte[] data, int offset, int count) {
			return GetDumpString(data, offset, count, 0);
		}

		/// <summary>
		/// Formats the given byte series as a hex dump string.
		/// </summary>
		/// <param name="data">The data to format.</param>
		/// <returns>The hex dump string.</returns>
		public static string GetDumpString(byte[] data) {
			return GetDumpString(data, 0, data.Length, 0);
		}

		/// <summary>
		/// Formats the given byte count as a user-friendly string representation.
		/// </summary>
		/// <param name="sizeInBytes">The byte count to format.</param>
		/// <returns>The formatted string.</returns>
		public static string FormatSize(long sizeInBytes)	{
			// The thresholds are strict and division truncates: exactly 1,048,576 gives "1,024 KB"
			// and 1,572,864 gives "1 MB". Zero formats as " bytes" because "#,###" prints nothing
			// for 0; negative sizes return "".
			if(sizeInBytes > 1048576L)
				return string.Format(CultureInfo.CurrentCulture, "{0:#,###} MB", sizeInBytes / 1048576L);
			else if(sizeInBytes > 1024L)
				return string.Format(CultureInfo.CurrentCulture, "{0:#,###} KB", sizeInBytes / 1024L);
			else if(sizeInBytes > -1L)
				return string.Format(CultureInfo.CurrentCulture, "{0:#,###} bytes", sizeInBytes);
			return "";
		}

		/// <summary>
		/// Formats the specified date as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <param name="offset">The timezone offset to use.</param>
		/// <param name="provider">An <see cref="IFormatProvider"/> to supply culture-specific formatting information.</param>
		/// <param name="shortDuration"><see langword="true"/> for "Today, Yesterday, Last Monday, etc." where possible, otherwise <see langword="false"/>.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatDate(DateTime date, int offset, IFormatProvider provider, ref bool shortDuration) {
			DateTime dateTime; 
			TimeSpan timeSpan;

			dateTime = DateTime.UtcNow;
			date = date.ToUniversalTime();
			date = date.AddHours(offset);
			dateTime = dateTime.AddHours(offset);
			timeSpan = dateTime.Subtract(date);
			// Days is positive for past dates and negative for future ones.
			double days = timeSpan.TotalDays;

			// Dates 32 or more days ahead always get the plain short date and clear shortDuration.
			if(days <= -32)
			{
				shortDuration = false;
				return date.ToString("d", provider);
			}
			if(shortDuration)
			{
				if(days <= -14.0)
					return "Next Month";
				if(days <= -7.0)
					return string.Format(provider, "Next {0:dddd}", date);
				if(days <= -2.0)
					return date.ToString("dddd", provider);
				if(days <= -1.0)
					return "Tomorrow";
				// Anything within one day either side counts as today.
				if(days < 1.0)
					return "Today";
				if(days < 2.0)
					return "Yesterday";
				if(days < 7.0)
					return date.ToString("dddd", provider);
				if(days < 14.0)
					return string.Format(provider, "Last {0:dddd}", date);
				if(days < 32.0)
					return "Last Month";
			}
			
			// Outside the relative ranges, the caller learns through shortDuration that a plain
			// date was returned.
			shortDuration = false;
			return date.ToString("d", provider);
		}

		/// <summary>
		/// Formats the specified date as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <param name="offset">The timezone offset to use.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatDate(DateTime date, int offset) {
			bool shortDuration = true;
			return FormatDate(date, offset, null, ref shortDuration);
		}

		/// <summary>
		/// Formats the specified date as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatDate(DateTime date) {
			bool shortDuration = true;
			return FormatDate(date, 0, null, ref shortDuration);
		}

		/// <summary>
		/// Formats the specified date and time as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <param name="offset">The timezone offset to use.</param>
		/// <param name="provider">An <see cref="IFormatProvider"/> to supply culture-specific formatting information.</param>
		/// <param name="shortDuration"><see langword="true"/> for "Today, Yesterday, Last Monday, etc." where possible, otherwise <see langword="false"/>.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatShortDateAndTime(DateTime date, int offset, IFormatProvider provider, ref bool shortDuration) {
			date = date.ToUniversalTime();
			string dateStamp = FormatDate(date, offset, provider, ref shortDuration);

			return string.Format(provider, "{0} @ {1:h:mm tt}", dateStamp, date.AddHours(offset));
		}

		/// <summary>
		/// Formats the specified date and time as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <param name="offset">The timezone offset to use.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatShortDateAndTime(DateTime date, int offset) {
			bool shortDuration = true;
			return FormatShortDateAndTime(date, offset, null, ref shortDuration);
		}

		/// <summary>
		/// Formats the specified date and time as a user-friendly string.
		/// </summary>
		/// <param name="date">The date to format.</param>
		/// <returns>The user-friendly date string.</returns>
		public static string FormatShortDateAndTime(DateTime date) {
			bool shortDuration = true;
			return FormatShortDateAndTime(date, 0, null, ref shortDuration);
		}

		/// <summary>
		/// Capitalizes all words in the specified string.
		/// </summary>
		/// <param name="text">The text to capitalize.</param>
		/// <returns>The capitalized text.</returns>
		public static string Capitalize(string text) {
			if(text == null)
				return null;

			string[] words = text.Split(new char[] {' '});
			for(int i = 0; i < words.Length; i++) {
				string word = words[i];
				if(word.Length > 1 && char.IsUpper(word, 0) && char.IsUpper(word, word.Length - 1))
				{
					// A word whose first and last letters are upper case is reduced to an initial
					// capital: "NASA" becomes "Nasa".
					words[i] = word.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture) + word.Substring(1).ToLower(CultureInfo.CurrentCulture);
				}
				else if(word.Length > 0 && !char.IsUpper(word, 0))
				{
					// A word not starting with a capital gets one; the rest of the word is kept as
					// is.
					words[i] = word.Substring(0, 1).ToUpper(CultureInfo.CurrentCulture) + word.Substring(1);
				}
			}
			return string.Join(" ", words);
		}

		/// <summary>
		/// Formats the specified <see cref="TimeSpan"/> to a user-friendly string, no less precise than the specified minimum resolution.
		/// </summary>
		/// <param name="time">The time to format.</param>
		/// <param name="minResolution">The minimum level of precision in the produced result.</param>
		/// <returns>A user-friendly string.</returns>
		public static string FormatTimeSpan(TimeSpan time, TimeSpan minResolution) {
			long ticks = time.Ticks;
			int years;
			int months;
			int weeks;
			int days;
			int hours;
			int minutes;
			int seconds;

			// Spans shorter than the resolution become a "less than" message built from the
			// resolution.
			if(minResolution != TimeSpan.Zero && time < minResolution)
				return SR.GetString("M_LessThanTime", FormatTimeSpan(minResolution));

			years = 0;
			months = 0;
			weeks = 0;
			days = 0;
			hours = 0;
			minutes = 0;
			seconds = 0;

			// round to minResolution
			if(minResolution != TimeSpan.Zero) {
				long minTicks = minResolution.Ticks;
				long remainderTicks = ticks % minTicks;
				// Rounds to the nearest multiple; an exact half rounds down.
				if(remainderTicks > minTicks / 2)
					ticks += minTicks - remainderTicks;
				else
					ticks -= remainderTicks;
			}

			days = (int)(ticks / TimeSpan.TicksPerDay);
			// Uses 365-day years and 30-day months: 400 days gives 1 year, 1 month and 5 days.
			years = days / 365;
			months = days % 365 / 30;
			weeks = days % 365 % 30 / 7;
			days = days % 365 % 30 % 7;
			ticks %= TimeSpan.TicksPerDay;
			hours = (int)(ticks / TimeSpan.TicksPerHour);
			minutes = (int)(ticks % TimeSpan.TicksPerHour / (TimeSpan.TicksPerMinute));
			seconds = (int)(ticks % TimeSpan.TicksPerHour % (TimeSpan.TicksPerMinute) / TimeSpan.TicksPerSecond);

			// now formulate a user friendly string
			StringBuilder results = new StringBuilder();

			AppendTimeFormat(results, years, "year");
			AppendTimeFormat(results, months, "month");
			AppendTimeFormat(results, weeks, "week");
			AppendTimeFormat(results, days, "day");
			AppendTimeFormat(results, hours, "hour");
			AppendTimeFormat(results, minutes, "minute");
			AppendTimeFormat(results, seconds, "second");

			return results.ToString();
		}

		private static void AppendTimeFormat(StringBuilder results, int value, string unit) {
			if(value > 0)
			{
				if(results.Length > 0)
					results.Append(", ");

				results.Append(value.ToString(CultureInfo.CurrentCulture));
				results.Append(' ');
				// Unit names come from resources; plurals use keys like "M_years".
				if(value > 1)
					results.Append(SR.GetString("M_" + unit + "s"));
				else
					results.Append(SR.GetString("M_" + unit));
			}
		}

		/// <summary>
		/// Formats the specified <see cref="TimeSpan"/> to a user-friendly string.
		/// </summary>
		/// <param name="time">The time to format.</param>
		/// <returns>A user-friendly string.</returns>
		public static string FormatTimeSpan(TimeSpan time) {
			return FormatTimeSpan(time, TimeSpan.Zero);
		}

		/// <summary>
		/// Removes all html tags except those specified in the list from the specified string.
		/// </summary>
		/// <param name="html">The html to format.</param>
		/// <param name="allowList">A list of tags to not be removed.</param>
		/// <returns>The updated html string.</returns>
		public static string RemoveTags(string html, params string[] allowList) {
			if(html == null)
				return null;

			// A tag name is letters or "/", so closing tags have names such as "/b".
			Regex tagRegex = new Regex(@"(?<Tag><(?<TagName>[a-z/]+)\S*?[^<]*?>)",  RegexOptions.IgnoreCase |RegexOptions.Multiline | RegexOptions.Compiled);
			return tagRegex.Replace(html, new MatchEvaluator(new TagMatchEvaluator(allowList).Replace));
		}

		private class TagMatchEvaluator {
			private ArrayList _allowed;

			public TagMatchEvaluator(string[] allowList) {
				_allowed = new ArrayList(allowList);
			}

            public string Replace(Match match) {
				// The allow list is compared case-sensitively with the name as written, including
				// the "/" of closing tags.
				if(_allowed.Contains(match.Groups["TagName"].Value))
					return match.Value;
				return "";
			}
		}

		/// <summary>
		/// Translates the html representation of a string into a user-friendly one.
		/// </summary>
		/// <param name="html">The html to translate.</param>
		/// <param name="safeTagList">A list of tags that should be ignored in the process.</param>
		/// <returns>The translated string.</returns>
		public static string TranslateHtml(string html, params string[] safeTagList) {
			if(html == null || html.Length == 0)
				return html;

			// Source line breaks and tabs are dropped so only tags create line breaks; each pair
			// of spaces is collapsed once.
			StringBuilder result = new StringBuilder(html);
			result.Replace("\r", "");
			result.Replace("\n", "");
			result.Replace("  ", " ");
			result.Replace("\t", "");
			// The Class group catches entities of up to five characters between "&" and ";".
			Regex tagRegex = new Regex(@"(?<Tag><(?<TagName>[a-z/]+)\S*?[^<]*?>)|(?<Class>\&.{0,5};)",  RegexOptions.IgnoreCase |RegexOptions.Multiline | RegexOptions.Compiled);

			return tagRegex.Replace(result.ToString(), new MatchEvaluator(new TagTranslateMatchEvaluator(safeTagList).Replace)).Trim();
		}

		private class TagTranslateMatchEvaluator {
			private ArrayList _allowed;

			public TagTranslateMatchEvaluator(string[] allowList) {
				_allowed = new ArrayList(allowList);
			}

            public string Replace(Match match) {
				string matchVal;
				// Lower-cased so the switch matches tags in any case.
				string tagName = match.Groups["TagName"].Value.ToLower(CultureInfo.InvariantCulture);
				switch(tagName){
					case "/p": {
						if(_allowed.Contains(tagName))
							return Environment.NewLine + Environment.NewLine + match.Value;
						else return Environment.NewLine + Environment.NewLine;
					}
					case "div":
					case "br": {
						if(_allowed.Contains(tagName))
							return Environment.NewLine + match.Value;
						else return Environment.NewLine;
					}
					case "hr": {
						if(_allowed.Contains(tagName))
							return Environment.NewLine + "--------------------------------------------------------------------------------" + Environment.NewLine + match.Value;
						else return Environment.NewLine + "--------------------------------------------------------------------------------" + Environment.NewLine;
					}
				}

				// Any other tag is kept if it is allowed and otherwise removed.
				if(tagName != null && tagName.Length > 0) {
					if(_allowed.Contains(match.Groups["TagName"].Value))
						return match.Value;
					else return "";
				}

				matchVal = match.Groups["Class"].Value.ToLower(CultureInfo.InvariantCulture);
				switch(matchVal){
					case "&nbsp;": {
						return " ";
					}
					case "&quot;":
					case "&ldquo;":
					case "&rdquo;": {
						return "\"";
					}
					case "&amp;": {
						return "&";
					}
					case "&lt;": {
						return "<";
					}
					case "&gt;": {
						return ">";
					}
					case "&lsquo;":
					case "&rsquo;": {
						return "'";
					}
					case "&copy;": {
						return "(C)";
					}
					case "&reg;": {
						return "(R)";
					}
					case "&tm;": {
						return "[TM]";
					}
					default:
						if(matchVal.StartsWith("&#")) {
							// Only decimal numeric entities are handled: "&#65;" gives "A". Any other,
							// such as "&#x41;" or "&#;", is left as written.
							int code;
							if(int.TryParse(matchVal.Substring(2, matchVal.Length - 3), NumberStyles.None, CultureInfo.InvariantCulture, out code))
								return new string(Convert.ToChar(code), 1);
						}
						break;
                }

				// Unrecognized entities are left as written.
				return match.Value;
			}
		}

		/// <summary>
		/// Trims the specified string to the specifed maximum length.
		/// </summary>
		/// <param name="text">The string to trim.</param>
		/// <param name="length">The maximum length.</param>
		/// <param name="trimming">A <see cref="StringTrimming"/> enum that specifies how the string should be trimmed.</param>
		/// <returns>The trimmed text.</returns>
		public static string Trim(string text, int length, StringTrimming trimming) {
			if(text == null)
				return null;

			// TrimEnd with an empty array removes trailing white space.
			text = text.TrimEnd(new char[0]);
			if(text.Length <= length)
				return text;
			// Below 3 there is no room for "...", so the text is cut without it.
			if(length < 3 && (trimming & (StringTrimming.EllipsisCharacter | StringTrimming.EllipsisPath | StringTrimming.EllipsisWord)) != 0)
				return text.Substring(0, length);

			switch(trimming) {
				case StringTrimming.None:
					return text;
				case StringTrimming.Character:
					return text.Substring(0, length);

				case StringTrimming.EllipsisCharacter:
					// The result fits the limit: with length 10, seven characters and "...".
					return text.Substring(0, length - 3).TrimEnd(new char[0]) + "...";

				case StringTrimming.EllipsisWord: {
					// Cuts at the last space within the first length - 3 characters, leaving room
					// for "...".
					int index = text.LastIndexOf(' ', length - 3);
					if(index != -1)
						return text.Substring(0, index).TrimEnd(new char[0]) + "...";
					return text.Substring(0, length - 3).TrimEnd(new char[0]) + "...";
				}
				case StringTrimming.Word: {
					int index = text.LastIndexOf(' ', length);
                    if (index != -1)
						return text.Substring(0, index).TrimEnd(new char[0]);
					return text.Substring(0, length).TrimEnd(new char[0]);
				}
				case StringTrimming.EllipsisPath: {
					StringBuilder result = new StringBuilder(length + 1);

					try
					{
						// The buffer size includes the terminating null, so the result holds at
						// most length characters.
						PathCompactPathExW(result, text, length + 1, -1);
					}
					catch(Exception)
					{
						// If the call fails, the text is returned untrimmed.
						return text;
					}

					return result.ToString();
				}
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Trims the specified string to the specifed maximum length, using the specified <see cref="StringTrimming.EllipsisCharacter"/> for the <see cref="StringTrimming"/> style.
		/// </summary>
		/// <param name="text">The string to trim.</param>
		/// <param name="length">The maximum length.</param>
		/// <returns>The trimmed text.</returns>
		public static string Trim(string text, int length) {
			return Trim(text, length, StringTrimming.EllipsisCharacter);
		}
	}
}
