using System;

namespace VALVOLIX.Contracts.Extensions
{
	/// <summary>
	/// Extension methods for DateTime class.
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Returns a <see cref="System.String"/> in format "yyyy-MM-ddTHH:mm:ssZ" that represents the current date-time.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> in specified format that represents the current date-time.
		/// </returns>
		public static string ToMcString(this DateTime dateTime)
		{
			// The 'T' and 'Z' are written as literal characters and the value is formatted as
			// given, with no time zone conversion.
			return dateTime.ToString(/*format*/ "yyyy-MM-ddTHH:mm:ssZ");
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> in "yyyy-MM-ddTHH:mm:ssZ" format that represents the current date-time or
		/// <c>null</c> if dateTime is <see cref="DateTime.MinValue"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> in specified format that represents the current date-time or
		/// <c>null</c> if dateTime is <see cref="DateTime.MinValue"/>.
		/// </returns>
		public static string ToNullableMcString(this DateTime dateTime)
		{
			// DateTime.MinValue stands for "no date" and becomes null instead of a formatted
			// string.
			return (dateTime != DateTime.MinValue) ? dateTime.ToMcString() : null;
		}
		
		/// <summary>
		/// Returns a <see cref="System.String"/> in "yyyy.MM.dd HH:mm:ss" format. The format is designed so that it can be sorted.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> in specified format that represents the current date-time.
		/// </returns>
		public static string ToSortableFullDateTimeString(this DateTime dateTime)
		{
			// Year comes first and every field has a fixed width with a 24-hour clock, so ordinal
			// string order matches date order.
			return dateTime.ToString("yyyy.MM.dd HH:mm:ss");
		}
	}
}
