/*
 * Custom exception with the three usual constructors (none, message, message plus inner exception)
 * and no data of its own.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.Core.Exceptions
{
	public class EntityDeleteException : Exception
	{
		public EntityDeleteException()
		{
		}

		public EntityDeleteException(string message) : base(message)
		{
		}

		public EntityDeleteException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
