/*
 * SystemException subclass with no state of its own; its three constructors pass the message and
 * inner exception to the base.
 */
using System;

namespace App
{
	public class ValidationException : SystemException
	{
		public ValidationException(string message) : base(message)
		{
		}

		public ValidationException(string message, Exception ex) : base(message, ex)
		{
		}

		public ValidationException()
		{
		}
	}
}
