/*
 * Declares a serializable UnityEvent that carries a ValuableBase argument, so handlers can be
 * wired up in the inspector.
 */
using TalreLin.School.Core.Tools.EntitySystem.Manager;
using TalreLin.School.Core.Tools.Pipes2D;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;
using IInstantiator = Zenject.IInstantiator;

namespace TalreLin.School.Core.Tools.Pipes
{
	[System.Serializable]
	public class EventVlb : UnityEngine.Events.UnityEvent<ValuableBase> { }
}
