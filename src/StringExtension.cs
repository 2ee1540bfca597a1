/*
 * Parses a string into enum T, ignoring case; Enum.Parse throws when no member matches.
 */
using System;

public static class StringExtension
{
	public static T ToEnum<T>(this string value)
	{
		return (T)Enum.Parse(typeof(T), value, true);
	}
}
