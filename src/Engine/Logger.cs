/*
 * Forwards log messages to the subscribed handlers; with no subscribers, messages are dropped.
 */
using System;

namespace Engine
{
	public static class Logger
	{
		public static event Action<string> LogHandlers;

		public static void Log(string message)
		{
			if (LogHandlers != null)
				LogHandlers(message);
		}
	}
}
