/*
 * Holds Unity-serializable settings for a simulated network: a delay, a network-error flag, an
 * HTTP status code and a single-error flag. Each setting is exposed as a read-write property.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using UnityEngine;

namespace Ralvania.CloudStorage.Stubs
{
	[System.Serializable]
	public class NetworkStub : INetworkStub
	{
		public NetworkStub(float delay = 0.05f)
		{
			this.delay = delay;
		}

		public float Delay
		{
			get => delay;
			set => delay = value;
		}

		public bool NetworkError
		{
			get => networkError;
			set => networkError = value;
		}

		public HttpStatusCode HttpStatusCode
		{
			get => httpStatusCode;
			set => httpStatusCode = value;
		}

		public bool SingleError
		{
			get => singleError;
			set => singleError = value;
		}

		[SerializeField]
		private bool networkError = false;

		[SerializeField]
		private bool singleError = false;

		/// <summary>
		/// The 0.5 initializer is replaced whenever the constructor runs, since its default is
		/// 0.05.
		/// </summary>
		[SerializeField]
		private float delay = 0.5f;

		[SerializeField]
		private HttpStatusCode httpStatusCode = HttpStatusCode.OK;
	}
}
