/*
 * Runs a guided tutorial on top of the sandbox scene, but only when the demo manager reports demo
 * mode. Start hides every panel, sets up the top-left quiz button, subscribes to ejections from
 * the Nums pipe group and to slicing, and then shows the intro. The listeners only raise counters
 * and flags. The per-frame code polls them to leave a step and enter Waiting. After each wait it
 * picks the first unfinished step in a fixed order: click the tube, make a value above one, slice,
 * eat, then unlock the quiz. As the steps finish, the quiz button's fill ratio is set to 0.2, 0.4,
 * 0.6, 0.8 and finally 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Zenject;

using TalreLin.NumberRecognitionBox;
using TalreLin.Zenject.SceneContextHierarchy;

using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Menus.ControlPanel.View;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Configs;
using TalreLin.School.Demo;

namespace TalreLin.School.Activities.Mega_Sandbox
{
	public class MegaSandboxDemo : MonoBehaviour
	{
		[Inject]
		protected ConfigBypasser configBypasser;

		[Inject]
		protected Treatments.TreatmentsManager m_TreatmentsManager;

		[Inject]
		DemoManager demoManager;

		[Inject]
		ISceneContextLoader sceneManager;

		[Inject]
		ControlPanelManager controlPanelManager;

		[SerializeField]
		ToolbarView toolbarView;

		[SerializeField]
		MegaSbx TheMainScene;

		[SerializeField]
		DemoHandAnimator m_HandAnimator;

		[SerializeField]
		GameObject PanelIntro;
		[SerializeField]
		GameObject PanelClickOnTube;
		[SerializeField]
		GameObject PanelClickSeveralTimes;
		[SerializeField]
		GameObject PanelSlice;
		[SerializeField]
		GameObject PanelEat;
		[SerializeField]
		GameObject PanelFinal;

		[SerializeField]
		GameObject PanelInfo;
		[SerializeField]
		TextMesh PanelInfoText;

		[SerializeField]
		GameObject PanelClickOnTube_LeftArrow;
		[SerializeField]
		GameObject PanelClickOnTube_RightArrow;

		[SerializeField]
		GameObject ButtonGoToQuiz;
		[SerializeField]
		BT_EndDemo ButtonTopLeftGoToQuiz;
		[SerializeField]
		GameObject ButtonTopLeftToHide;

		/////////////////////
		enum State
		{
			Intro,
			Waiting,
			ClickOnTube,
			ClickSeveralTimes,
			Slice,
			Eat,
			GoToQuiz,

			None
		}
		/// <summary>
		/// Current tutorial step, which Update dispatches on; GoToQuiz has no update branch, so
		/// once it is entered the sequence stops advancing.
		/// </summary>
		State m_State = State.Intro;

		/// <summary>
		/// Time.time when the current state began; the intro's 0.5 s click guard, the 2.5 s retries
		/// and the wait and quiz timers all measure from it.
		/// </summary>
		float m_StateTime = 0;

		/// <summary>
		/// Time.time of the latest Fire1 press, recorded only in demo mode; TestStateWait keeps
		/// Waiting going while the player clicked recently.
		/// </summary>
		float m_LastClickTime = 0;
		/// <summary>
		/// Waiting always lasts at least m_WaitingLengthMin seconds; after that, the idle gap
		/// required since the last click shrinks linearly from m_WaitingLengthAfterClick down to
		/// zero at m_WaitingLengthMax.
		/// </summary>
		float m_WaitingLengthMin = 6;
		float m_WaitingLengthAfterClick = 3.5f;
		float m_WaitingLengthMax = 14;

		/// <summary>
		/// Sum of the rounded values of valuables ejected by the Nums pipe group; zero means the
		/// tube has not been used yet.
		/// </summary>
		int m_TotalValueCreated = 0;

		/// <summary>
		/// Rounded value of the most recent ejection, used to build the localization key for the
		/// name shown in the info panel.
		/// </summary>
		int m_LastNoomCreated = 0;
		int m_NbNoomCreated = 0;
		/// <summary>
		/// Set once any ejected valuable has a raw Value above 1; StartStateSlice clears it again
		/// when no root-level num rounds to 2 or more.
		/// </summary>
		bool m_HasCreatedAValueOverOne = false;

		bool m_PannelGoToQuizOpened = false;


		/// <summary>
		/// Raised by the NumsSlicer and NumsEater events; the slice and eat steps end as soon as
		/// their count is above zero.
		/// </summary>
		int m_NbTimes_HasSliced = 0;
		int m_NbTimes_HasEat = 0;

		/// <summary>
		/// Last valuable passed to CountValuables, so that a valuable reported twice in a row is
		/// counted only once.
		/// </summary>
		ValuableBase m_Patch_LastValuableCreated = null;
		/// <summary>
		/// Static, so it survives scene reloads: on the first demo load in a session the quiz
		/// button is non-interactable outside the editor, and on later loads it is interactable
		/// from the start.
		/// </summary>
		static bool m_SecondPass = false;

		// Use this for initialization
		bool m_IsModeDemo = false;
		void Start()
		{
			m_IsModeDemo = demoManager.IsDemoMode;

			//// Init
			HidePanels();

			//// Buton On top left corner
			ButtonTopLeftGoToQuiz.gameObject.SetActive(false);

			// Everything below, listeners included, is set up only in demo mode; otherwise Update
			// does nothing either.
			if (m_IsModeDemo)
			{
				ButtonTopLeftToHide.SetActive(false);
				ButtonTopLeftGoToQuiz.gameObject.SetActive(true);
				ButtonTopLeftGoToQuiz.SetInteractable(m_SecondPass || Application.isEditor);
				ButtonTopLeftGoToQuiz.SetFillRatio(0);
				ButtonTopLeftGoToQuiz.GetComponent<Button>().onClick.AddListener(OpenPanelGoToQuiz);

				m_SecondPass = true;

				//// Start the intro
				StartStateIntro();
				m_TotalValueCreated = 0;

				//// Add a listener to creation Nums
				TheMainScene.AddPipeListenerToNums(CountValuables);
				// Slicing is counted through the first NumsSlicer found in the scene.
				FindObjectOfType<NumsSlicer>().m_EvtSlice.AddListener(ANoomHasBeenSliced);

				//// Analytics
				m_TreatmentsManager.ReportTreatment(string.Format("DBSchool.Demo{0}.StartNoomSandbox", Analytics.AppInfoUtility.GetVersionMajor()));
				// The coroutine defers setting the pipe input style to the end of this frame,
				// after this frame's Start and Update calls have run.
				StartCoroutine(ForceInputStyle());
			}
			
		}
		IEnumerator ForceInputStyle()
		{
			yield return new WaitForEndOfFrame();
			controlPanelManager.GetComponent<ControlPanelInputController>().SetInputToolStyle(ControlPanelInputPipeController.Style.Pipe);
		}
		// Update is called once per frame
		void Update()
		{
			//// Check if demo
			if (m_IsModeDemo)
			{
				// Clicks are recorded before the wait test, so a click in this frame already
				// counts against the idle gap.
				if (Input.GetButtonDown("Fire1"))
				{
					m_LastClickTime = Time.time;
				}

				//// Always hide the toolbar
				if (toolbarView.gameObject.activeInHierarchy) { toolbarView.gameObject.SetActive(false); }

				//// Do we have waiting ?
				if (TestStateWait()) { return; }

				//// Threre are different states
				if (m_State == State.Waiting)
				{
					// These run in tutorial order, and each returns true only when it switches
					// state, so the first unfinished step wins and finished steps fall through to
					// the next.
					if (StartStateClickOnTube()) { return; }
					if (StartStateClickSeveralTimes()) { return; }
					if (StartStateSlice()) { return; }
					if (StartStateEat()) { return; }
					if (StartStateGoToQuiz()) { return; }
				}

				// These are separate ifs, so a state entered by one handler in this frame is
				// updated by a later handler in the same frame, as when the intro moves to
				// ClickOnTube.
				if (m_State == State.Intro)
				{
					UpdateStateIntro();
				}

				if (m_State == State.ClickOnTube)
				{
					UpdateStateClickOnTube();
				}
				if (m_State == State.ClickSeveralTimes)
				{
					UpdateStateClickSeveralTimes();
				}
				if (m_State == State.Slice)
				{
					UpdateStateSlice();
				}
				if (m_State == State.Eat)
				{
					UpdateStateEat();
				}
			}
		}

		///////////////////////////////// Waiting
		void StartStateWaiting()
		{
			HidePanels();
			m_State = State.Waiting;
			m_StateTime = Time.time;
		}
		/// <summary>
		/// Returns true while the wait should continue. Example: 10 s into the wait the gap is 3.5
		/// × (1 − 4/8) = 1.75 s, so the wait ends once 1.75 s pass without a click. Past 14 s the
		/// gap is negative and the wait ends at once. It returns false outside Waiting so Update
		/// carries on.
		/// </summary>
		bool TestStateWait()
		{
			if (m_State != State.Waiting) { return false; }

			float time = Time.time - m_StateTime;
			if (time > m_WaitingLengthMin)
			{
				float waitingLength = m_WaitingLengthAfterClick  * (1 - (time - m_WaitingLengthMin) / (m_WaitingLengthMax - m_WaitingLengthMin));
				if (Time.time > m_LastClickTime + waitingLength)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			return true;
		}

		void ShowPanelInfo(string text)
		{
			PanelInfo.SetActive(true);
			PanelInfoText.text = text;
			Color currentColor =PanelInfoText.color;
			// Forces full opacity, whatever alpha the text color held before.
			currentColor.a = 1;
			PanelInfoText.color = currentColor;
		}


		///////////////////////////////// State Intro
		void StartStateIntro()
		{
			m_State = State.Intro;
			PanelIntro.SetActive(true);
			m_StateTime = Time.time;
		}

		void UpdateStateIntro()
		{
			// The 0.5 s guard ignores a click that arrives just as the intro appears.
			if (Input.GetButtonDown("Fire1") && Time.time > m_StateTime + 0.5f)
			{
				PanelIntro.SetActive(false);
				StartStateClickOnTube();
			}
		}
		///////////////////////////////// State Click On Tube
		bool StartStateClickOnTube()
		{
			if (m_TotalValueCreated == 0)
			{
				m_State = State.ClickOnTube;
				PanelClickOnTube.SetActive(true);
				PlaceArrowOnTube();
				ShowArrows();
				m_StateTime = Time.time;
				return true;
			}
			return false;
		}
		void UpdateStateClickOnTube()
		{
			// The step ends on the first ejection from the Nums pipe group, the only source that
			// is counted.
			if (m_TotalValueCreated > 0)
			{
				EndStateClickOnTube();
				ButtonTopLeftGoToQuiz.SetFillRatio(0.2f);
			}
		}

		void EndStateClickOnTube()
		{
			HidePanels();
			// StartStateWaiting hides every panel, so the info panel must be shown after it, as
			// below.
			StartStateWaiting();
			string textInfo = AccountServices.Localization.LegacyLocalizationManager.Get("Gym.Demo.MegaSandbox.ThisIs_Start");
			// The localized name comes from a key built from the last rounded value; for example,
			// 3 gives Gym.Demo.Noom3.
			textInfo += " " + AccountServices.Localization.LegacyLocalizationManager.Get("Gym.Demo.Noom" + m_LastNoomCreated.ToString());
			textInfo += AccountServices.Localization.LegacyLocalizationManager.Get("Gym.Demo.MegaSandbox.ThisIs_End");
			// The move hint is added only when exactly one valuable has been ejected so far.
			if (m_NbNoomCreated == 1)
			{
				textInfo += "\n";
				textInfo += AccountServices.Localization.LegacyLocalizationManager.Get("Gym.Demo.MegaSandbox.MoveIt");
			}
			ShowPanelInfo(textInfo);
		}

		///////////////////////////////// State Click Several Times
		bool StartStateClickSeveralTimes()
		{
			// Entered until some ejected valuable exceeds 1, and reached again from the slice and
			// eat steps when they find no usable nums.
			if (!m_HasCreatedAValueOverOne)
			{
				HidePanels();
				m_State = State.ClickSeveralTimes;
				PanelClickSeveralTimes.SetActive(true);
				PlaceArrowOnTube();
				ShowArrows();
				m_StateTime = Time.time;
				return true;
			}
			return false;
		}
		void UpdateStateClickSeveralTimes()
		{
			if (m_HasCreatedAValueOverOne)
			{
				// This reuses EndStateClickOnTube, so this step also ends with the info panel
				// naming the last ejected value.
				EndStateClickOnTube();
				ButtonTopLeftGoToQuiz.SetFillRatio(0.4f);
			}
		}
		///////////////////////////////// State Slice
		bool StartStateSlice()
		{
			if (m_NbTimes_HasSliced > 0) { return false; }

			HidePanels();

			// Only root-level nums whose value rounds to 2 or more can be chosen for slicing.
			Nums ThenumToCut = FindBiggestNumAboveOne();
			if (ThenumToCut == null)
			{
				// Redo
				m_HasCreatedAValueOverOne = false;
				return StartStateClickSeveralTimes();
			}
			else
			{
				m_State = State.Slice;
				m_StateTime = Time.time;
				PanelSlice.SetActive(true);
				m_HandAnimator.StartActionSlice(ThenumToCut);
				return true;
			}
		}

		void UpdateStateSlice()
		{
			if (m_NbTimes_HasSliced > 0)
			{
				HidePanels();
				StartStateWaiting();
				ButtonTopLeftGoToQuiz.SetFillRatio(0.6f);
			}
			//// Retry!
			else if (Time.time > m_StateTime + 2.5f)
			{
				StartStateSlice();
			}
		}

		///////////////////////////////// State Eat
		bool StartStateEat()
		{
			if (m_NbTimes_HasEat > 0) { return false; }

			HidePanels();

			//// Find biggest num
			Nums ThenumToCut = FindBiggestNumAboveOne();
			Nums Num1;
			Nums Num2;
			// Eating needs two root-level nums, and the two largest by raw value are used.
			FindTwoBiggestNums(out Num1, out Num2);

			if (Num1 == null || Num2 == null)
			{
				// Redo
				return StartStateClickSeveralTimes();
			}
			else
			{
				m_State = State.Eat;
				m_StateTime = Time.time;
				PanelEat.SetActive(true);
				m_HandAnimator.StartActionEat(Num1, Num2);
				return true;
			}
		}


		void UpdateStateEat()
		{
			if (m_NbTimes_HasEat > 0)
			{
				HidePanels();
				StartStateWaiting();

				ButtonTopLeftGoToQuiz.SetFillRatio(0.8f);
			}
			//// Retry!
			else if (Time.time > m_StateTime + 2.5f)
			{
				StartStateEat();
			}
		}

		///////////////////////////////// State GoToQuiz
		bool StartStateGoToQuiz()
		{
			// Unlocks the quiz only once, 10 s after the latest state start; when called from
			// Waiting, that start is when the wait began.
			if (!m_PannelGoToQuizOpened && Time.time > m_StateTime +10)
			{
				ButtonTopLeftGoToQuiz.SetInteractable(true);
				ButtonTopLeftGoToQuiz.SetPulse(true);
				ButtonTopLeftGoToQuiz.SetFillRatio(1);
				m_State = State.GoToQuiz;
				m_StateTime = Time.time;
				m_PannelGoToQuizOpened = true;

				return true;
			}
			return false;
		}


		///////////////////////////////// Tools
		List<Nums> FindLNums()
		{
			Nums[] nums = FindObjectsOfType<Nums>();
			List<Nums> res = new List<Nums>(nums.Length);

			//// Find Nums not in inventory
			for (int i = 0; i < nums.Length; i++)
			{
				// Nums parented under another object are left out.
				if (nums[i].transform.parent == null)
				{
					res.Add(nums[i]);
				}
			}
			return res;
		}
		Nums FindBiggestNumAboveOne()
		{
			List<Nums> lNums = FindLNums();

			/// start
			Nums res = null;
			// Starting at 1 means a num must round to 2 or more to be chosen, and null is returned
			// when none does. Example: rounded values 1, 3 and 2 return the num worth 3.
			int resValue = 1;

			for (int i = 0; i < lNums.Count; i++)
			{
				if (Mathf.RoundToInt(lNums[i].Value) > resValue)
				{
					resValue = Mathf.RoundToInt(lNums[i].Value);
					res = lNums[i];
				}
			}
			return res;
		}
		void FindTwoBiggestNums(out Nums _Num1, out Nums _Num2)
		{
			// Both outputs stay null when there are fewer than two root-level nums.
			_Num1 = _Num2 = null;

			List<Nums> lNums = FindLNums();

			/// need al least 2 nums
			if (lNums.Count < 2) { return; }

			/// Sort the first two values
			if (lNums[0].Value > lNums[1].Value)
			{
				_Num1 = lNums[0];
				_Num2 = lNums[1];
			}
			else
			{
				// When the first two values are equal, this branch puts the second list entry in
				// Num1.
				_Num1 = lNums[1];
				_Num2 = lNums[0];
			}

			/// Search the others
			for (int i = 2; i < lNums.Count; i++)
			{
				// Example: raw values 2, 5, 3 start with Num1 = 5 and Num2 = 2; 3 then beats only
				// Num2, so Num2 becomes 3. A value above Num1 pushes the old Num1 down into Num2.
				if (lNums[i].Value > _Num2.Value)
				{
					if (lNums[i].Value > _Num1.Value)
					{
						_Num2 = _Num1;

						_Num1 = lNums[i];
					}
					else
					{
						_Num2 = lNums[i];
					}
				}
			}
		}

		///////////////////////////////// Button Actions
		public void StartLab()
		{
			configBypasser.SetConfigFile("Demo/Gym_Sign_Sandbox_Demo");
			// LoadSceneMode.Single replaces the loaded scenes with the sign sandbox, which is
			// loaded as a sibling scene context.
			sceneManager.LoadSceneAsync("ScSignSbx", LoadSceneMode.Single, LoadSceneRelationship.Sibling);
		}

		/// <summary>
		/// Hooked to the top-left button in Start; it stops the pulse and opens the final panel.
		/// </summary>
		public void OpenPanelGoToQuiz()
		{
			HidePanels();
			PanelFinal.SetActive(true);
			ButtonTopLeftGoToQuiz.SetPulse(false);
		}
		public void ButtonContinue()
		{
			HidePanels();

			//// visible the gotoQuiz Button
			ButtonTopLeftGoToQuiz.gameObject.SetActive(true);
		}

		///////////////////////////////// Listeners
		void ANoomHasBeenSliced(Nums _TheNoom)
		{
			// The sliced noom also gets an eat listener, so eating it counts for the eat step.
			m_NbTimes_HasSliced++;

			AddHasEatenListener(_TheNoom);
		}

		void ANoomHasEaten(Nums _TheNoom)
		{
			m_NbTimes_HasEat++;
		}

		void CountValuables(ValuableBase _vlb)
		{
			//// Patch the multiple values launch!!!
			if (_vlb == m_Patch_LastValuableCreated) { return; }

			m_Patch_LastValuableCreated = _vlb;
			AValuableHasBeenCreated(_vlb);
			AddHasEatenListener(_vlb);
		}

		void AValuableHasBeenCreated(ValuableBase _vlb)
		{
			// The totals use rounded values, while the over-one flag checks the raw Value.
			m_TotalValueCreated += Mathf.RoundToInt(_vlb.Value);
			m_LastNoomCreated = Mathf.RoundToInt(_vlb.Value);
			m_NbNoomCreated++;

			if (_vlb.Value > 1)
			{
				m_HasCreatedAValueOverOne = true;
			}
		}

		void AddHasEatenListener(ValuableBase _vlb)
		{
			// The NumsEater is looked up on the object first and then in its children.
			NumsEater ne = _vlb.GetComponent<NumsEater>();
			if (ne == null) { ne = _vlb.GetComponentInChildren<NumsEater>(); }
			ne.m_EvtHasEaten.AddListener(ANoomHasEaten);
		}


		///////////////////////////////// Tools
		void HidePanels()
		{
			// Called on every state change; besides the panels, it also hides the arrows and the
			// hand animator's dotted line.
			PanelIntro.SetActive(false);
			PanelClickOnTube.SetActive(false);
			PanelClickSeveralTimes.SetActive(false);
			PanelSlice.SetActive(false);
			PanelEat.SetActive(false);
			PanelFinal.SetActive(false);
			PanelInfo.SetActive(false);

			PanelClickOnTube_LeftArrow.SetActive(false);
			PanelClickOnTube_RightArrow.SetActive(false);

			m_HandAnimator.HideDotedLine();
		}
		void PlaceArrowOnTube()
		{
			Vector3 posT = new Vector3(0, 0, 0);
			posT = TheMainScene.GetPipeNumPosition();
			// The arrow sits at a fixed offset of (1, -4, 0) from the Nums pipe group's position.
			PanelClickOnTube_LeftArrow.transform.position = posT + new Vector3(1, -4, 0);
		}
		void ShowArrows()
		{
			// Only the left arrow is shown; the right one stays hidden, as HidePanels left it.
			PanelClickOnTube_LeftArrow.SetActive(true);
		}
	}

}
