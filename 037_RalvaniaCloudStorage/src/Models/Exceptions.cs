/*
 * Defines the exceptions the storage client throws. A shared base exposes the wrapped
 * UnityWebRequestException. Subclasses cover a backend failure with an HTTP status, a network
 * failure, and a conflict that carries only a message.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;

namespace Ralvania.CloudStorage.Models
{
	public abstract class CloudStorageExceptionBase : Exception
	{
		/// <summary>
		/// This is null when there is no inner exception or when it is of another type, because the
		/// as cast returns null instead of throwing.
		/// </summary>
		public UnityWebRequestException WebRequestException => InnerException as UnityWebRequestException;

		protected CloudStorageExceptionBase(string message) : base(message) { }
		protected CloudStorageExceptionBase(string message, Exception inner) : base(message, inner) { }
	}

	public class CloudStorageBackendException : CloudStorageExceptionBase
	{
		public HttpStatusCode StatusCode { get; }

		public CloudStorageBackendException(HttpStatusCode status, string message) : base(message)
		{
			StatusCode = status;
		}
		public CloudStorageBackendException(HttpStatusCode status, string message, Exception inner) : base(message, inner)
		{
			StatusCode = status;
		}
	}
	
	public class CloudStorageNetworkException : CloudStorageExceptionBase
	{
		/// <summary>
		/// This is true only when the message is exactly "Request timeout". Any other wording or
		/// casing counts as a non-timeout network failure.
		/// </summary>
		public bool IsTimeoutError => Message == "Request timeout";

		public CloudStorageNetworkException(string message) : base(message) { }
		public CloudStorageNetworkException(string message, Exception inner) : base(message, inner) { }
	}
	
	public class CloudStorageConflictException : CloudStorageExceptionBase
	{
		public CloudStorageConflictException(string message) : base(message) { }
	}
}
