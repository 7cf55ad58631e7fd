/*
 * Adds a bearer Authorization header with a fixed token to every provider request, after the base
 * X-ClientId header.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.CloudStorage.SasProvider
{
	public class SasProviderWithAuthTokenService : SasProviderService, ISasProviderService
	{
		private readonly string token;

		public SasProviderWithAuthTokenService(string token, string uri, int timeout = 20) : base(uri, timeout)
		{
			this.token = token;

			Uri = uri;
			Timeout = timeout;
		}

		protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
		{
			return base.GetHeaders().Append(new KeyValuePair<string, string>("Authorization", $"bearer {token}"));
		}
	}
}
