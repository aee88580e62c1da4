/*
 * Wraps one settable message string, possibly null, as an event payload.
 */
using System;

namespace ZenlaNia.Garvetro
{
	public class AblyBroadcastEventArgs : EventArgs
	{
		public string Message { get; set; }

		public AblyBroadcastEventArgs(string message)
		{
			Message = message;
		}
	}
}
