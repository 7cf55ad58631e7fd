/*
 * Ties a view's visibility to an accessibility group root. When a non-stub manager is injected,
 * visibility changes enable or disable the group. The root's activation check then requires both a
 * visible view and an enabled group.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Accessibility
{
	public class AccessibleUIGroupRootViewAdapter : MonoBehaviour
	{
		[InjectOptional] AccessibilityManager manager;
		[SerializeField] valrovia.ViewSystem.View view;
		[SerializeField] AccessibleUIGroupRoot groupRoot;
		bool enableGroup;

		void Awake()
		{
			if (manager == null) return;
			if (manager.UseStub) return;

			view.OnVisibleChange += OnVisibleChange;

			groupRoot.ShouldActivateContainer = ShouldActivateContainer;
		}

		void Start()
		{
			if (manager == null || manager.UseStub) return;
			// A view that is invisible on start keeps the group disabled until its first
			// visibility change event.
			if (view.Visible == true && view.IsInvisibleOnStart == false)
			{
				EnableGroup(true);
			}
		}

		void OnDestroy()
		{
			view.OnVisibleChange -= OnVisibleChange;
			groupRoot.ShouldActivateContainer -= ShouldActivateContainer;
		}

		public void Initialize(valrovia.ViewSystem.View view, AccessibleUIGroupRoot groupRoot)
		{
			this.view = view;
			this.groupRoot = groupRoot;
		}

		bool ShouldActivateContainer()
		{
			return view.Visible && enableGroup;
		}

		void OnVisibleChange(valrovia.ViewSystem.IView changedView)
		{
			EnableGroup(changedView.Visible);
		}

		void EnableGroup(bool enable)
		{
			enableGroup = enable;
			groupRoot.RefreshNextUpdate();
			// Disabling also deactivates the container at once, rather than waiting for the next
			// refresh.
			if (enable == false)
			{
				groupRoot.DeactivateContainer_Internal();
			}
		}

	}
}
