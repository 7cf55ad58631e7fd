/*
 * Proxy service that sends "authorization: bearer <token>" on each request, using the token fixed
 * at construction and the base class's default timeout.
 */
using System.Collections.Generic;

namespace Ralvania.CloudStorage.FrontEndProxy
{
	public class CloudStorageFrontEndProxyWithAuthTokenService : CloudStorageFrontEndProxyServiceBase
	{
		public string Token { get; }

		public CloudStorageFrontEndProxyWithAuthTokenService(string token, string uri) : base(uri)
		{
			Token = token;
		}

		protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
		{
			yield return new KeyValuePair<string, string>("authorization", "bearer " + Token);
		}
	}
}
