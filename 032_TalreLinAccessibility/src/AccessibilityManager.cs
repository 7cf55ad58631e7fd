/*
 * Wraps the scene accessibility manager. Construction first resets its static state. It then
 * either deactivates the manager in stub mode or sets up touch blocking and the default enabled
 * state. Most properties read or write the static manager directly.
 */
namespace TalreLin.Accessibility
{
	public class AccessibilityManager
	{
		public bool UseStub { get; }
		public bool IsEnabled { get { return UAP_AccessibilityManager.IsEnabled(); } }
		public bool IsActived { get { return UAP_AccessibilityManager.IsActive(); } }
		public bool IsTouchBlockerEnabled { get; }
		public bool IsReaderEnabled { get { return UAP_AccessibilityManager.IsReaderEnabled; } set { UAP_AccessibilityManager.IsReaderEnabled = value; } }
		public int SpeechRate { get { return UAP_AccessibilityManager.GetSpeechRate(); } set { UAP_AccessibilityManager.SetSpeechRate(value); } }
		public UAP_AccessibilityManager Manager { get; }

		public AccessibilityManager(UAP_AccessibilityManager manager, bool useStub, bool isEnabled, bool isReaderEnabled, bool isTouchBlockerEnabled = false, bool saveEnabledState = false)
		{
			UAP_AccessibilityManager.ReInitialize();

			Manager = manager;
			UseStub = useStub;
			IsReaderEnabled = isReaderEnabled;
			IsTouchBlockerEnabled = isTouchBlockerEnabled;

			UAP_AccessibilityManager.UseStub = useStub;

			Manager.m_SaveEnabledState = saveEnabledState;
			if (UseStub)
			{
				Manager.gameObject.SetActive(false);
			}
			else
			{
				Manager.m_EditorOverride = false;
				Manager.IsTouchBlockerEnabled = IsTouchBlockerEnabled;
				// Accessibility starts enabled by default when a Windows screen reader is
				// detected, even if isEnabled is false.
				Manager.m_DefaultState = WindowsTTS.IsScreenReaderDetected() || isEnabled;
			}
		}

		public void SetEnable(bool value)
		{
			// Returns early when the state already matches, so EnableAccessibility only runs on a
			// real change.
			if (UAP_AccessibilityManager.IsEnabled() == value) return;
			UAP_AccessibilityManager.EnableAccessibility(value, true);
		}

		public void SetReaderEnabled(bool value)
		{
			IsReaderEnabled = value;
		}
	}
}
