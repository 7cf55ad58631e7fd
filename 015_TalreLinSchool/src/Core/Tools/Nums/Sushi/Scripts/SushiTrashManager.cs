/*
 * Links sushis to the trash. Each sushi the manager registers is handed to the trash. When the
 * trash destroys a game object carrying a Sushi, OnSushiDestroyed is raised with that sushi.
 * Objects without a Sushi are ignored, and both subscriptions are removed on destroy.
 */
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
	public class SushiTrashManager : MonoBehaviour,
		ISushiDestructor
	{
		[Inject] private ISushiManager sushiManager;

		[SerializeField] private Trash trash;

		public event Action<Sushi> OnSushiDestroyed;

		void Awake()
		{
			sushiManager.OnSushiRegistered += OnSushiRegistered;

			trash.m_EvtDestroyGo.AddListener(OnTrashDestroySushi);
		}

		private void OnSushiRegistered(Sushi sushi)
		{
			trash.RegisterGO(sushi.gameObject);
		}
		private void OnTrashDestroySushi(GameObject destroyedObject)
		{
			var sushi = destroyedObject.GetComponent<Sushi>();

			if (sushi)
			{
				OnSushiDestroyed?.Invoke(sushi);
			}
		}
		
		private void OnDestroy()
		{
			if (sushiManager != null)
			{
				sushiManager.OnSushiRegistered -= OnSushiRegistered;
			}

			if (trash)
			{
				trash.m_EvtDestroyGo.RemoveListener(OnTrashDestroySushi);
			}
		}
	}
}
