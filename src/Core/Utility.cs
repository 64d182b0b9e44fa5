/*
 * Formats a TimeSpan as hh:mm:ss.fff; for example, 1h 2m 3.004s gives 01:02:03.004, and days are
 * dropped.
 */
using System;

namespace DbStudio.Core
{
	internal static class Utility
	{
		internal static string GetFormattedTime (TimeSpan timeSpan)
		{
			return string.Format ("{0:D2}:{1:D2}:{2:D2}.{3:D3}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
		}

		internal static char[] WhiteSpaces = new char[] { ' ', '\t', '\n', '\r' };
	}
}
