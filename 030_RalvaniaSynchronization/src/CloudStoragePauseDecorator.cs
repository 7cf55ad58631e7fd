/*
 * Works out whether a failed synchronization should pause, and for how long, from the HTTP status
 * of the inner cloud storage backend exception. It leaves acting on that answer to the base
 * decorator. Rate limiting maps to the configured short pause. An oversized request body or URI
 * maps to an unbounded pause. Server-side and storage errors map to the longer configured pause. A
 * 400 whose outer exception message equals the invalid-grant text is also unbounded. Every other
 * fault is reported as not pausable, with a zero span.
 */
using System;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;

namespace Ralvania.Synchronization
{
	public class CloudStoragePauseDecorator : SynchronizerPauseDecorator
	{
	    [Serializable]
	    public class Settings
	    {
	        /// <summary>
	        /// Both durations are in milliseconds and are read each time a fault is classified, so
	        /// changing them affects later faults.
	        /// </summary>
	        public int tooManyRequestsPauseDuration = 5000;
	        public int backendIssuePauseDuration = 15000;
	    }
	    
	    private readonly Settings settings;
	    
		public CloudStoragePauseDecorator(ISynchronizer synchronizer, Settings settings) : base(synchronizer)
		{
		    this.settings = settings;
		}

		protected override bool IsPausableFault(SynchronizationException ex, out TimeSpan timeSpan)
		{
			// Stays zero for every path that returns false.
			timeSpan = TimeSpan.Zero;
		    if (ex.InnerException is CloudStorageBackendException backendException)
		    {
		        switch (backendException.StatusCode)
                {
                    case HttpStatusCode.TooManyRequests:
		                    timeSpan = TimeSpan.FromMilliseconds(settings.tooManyRequestsPauseDuration);
		                    return true;
		                case HttpStatusCode.RequestEntityTooLarge	:
		                case HttpStatusCode.URITooLong:
		                    // TimeSpan.MaxValue is the marker for a pause with no end.
		                    timeSpan = TimeSpan.MaxValue;
		                    return true;
                    case HttpStatusCode.InternalServerError:
                    case HttpStatusCode.BadGateway:
                    case HttpStatusCode.ServiceUnavailable:
                    case HttpStatusCode.GatewayTimeout:
                    case HttpStatusCode.InsufficientStorage:
                    timeSpan = TimeSpan.FromMilliseconds(settings.backendIssuePauseDuration);
                    return true;
		            case HttpStatusCode.BadRequest:
			            // The check is on the outer SynchronizationException's message, not on the
			            // backend exception's, and must match exactly.
			            var isFatal = ex.Message == "Error 400 --> Invalid grant";
			            // A 400 with any other message keeps the zero span and is not pausable.
			            timeSpan = isFatal ? TimeSpan.MaxValue : timeSpan;
			            return isFatal;
		        }
		    }
		    return false;
		}


	}
}
