/*
 * SystemException subclass with no state of its own; its three constructors pass the message and
 * inner exception to the base.
 */
using System;

namespace App
{
	public class LoadException : SystemException
	{
		public LoadException(string message) : base(message)
		{
		}

		public LoadException(string message, Exception ex) : base(message, ex)
		{
		}

		public LoadException()
		{
		}
	}
}
