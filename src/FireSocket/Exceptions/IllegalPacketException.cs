/*
 * Exception for a rejected packet. When built without a message, its Message is null.
 */
using System;

namespace FireSocket.Exceptions
{
	public class IllegalPacketException : FireLiteException
	{
		public IllegalPacketException()
		{}

		public IllegalPacketException (String message)
			: base (message)
		{}
	}
}
