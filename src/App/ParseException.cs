/*
 * SystemException subclass with no state of its own; its three constructors pass the message and
 * inner exception to the base.
 */
using System;

namespace App
{
	public class ParseException : SystemException
	{
		public ParseException(string message) : base(message)
		{
		}

		public ParseException(string message, Exception ex) : base(message, ex)
		{
		}

		public ParseException()
		{
		}
	}
}
