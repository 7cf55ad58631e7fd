/*
 * Keeps a set of PipeVlb pipes under one root, with only pipeList[m_CurrentIdx] active, and lets
 * the user cycle through them with animated switches run by an ActionMgr that Update ticks. Pipes
 * come from the scene list, from Init's prefab list or from AddPipe, or Configure rebuilds them
 * from a MultiplePipeConfig. Each pipe's eject events are forwarded through this component's own
 * events, and each pipe is registered with the receptacle. The filtering setters and the static
 * helpers drop pipes, then hide all of them, show the first and reset the index. The wheel and bar
 * objects form a switcher that is shown only when more than one pipe exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Events;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes {
	/// <summary>
	/// Represent a base pipe for multipiping
	/// Agregate the pipe components
	/// </summary>
	public class MultiPipeBase : MonoBehaviour, IConfigurable {
		/// <summary>
		/// Init and Configure instantiate through this so the new prefabs get their dependencies
		/// injected.
		/// </summary>
		[Inject]
		IInstantiator instantiator;

		/// <summary>
		/// SetXAnchor moves this anchor, and Start copies its viewport x to the receptacle when
		/// m_ForceReceptaclePos is set.
		/// </summary>
		public GUIAnchor m_GAnchor;
		[SerializeField]
		private bool m_ForceReceptaclePos = true;
		[SerializeField]
		private Touchable m_Tch;
		[SerializeField]
		private GameObject m_RootPipe;

		[SerializeField]
		private PipeReceptacle m_Receptacle;

		[SerializeField]
		private List<PipeVlb> pipeList = new List<PipeVlb>();

		/// <summary>
		/// m_Roue spins during every switch. m_PetiteRoue turns the opposite way for next switches
		/// and m_PetiteRouePrec for previous ones, and together with m_Barre they form the
		/// switcher.
		/// </summary>
		[SerializeField]
		private GameObject m_Roue, m_PetiteRoue, m_PetiteRouePrec, m_Barre;
		[SerializeField]
		private bool m_InitOnStart;
		[SerializeField]
		private List<PipeVlb> m_LPipeToInstantiate;
		/// <summary>
		/// Set as soon as HidePipe queues its animation, so repeated Hide calls are ignored until
		/// ShowPipe clears it.
		/// </summary>
		private bool m_IsHide;
		private ActionMgr m_ActMgr = new ActionMgr();
		private int m_CurrentIdx = 0;

		public List<PipeVlb> PipeList => pipeList;

		/// <summary>
		/// Set by Switch_LL and cleared by the final step of ActNext or ActPrec, so no new switch
		/// starts while one is animating.
		/// </summary>
		private bool m_IsSwitching = false;
		[SerializeField]
		private PipeVlb m_PipePrefab;
		public EventCpt m_EvtEject;
		public EventGO m_EvtEjectGo;
		public EventVlb m_EvtEjectVlb;
		public UnityEvent m_EvtSwitch;

		public UnityEvent m_EvtSwitchTouch;

		//Valuable manager
		public ValuableMgr m_VlbMgr;
		public BoxCollider m_BornBox;

		/// <summary>
		/// Duplicates are pruned before Init appends instantiated pipes, and Init runs before the
		/// loop below so those pipes also get listeners, the valuable manager, the born box and
		/// receptacle registration. EjectedCpt and EjectedVlb both listen to the same component
		/// event, so one ejection raises both m_EvtEject and m_EvtEjectVlb.
		/// </summary>
		private void Start() {
			ClearPipesExceptFirst();
			if (m_InitOnStart)
				Init();
			m_ActMgr.Start();
			m_Tch.m_TouchDown += OnTouch;

			if (pipeList.Count > 0)
				pipeList[m_CurrentIdx].gameObject.SetActive(true);
			foreach (PipeVlb p in pipeList) {
				p.m_EvtEjectCpt.AddListener(EjectedCpt);
				p.m_EvtEjectCpt.AddListener(EjectedVlb);
				p.m_EvtEject.AddListener(EjectedGo);
				if (m_VlbMgr != null)
					p.ValuableMgr = m_VlbMgr;
				if (m_BornBox != null)
					p.BornBox = m_BornBox;
			}
			if (m_Receptacle != null) {
				//Force the X position
				if (m_ForceReceptaclePos)
					m_Receptacle.m_GAnchor.m_ViewportPosition.x = m_GAnchor.m_ViewportPosition.x;
				for (int i = 0; i < pipeList.Count; i++) {
					m_Receptacle.RegisterPipe(pipeList[i]);
				}
			}
			ShowSwitcher(pipeList.Count > 1);
		}

		public void SetXAnchor(float _x) {
			m_GAnchor.m_ViewportPosition.x = _x;
			m_GAnchor.RefreshPos();
			if (m_Receptacle != null) {
				m_Receptacle.m_GAnchor.m_ViewportPosition.x = _x;
				m_Receptacle.m_GAnchor.RefreshPos();
			}
		}

		/// <summary>
		/// Slides the active pipe 6 local units up over 0.35 s and hides the switcher when the
		/// slide starts; ShowPipe mirrors this 6 units down. Both start from the position at the
		/// time of the call.
		/// </summary>
		public void HidePipe() {
			if (!m_IsHide) {
				PipeBase CurrentPipe = pipeList[m_CurrentIdx];
				var start = CurrentPipe.transform.localPosition;
				var end = CurrentPipe.transform.localPosition + new Vector3(0, 6, 0);

				ActionSerie actSerie = new ActionSerie();
				ActionDelegate actDelegate = new ActionDelegate();

				actDelegate.StartActionEvent += delegate {
					ShowSwitcher(false);
				};

				var ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, start, end, .35f);
				ActInt.m_UpdateValue += delegate {
					CurrentPipe.transform.localPosition = ActInt.GetValue();
				};
				m_IsHide = true;
				actSerie.AddAction(actDelegate);
				actSerie.AddAction(ActInt);
				m_ActMgr.Add(actSerie);
			}
		}

		public void ShowPipe() {
			if (m_IsHide) {
				PipeBase CurrentPipe = pipeList[m_CurrentIdx];
				var start = CurrentPipe.transform.localPosition;
				var end = CurrentPipe.transform.localPosition + new Vector3(0, -6, 0);

				ActionSerie actSerie = new ActionSerie();
				ActionDelegate actDelegate = new ActionDelegate();

				actDelegate.StartActionEvent += delegate {
					ShowSwitcher(pipeList.Count > 1);
				};

				var ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, start, end, .35f);
				ActInt.m_UpdateValue += delegate {
					CurrentPipe.transform.localPosition = ActInt.GetValue();
				};
				m_IsHide = false;
				actSerie.AddAction(actDelegate);
				actSerie.AddAction(ActInt);
				m_ActMgr.Add(actSerie);
			}
		}

		/// <summary>
		/// Instantiates each prefab of m_LPipeToInstantiate under m_RootPipe, inactive, with
		/// Unity's "(Clone)" suffix removed so MajPipes can match it by name. It attaches no
		/// listeners itself; Start does that for the pipes in the list.
		/// </summary>
		public void Init() {
			if (m_LPipeToInstantiate.Count > 0) {
				for (int i = 0; i < m_LPipeToInstantiate.Count; i++) {
					PipeVlb pipeVlb = instantiator.InstantiatePrefabForComponent<PipeVlb>(m_LPipeToInstantiate[i]);
					pipeVlb.gameObject.name = (pipeVlb.gameObject.name.Replace("(Clone)", ""));
					pipeVlb.transform.parent = m_RootPipe.transform;
					pipeVlb.transform.localPosition = Vector3.zero;
					pipeVlb.gameObject.SetActive(false);
					AddPipeToList(pipeVlb);
				}
			}
		}

		/// <summary>
		/// Reparents and resets the given pipe, wires its events and shared references as Start
		/// does, and registers it with the receptacle. It is made active only when the list was
		/// empty, so the first pipe added becomes the visible one at index 0.
		/// </summary>
		public void AddPipe(PipeVlb _pipe)
		{
			_pipe.gameObject.name = (_pipe.gameObject.name.Replace("(Clone)", ""));
			_pipe.transform.parent = m_RootPipe.transform;
			_pipe.transform.localPosition = Vector3.zero;
			_pipe.transform.localRotation = Quaternion.identity;
			_pipe.gameObject.SetActive(false);
			_pipe.m_EvtEjectCpt.AddListener(EjectedCpt);
			_pipe.m_EvtEjectCpt.AddListener(EjectedVlb);
			_pipe.m_EvtEject.AddListener(EjectedGo);
			if (m_VlbMgr != null)
				_pipe.ValuableMgr = m_VlbMgr;
			if (m_BornBox != null)
				_pipe.BornBox = m_BornBox;
			if (m_Receptacle != null)
			{
				m_Receptacle.RegisterPipe(_pipe);
			}

			if (pipeList.Count == 0)
			{
				_pipe.gameObject.SetActive(true);
			}


			AddPipeToList(_pipe);

			if (pipeList.Count > 1)
				ShowSwitcher(true);
		}

		/// <summary>
		/// Additions and removals go through these helpers so the previous wheel is re-checked for
		/// the two-pipe case.
		/// </summary>
		private void AddPipeToList(PipeVlb _pipe)
		{
			pipeList.Add(_pipe);
			HidePetiteRouePrecIfOnlyTwoPipes();
		}

		private void RemovePipeFromList(int _pipeIndex)
		{
			// Removal is by value, so with duplicate entries the first matching one goes.
			PipeVlb pipeToRemove = pipeList[_pipeIndex];
			pipeList.Remove(pipeToRemove);

			HidePetiteRouePrecIfOnlyTwoPipes();
		}


		/// <summary>
		/// Destroys the root's children and empties the list; m_CurrentIdx and the switcher stay as
		/// they were.
		/// </summary>
		public void ClearPipes() {
			m_RootPipe.ClearAllChild();
			pipeList.Clear();
		}

		/// <summary>
		/// Clear all pipes except the first if duplicate components (@bug : Init & pipe in Scene)
		/// </summary>
		private void ClearPipesExceptFirst() {
			// Iterates a copy so pipeList can shrink during the loop. Only an entry equal to the
			// one just before it is removed, so [A, A, B] becomes [A, B].
			List<PipeVlb> tmp = pipeList.ToList();
			PipeVlb last = null;
			for (int i = 0; i < tmp.Count; i++) {
				if (tmp[i] == last)
					pipeList.Remove(tmp[i]);
				else
					last = tmp[i];
			}
			ShowSwitcher(tmp.Count > 1);
		}

		void Update() {
			m_ActMgr.Update();
		}

		private void OnTouch() {
			SwitchNext();
		}

		/// <summary>
		/// Cancels every pipe's pending touch count so nothing is ejected in the middle of a
		/// switch.
		/// </summary>
		public void CancelPipes()
		{
			pipeList.Clean();
			for (int i = 0; i < pipeList.Count; i++) {
				pipeList[i].Cancel();
			}
        }
		
		/// <summary>
		/// Pipes are cancelled and m_EvtSwitch is raised before the action is built, and
		/// m_IsSwitching stays true until that action's last delegate runs.
		/// </summary>
		public void Switch_LL(Func<ActionBase> _func)
		{
			CancelPipes();

			if(m_EvtSwitch != null)
				m_EvtSwitch.Invoke();

			m_IsSwitching = true;
			m_ActMgr.Add(_func());
		}

		public void SwitchNext()
		{
			if (pipeList.Count > 1 && !m_IsSwitching) {
				if(m_EvtSwitchTouch != null)
					m_EvtSwitchTouch.Invoke();

				Switch_LL(ActNext);
			}
		}

		public void SwitchPPrec() {
			if (pipeList.Count > 1 && !m_IsSwitching) {
                if (m_EvtSwitchTouch != null)
                    m_EvtSwitchTouch.Invoke();

                Switch_LL(ActPrec);
			}
		}

		/// <summary>
		/// Wraps forward: with 3 pipes, index 2 goes to (2 + 1) % 3 = 0. NextIdx is captured when
		/// the action is built, and the delegate runs after the animation to hide the old pipe,
		/// commit the index and release the switch lock.
		/// </summary>
		protected virtual ActionBase ActNext() {
			ActionSerie actSerie = new ActionSerie();

			int NextIdx = (m_CurrentIdx + 1) % pipeList.Count;

			ActionDelegate actDelegate = new ActionDelegate();
			actDelegate.StartActionEvent += delegate {
				pipeList[m_CurrentIdx].gameObject.SetActive(false);
				m_CurrentIdx = NextIdx;
				m_IsSwitching = false;
			};

			actSerie.AddAction(ActSwitch(m_CurrentIdx, NextIdx, m_PetiteRoue));
			actSerie.AddAction(actDelegate);
			return actSerie;
		}

		protected virtual ActionBase ActPrec() {
			ActionSerie actSerie = new ActionSerie();

			// Wraps backward: from index 0 with 3 pipes, -1 becomes 2.
			int NextIdx = m_CurrentIdx - 1;
			if (NextIdx < 0)
				NextIdx = pipeList.Count - 1;

			ActionDelegate actDelegate = new ActionDelegate();
			actDelegate.StartActionEvent += delegate {
				pipeList[m_CurrentIdx].gameObject.SetActive(false);
				m_CurrentIdx = NextIdx;
				m_IsSwitching = false;
			};

			actSerie.AddAction(ActSwitch(m_CurrentIdx, NextIdx, m_PetiteRouePrec));
			actSerie.AddAction(actDelegate);
			return actSerie;
		}

		/// <summary>
		/// The current pipe rises 3 units in 0.35 s and is swapped for the next pipe, which waits
		/// at that raised spot and then descends 0.35 s back to the start point. Example: current
		/// goes y 0 to 3, next goes 3 to 0. In parallel the main wheel turns 0 to 360 degrees and
		/// the given small wheel turns the opposite way over 0.7 s, so both tracks end together.
		/// </summary>
		protected virtual ActionBase ActSwitch(int _currentID, int _nextID, GameObject _roue) {
			PipeBase CurrentPipe = pipeList[_currentID];
			PipeBase NextPipe = pipeList[_nextID];

			ActionSerie actSerie = new ActionSerie();

			var start = CurrentPipe.transform.localPosition;
			var end = CurrentPipe.transform.localPosition + new Vector3(0, 3, 0);
			// Placed before it is activated so it appears at the top of the slide.
			NextPipe.transform.localPosition = end;

			var ActIntR = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadInOut, 0, 360, .7f);
			ActIntR.m_UpdateValue += delegate
			{
				m_Roue.transform.localRotation = Quaternion.Euler(0, 0, ActIntR.GetValue());
				_roue.transform.localRotation = Quaternion.Euler(0, 0, -ActIntR.GetValue());
			};

			var ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, start, end, .35f);
			ActInt.m_UpdateValue += delegate {
				CurrentPipe.transform.localPosition = ActInt.GetValue();
			};

			ActionDelegate actDelegate = new ActionDelegate();
			actDelegate.StartActionEvent += delegate {
				NextPipe.gameObject.SetActive(true);
				CurrentPipe.gameObject.SetActive(false);
			};

			var ActInt2 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.Linear, end, start, .35f);
			ActInt2.m_UpdateValue += delegate {
				NextPipe.transform.localPosition = ActInt2.GetValue();
			};

			ActionSerie actSerie2 = new ActionSerie();
			actSerie2.AddAction(ActInt);
			actSerie2.AddAction(actDelegate);
			actSerie2.AddAction(ActInt2);

			ActionParallel actP = new ActionParallel();
			actP.AddAction(actSerie2);
			actP.AddAction(ActIntR);

			actSerie.AddAction(actP);
			return actSerie;
		}

		/// <summary>
		/// Accepts only MultiplePipeConfig; Configure depends on this check, since its cast gives
		/// null for any other config.
		/// </summary>
		public bool CanConfig(IConfig _conf) {
			return (_conf as MultiplePipeConfig) != null;
		}

		/// <summary>
		/// Builds one pipe from m_PipePrefab per PipeVlbConfig, each with its own container
		/// instance at local z 5 under it. Pending actions are then cleared and the index and
		/// switch lock reset, which drops any animation in progress. The switcher is not updated
		/// here.
		/// </summary>
		public void Configure(IConfig _config) {
			MultiplePipeConfig conf = _config as MultiplePipeConfig;
			m_RootPipe.ClearAllChild();
			pipeList.Clear();
			for (int i = 0; i < conf.Pipes.Count; i++) {
				PipeVlb instantiatedPipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(m_PipePrefab);
				ValuableContainer instantiatedContainer = instantiator.InstantiatePrefabForComponent<ValuableContainer>(m_PipePrefab.VlbCtn);
				instantiatedContainer.transform.SetParent(instantiatedPipe.transform);
				instantiatedContainer.transform.localPosition = new Vector3(0, 0, 5);
				instantiatedPipe.VlbCtn = instantiatedContainer;
				instantiatedPipe.transform.parent = m_RootPipe.transform;
				instantiatedPipe.transform.localPosition = Vector3.zero;
				instantiatedPipe.transform.localScale = Vector3.one;
				instantiatedPipe.Configure(conf.Pipes[i]);
				instantiatedPipe.gameObject.SetActive(false);
				AddPipeToList(instantiatedPipe);
				instantiatedPipe.m_EvtEjectCpt.AddListener(EjectedCpt);
				instantiatedPipe.m_EvtEjectCpt.AddListener(EjectedVlb);
				instantiatedPipe.m_EvtEject.AddListener(EjectedGo);
				if (m_VlbMgr != null)
					instantiatedPipe.ValuableMgr = m_VlbMgr;
				if (m_BornBox != null)
					instantiatedPipe.BornBox = m_BornBox;
			}
			m_ActMgr.Clear();
			m_CurrentIdx = 0;
			m_IsSwitching = false;
			if (pipeList.Count > 0)
				pipeList[0].gameObject.SetActive(true);

			if (m_Receptacle != null)
			{
				for (int i = 0; i < pipeList.Count; i++)
				{
					m_Receptacle.RegisterPipe(pipeList[i]);
				}
			}
		}

		/// <summary>
		/// Collects each pipe's config in list order; a config that is not a PipeVlbConfig is
		/// stored as null by the cast.
		/// </summary>
		public IConfig GetConfig() {
			MultiplePipeConfig conf = new MultiplePipeConfig();
			for (int i = 0; i < pipeList.Count; i++) {
				conf.Pipes.Add(pipeList[i].GetConfig() as PipeVlbConfig);
			}
			return conf;
		}

		private void EjectedCpt(Component _cpt) {
            if (m_EvtEject != null) {
				m_EvtEject.Invoke(_cpt);
            }
		}

		private void EjectedGo(GameObject _go) {
			if (m_EvtEjectGo != null) {
				m_EvtEjectGo.Invoke(_go);
			}
		}

		private void EjectedVlb(Component _vlb) {
			if (m_EvtEjectVlb != null) {
				// Components that are not ValuableBase are forwarded as null.
				m_EvtEjectVlb.Invoke(_vlb as ValuableBase);
			}
		}

		/// <summary>
		/// Applies the value to every listed pipe, whether active or not.
		/// </summary>
		public void SetForceValue(int _value) {
			for (int i = 0; i < pipeList.Count; i++) {
				pipeList[i].SetForceValue(_value);
			}
		}

		public void SetUseContainer(bool _value)
		{
			for (int i = 0; i < pipeList.Count; i++)
			{
				pipeList[i].UseContainer = _value;
			}
		}

		public void SetAllowExplode(bool _value)
		{
			for (int i = 0; i < pipeList.Count; i++)
			{
				pipeList[i].AllowExplode = _value;
			}
		}

		/// <summary>
		/// Removes each pipe whose ForceValue exceeds _value and gives the others that MaxAtOnce;
		/// -1 skips filtering and is passed to every pipe. The decrement keeps i on the element
		/// shifted into the freed slot. Example: ForceValues 1, 5, 10 with _value 5 keep the first
		/// two. Then the first survivor is shown at index 0, or this object is deactivated if none
		/// remain.
		/// </summary>
		public void SetMaxAtOnceValue(int _value) {

			for (int i = 0; i < pipeList.Count; i++) {
				if (_value != -1) {
					if(pipeList[i].ForceValue > _value)
					{
						pipeList[i].gameObject.SetActive(false);
						
						//Remove pipe
						RemovePipeFromList(i);
						i--;
					}
					else
					{
						pipeList[i].MaxAtOnce = _value;
					}
				}
				else {
					pipeList[i].MaxAtOnce = _value;
				}
			}

			if (pipeList.Count > 0)
			{
				for (int i = 0; i < pipeList.Count; i++) {
					pipeList[i].gameObject.SetActive(false);
				}

				m_CurrentIdx = 0;
				pipeList[0].gameObject.SetActive(true);
				ShowSwitcher(pipeList.Count > 1);
			}
			else
				gameObject.SetActive(false);
		}

		/// <summary>
		/// Same filtering as SetMaxAtOnceValue, but kept pipes receive MaxValue.
		/// </summary>
		public void SetMaxValue(int _value) {

			for (int i = 0; i < pipeList.Count; i++) {
				if (_value != -1) {
					if (pipeList[i].ForceValue > _value)
					{
						pipeList[i].gameObject.SetActive(false);
						
						//Remove pipe
						RemovePipeFromList(i);
						i--;
					}
					else
						pipeList[i].MaxValue = _value;
				}
				else
				{
					pipeList[i].MaxValue = _value;
				}
			}

			if (pipeList.Count > 0)
			{
				for (int i = 0; i < pipeList.Count; i++) {
					pipeList[i].gameObject.SetActive(false);
				}

				m_CurrentIdx = 0;
				pipeList[0].gameObject.SetActive(true);
				ShowSwitcher(pipeList.Count > 1);
			}
			else
				gameObject.SetActive(false);
		}

		public void ShowSwitcher(bool _value) {
			m_PetiteRoue.SetActive(_value);
			m_PetiteRouePrec.SetActive(_value);
			// Runs after both wheels are set so the two-pipe rule can override the previous wheel.
			HidePetiteRouePrecIfOnlyTwoPipes();
			m_Barre.SetActive(_value);
		}

		/// <summary>
		/// Only two pipes are displayed = keep only the 'next' pipe switcher !
		/// </summary>
		public void HidePetiteRouePrecIfOnlyTwoPipes()
		{
			// With exactly two pipes, next and previous lead to the same pipe. Otherwise the
			// previous wheel follows the next wheel's activeInHierarchy, which is false while this
			// object is inactive.
			if (pipeList.Count == 2)
			{
				m_PetiteRouePrec.SetActive(false);
			}
			else
			{
				m_PetiteRouePrec.SetActive(m_PetiteRoue.activeInHierarchy);
			}
		}

		public bool SwitcherIsVisible()
		{
			// activeInHierarchy, so this is false whenever this object or a parent is inactive.
			return m_PetiteRoue.activeInHierarchy;
		}


		/// <summary>
		/// Keeps only the configs whose Name is in _pipes and rebuilds through Configure. Example:
		/// pipes A, B, C with _pipes [A, C] rebuild two pipes and return true. When none match, the
		/// current pipes stay and the result is false.
		/// </summary>
		public static bool ConfigureMPipe(MultiPipeBase _mP, List<string> _pipes) {
			bool valid = false;
			MultiplePipeConfig conf = _mP.GetConfig() as MultiplePipeConfig;
			for (int i = 0; i < conf.Pipes.Count; i++) {
				if (!_pipes.Contains(conf.Pipes[i].Name)) {
					conf.Pipes.RemoveAt(i);
					i--;
				}
			}
			if (conf.Pipes.Count > 0) {
				_mP.Configure(conf);
				valid = true;
			}
			// Configure leaves the switcher alone, so it is refreshed here for either outcome.
			_mP.ShowSwitcher(_mP.pipeList.Count > 1);
			return valid;
		}

		/// <summary>
		/// Filters the existing pipes in place by GameObject name, deactivating and dropping those
		/// not listed, then shows the first survivor at index 0; nothing is destroyed or
		/// reconfigured.
		/// </summary>
		public static void MajPipes(MultiPipeBase _mP, List<string> _pipes) {
			for (int i = 0; i < _mP.pipeList.Count; i++) {
				if (!_pipes.Contains(_mP.pipeList[i].gameObject.name)) {
					_mP.pipeList[i].gameObject.SetActive(false);
					_mP.pipeList.RemoveAt(i);
					i--;
				}
			}
			for (int i = 0; i < _mP.pipeList.Count; i++) {
				_mP.pipeList[i].gameObject.SetActive(false);
			}
			_mP.m_CurrentIdx = 0;
			if (_mP.pipeList.Count > 0)
				_mP.pipeList[0].gameObject.SetActive(true);
			_mP.ShowSwitcher(_mP.pipeList.Count > 1);
		}
	}

}
