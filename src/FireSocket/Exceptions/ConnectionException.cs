/*
 * Exception for a dropped or failed connection. Without arguments, it carries a fixed
 * unexpected-disconnect message.
 */
using System;

namespace FireSocket.Exceptions
{
	public class ConnectionException : FireLiteException
	{
		public ConnectionException()
			: base("The client disconnected unexpectedly")
		{}

		public ConnectionException (String message)
			: base(message)
		{}
	}
}
