/*
 * Keeps an inspector-assigned leader Transform; the class defines no methods that act on it.
 */
using UnityEngine;

namespace TalreLin.School.Stickers.Views.Movable
{
	public class Follower : MonoBehaviour
	{
		[SerializeField]
		private Transform leader;
	}
}
