/*
 * Base for the bypass helpers: Start deactivates the GameObject when no AccessibilityManager is
 * injected or it uses the stub. The generic form holds a serialized component.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Accessibility
{
	public abstract class AccessibleBypassComponent<T> : AccessibleBypassComponent where T : Component
	{
		[SerializeField] protected T component;
		public T Component { get { return component; } }
	}

	public abstract class AccessibleBypassComponent : MonoBehaviour
	{
		[InjectOptional] AccessibilityManager manager = null;

		protected virtual void Start()
		{
			if (manager == null || manager.UseStub)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
