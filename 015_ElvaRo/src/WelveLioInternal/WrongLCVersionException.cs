/*
 * Exception carrying caller-supplied text in its own property, while the base Exception Message
 * keeps its default.
 */
using System;

namespace WelveLioInternal
{
	class WrongLCVersionException : Exception
	{
		private string msgInLcException;

		public WrongLCVersionException(string msgInLcException)
		{
			this.msgInLcException = msgInLcException;
		}
		public string MsgInLcException { get { return msgInLcException; } }
	}
}
