/*
 * Defines the exceptions the backend layer raises. A common base exposes the wrapped
 * UnityWebRequestException, one type carries an HTTP status for server and emulated errors, and
 * one covers connection failures.
 */
#region Using Directives

using System;

#endregion

namespace VALROVIA.Backend {
    
    public abstract class BackendExceptionBase : Exception {
        
        /// <summary>
        /// Null unless the exception was built with a UnityWebRequestException as its inner
        /// exception.
        /// </summary>
        public Cysharp.Threading.Tasks.UnityWebRequestException WebRequestException {
            get { return InnerException as Cysharp.Threading.Tasks.UnityWebRequestException; }
        }

        protected BackendExceptionBase(string message) : base(message) { }
        protected BackendExceptionBase(string message, Exception inner) : base(message, inner) { }
    }
    
    public class BackendException : BackendExceptionBase {

        /// <summary>
        /// Set once, in the constructors.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        public BackendException(HttpStatusCode status, string message) : base(message) {
            StatusCode = status;
        }

        public BackendException(HttpStatusCode status, string message, Exception inner) : base(message, inner) {
            StatusCode = status;
        }
    }

    public class BackendNetworkException : BackendExceptionBase {
        
        public BackendNetworkException(string message) : base(message) { }
        public BackendNetworkException(string message, Exception inner) : base(message, inner) { }
        
    }
    
}
