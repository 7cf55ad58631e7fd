/*
 * Read-write delay, network-error flag, HTTP status code and SingleError settings.
 */
using TalreLin.Net.Http;

namespace Ralvania.CloudStorage.Stubs
{
	public interface INetworkStub
	{
		float Delay { get; set; }
		bool NetworkError { get; set; }
		HttpStatusCode HttpStatusCode { get; set; }
		bool SingleError { get; set; }
	}
}
