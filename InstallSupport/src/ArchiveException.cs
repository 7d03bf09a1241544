/*
 * A distinct exception type that adds no members of its own, offering the usual message,
 * inner-exception and serialization constructors so it can be caught separately from other errors.
 */
using System;
using System.IO.Compression;

namespace InstallSupport
{
	[Serializable]
	public class ArchiveException : Exception
	{
		public ArchiveException() { }

		public ArchiveException(string message) : base(message) {}

		public ArchiveException(string message, Exception innerException) : base(message, innerException) { }

		protected ArchiveException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
		: base(info, context) { }
	}
}
