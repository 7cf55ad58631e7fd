/*
 * Runs a "bin mode" for the statistics views, and while it is on this object's RectTransform
 * pulses. ToggleBinMode flips the mode and passes it to every StatView found under viewsParent and
 * to the StatSaveViewMgr on snapshotsParent's parent. It also locks the add buttons, and Update
 * scales the bin by pulsateCurve while the mode is on. Start fills the view array and the cached
 * RectTransform, so toggling must come after Start has run.
 */
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Activities.StatSandbox
{
	using Views;

	public class StatBin : MonoBehaviour
	{
		[SerializeField]
		private StatView[] TView;

		[SerializeField]
		private AnimationCurve pulsateCurve;

		[SerializeField]
		private float pulsatePeriod;

		private bool on;

		[SerializeField]
		private RectTransform viewsParent;

		[SerializeField]
		private RectTransform snapshotsParent;

		private float timer;

		private RectTransform thisRT;

		private void Start() 
		{
			// The array set in the inspector is replaced here by every StatView under viewsParent,
			// including inactive ones only if GetComponentsInChildren would include them by
			// default.
			TView = viewsParent.GetComponentsInChildren<StatView> ();
			thisRT = transform as RectTransform;
		}

		public void ToggleBinMode()
		{
			on = !on;
			if (on)
			{
				// Remembers when the mode started, so the pulse curve in Update is evaluated from
				// time zero.
				timer = Time.time;
			}
			else
			{
				// Update stops scaling once the mode is off, so the size left by the last pulse
				// frame is reset here.
				thisRT.localScale = Vector3.one;
			}

			foreach(StatView view in TView)
			{
				view.SetBinMode(on);

				var addcategoButton = view.transform.FindInChildren("AddCategoButton", TransformExtension.SearchType.DepthFirst);
				if (addcategoButton)
				{
					addcategoButton.GetComponent<StatCustomButton>().interactable = !on;
				}
			}

			// The "AddNew" child must exist, because Find is dereferenced without a check; a
			// StatCustomButton is preferred, otherwise a Button is expected.
			if (snapshotsParent.Find("AddNew").GetComponent<StatCustomButton>() != null)
			{
				snapshotsParent.Find("AddNew").GetComponent<StatCustomButton>().interactable = !on;
			}
			else
			{
				snapshotsParent.Find("AddNew").GetComponent<Button>().interactable = !on;
			}

			snapshotsParent.parent.GetComponent<StatSaveViewMgr>().SetBinMode(on);
		}

		public void CleanBin()
		{
			if (on)
			{
				ToggleBinMode ();
			}
		}

		private void Update()
		{
			if (on)
			{
				// The value is the elapsed time in periods: with a pulsatePeriod of 2 and 3
				// seconds elapsed it is 1.5, and past 1 the curve's own wrap mode decides the
				// result.
				var val = (Time.time - timer) / pulsatePeriod;
				thisRT.localScale = Vector3.one * pulsateCurve.Evaluate(val);
			}
		}
	}
}
