/*
 * Entity property for a sliceable sticker pack. Its arrival coroutine sets the Animator's Arrival
 * flag and then waits until FinishArrival is called; without that call the coroutine never
 * completes.
 */
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using System.Collections;
using UnityEngine;
using TalreLin.Entities;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	public class StickerPackView : EntityProperty
	{
		public Sliceable Sliceable => sliceable;

		[SerializeField]
		private Sliceable sliceable;
		
		[SerializeField]
		private Animator animator;

		private bool arrivalFinished;


		public IEnumerator ArrivalAnimation()
		{
			animator.SetBool("Arrival", true);

			arrivalFinished = false;

			yield return new WaitWhile(() => !arrivalFinished);
		}


		public void FinishArrival()
		{
			arrivalFinished = true;
		}
	}
}
