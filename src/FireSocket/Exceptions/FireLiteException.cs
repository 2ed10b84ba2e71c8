/*
 * Base exception whose Message returns only the text given to its constructor. The parameterless
 * form leaves that text null, so Message returns null.
 */
using System;

namespace FireSocket.Exceptions
{
	public class FireLiteException : Exception
	{
		#region message

		private readonly string message;

		public override string Message
		{
			get
			{
				return message;
			}
		}


		public FireLiteException()
		{
		}

		public FireLiteException(string message)
		{
			this.message = message;
		}

		#endregion
	}
}
