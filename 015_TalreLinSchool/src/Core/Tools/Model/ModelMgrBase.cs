/*
 * Tracks registered valuables and builds, refreshes and locks models from groups of adjacent
 * valuables. Registering a valuable subscribes to its value-change, drag and avoidance events.
 * Each event either destroys the active model containing the valuable or re-tests its
 * neighbourhood. A neighbour map keeps each valuable's last adjacent group, so the cluster it left
 * is re-tested after it moves. Subclasses decide validity through ModelIsRight. Locking a model
 * moves it to the locked list, strips physics from its pieces and turns its X into an answerable
 * slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using TalreLin.School.Core.Valuables.Scripts;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Activities.NoomModel2_Sandbox;
using UnityEngine.Events;
using Zenject;

namespace TalreLin.School.Core.Tools.Model {
    public class ModelMgrBase : MonoBehaviour {
        [SerializeField]
		protected bool m_VerticalModels = true;

		public List<ValuableBase> m_LVlb = new List<ValuableBase>();
		public List<ModelBase> m_LModel = new List<ModelBase>();
		public List<ModelBase> m_LModelLocked = new List<ModelBase>();

		[Inject]
		protected IInstantiator instantiator;

        [SerializeField]
        private ModelBase m_ModelPrefab;
		[SerializeField]
		private GameObject m_Root;
        public EventGO m_EvtNewModel;

		public Action<ModelBase> m_OnNewModel;
		public Action<ModelBase> m_OnModelDestroyed;

		/// <summary>
		/// Maps each valuable to the members of the adjacent group it was last seen in.
		/// TestModel_LL keeps these entries symmetric.
		/// </summary>
		private Dictionary<ValuableBase, List<ValuableBase>> m_DNeighboors = new Dictionary<ValuableBase, List<ValuableBase>>();

		public SlotPointi m_SltP;
		public SlotPointi m_SltPH;

		public void RegisterVlb(GameObject _go) {
			ValuableBase vlb = _go.GetComponentRecu<ValuableBase>();
			if (vlb != null) {
				RegisterVlb_LL(vlb);
			}
		}
		public void RegisterVlb(ValuableBase _vlb) {
			RegisterVlb_LL(_vlb);
		}
		private void RegisterVlb_LL(ValuableBase _vlb) {
			// A null or already registered valuable is ignored, so events are never subscribed
			// twice for it.
			if (_vlb != null && !m_LVlb.Contains(_vlb)) {
				m_LVlb.Add(_vlb);

				_vlb.m_OnValueChangeVlb += RefreshModels_LL;
				_vlb.m_OnValueChangeVlb += TestModel_LL;

				Dragable dragable = _vlb.gameObject.GetComponentRecu<Dragable>();
				ModelNumsAvoidance rjct = _vlb.GetComponent<ModelNumsAvoidance>();
				if (dragable != null) {
					dragable.m_TouchUpTch += TestModel;
					dragable.m_OnNewPos += RefreshModels;
				}

				if (rjct != null) {
					rjct.m_OnRjctTch += TestModel;
				}
				// After the events are wired, the valuable is moved under m_Root, its stale model
				// is dropped if it is draggable, and it is tested at once.
				_vlb.transform.parent = m_Root.transform;

				if (dragable != null) {
					RefreshModels(dragable);
				}
				TestModel_LL(_vlb);
			}
		}

		//Retrieve a valuable from a touchable
        private ValuableBase GetVlbFromTch(Touchable _tch) {
            ValuableBase answer = null;

            AppUtils.CleanListMh<ValuableBase>(m_LVlb);
            for (int i = 0; i < m_LVlb.Count; i++) {
                if (m_LVlb[i].gameObject == _tch.GetRoot()) {
                    answer = m_LVlb[i];
                    break;
                }
            }
            return answer;
        }

        private void TestModel(Touchable _tch) {
			FuncVlbFromTch(_tch, TestModel_LL);
		}
        private void TestModel_LL(ValuableBase _vlb) {
            AppUtils.CleanListMh<ValuableBase>(m_LVlb);
            List<ValuableBase> lvlb = null;
			if (m_VerticalModels) {
				// Vertical mode collects adjacent valuables by column and horizontal mode by line,
				// matching the grouping used by ModelIsRight.
				lvlb = ModelUtils.GetAdjacentVlb(_vlb, m_LVlb);
			}
			else {
				lvlb = ModelUtils.GetAdjacentLinesVlb(_vlb, m_LVlb);
			}

            bool creaMd = TestModel_LLL(lvlb);

            // If no new model was made, any active model that holds a member of the group is
            // destroyed, because the group no longer forms it.
            if (!creaMd) {
                for (int i = 0; i < lvlb.Count; i++) {
                    RefreshModels_LL(lvlb[i]);
                }
            }
            // If the valuable had neighbours before, its old cluster is re-tested. Each pending
            // neighbour's current group is tested once, and that group's members are then removed
            // from the pending list so they are not tested again.
            if (m_DNeighboors.ContainsKey(_vlb)) {
				List<ValuableBase> _lvlb = m_DNeighboors[_vlb];
				_lvlb.Remove(_vlb);
				while (_lvlb.Count > 0) {
					ValuableBase vlbN0 = _lvlb[0];
					List<ValuableBase> _vlbN = m_VerticalModels ? ModelUtils.GetAdjacentVlb(vlbN0, m_LVlb) : ModelUtils.GetAdjacentLinesVlb(vlbN0, m_LVlb);
					TestModel_LLL(_vlbN);
					for (int j = 0; j < _vlbN.Count; j++) {
						_lvlb.Remove(_vlbN[j]);
					}
					_lvlb.Remove(vlbN0);
				}
			}
            else {
                m_DNeighboors.Add(_vlb, new List<ValuableBase>());
            }
            // The new group is stored for this valuable. Each member then gets its own copy of the
            // group, with itself replaced by this valuable.
            m_DNeighboors[_vlb] = lvlb;
            for (int i = 0; i < lvlb.Count; i++) {
                List<ValuableBase> lVlbN = new List<ValuableBase>(lvlb);
                lVlbN.Remove(lvlb[i]);
                lVlbN.Add(_vlb);
                if (!m_DNeighboors.ContainsKey(lvlb[i])) {
                    m_DNeighboors.Add(lvlb[i], new List<ValuableBase>());
                }
                m_DNeighboors[lvlb[i]] = lVlbN;
            }
        }
        public bool TestModel_LLL(List<ValuableBase> _lvlb) {
            // A model is created only when no active or locked model already holds any member and
            // the subclass accepts the group.
            bool answer = !AnyModelContain(_lvlb) && ModelIsRight(_lvlb);
            if (answer) {
                ModelBase md = CreateModel(_lvlb);
                AddModel(md);
            }

            return answer;
        }
        private bool AnyModelContain(List<ValuableBase> _lvlb) {
            bool answer = false;
            for (int i = 0; i < _lvlb.Count; i++) {
                // The OR accumulates over every member, so a single member in any model blocks
                // creation.
                answer |= AnyModelContain_LL(_lvlb[i]);
            }

            return answer;
        }
        private bool AnyModelContain_LL(ValuableBase _vlb) {
            bool answer = false;
            for (int i = 0; i < m_LModel.Count; i++) {
                if (m_LModel[i] != null && m_LModel[i].IsPresent(_vlb)) {
                    answer = true;
                    break;
                }
            }
            for (int i = 0; i < m_LModelLocked.Count; i++) {
                if (m_LModelLocked[i] != null && m_LModelLocked[i].IsPresent(_vlb)) {
                    answer = true;
                    break;
                }
            }
            return answer;
        }
        /// <summary>
        /// The base accepts nothing, so models appear only through subclass overrides.
        /// </summary>
        protected virtual bool ModelIsRight(List<ValuableBase> _lVlb) {
            return false;
        }
        private ModelBase CreateModel(List<ValuableBase> _lVlb) {
            // The model is created through the injected instantiator and takes its orientation
            // from the current flag before it builds from the group.
            ModelBase md = instantiator.InstantiatePrefabForComponent<ModelBase>(m_ModelPrefab);
            md.m_IsVertical = m_VerticalModels;
            md.CreateModel(_lVlb);

            return md;
        }
        
        private void RefreshModels(Touchable _tch) {
			FuncVlbFromTch(_tch, RefreshModels_LL);
		}
		private void FuncVlbFromTch(Touchable _tch, Action<ValuableBase> _func) {
			ValuableBase vlb = GetVlbFromTch(_tch);
			if (vlb != null) {
				_func.Invoke(vlb);
			}
		}
		private void RefreshModels_LL(ValuableBase _vlb) {
			// Only the first active model that contains the valuable is removed, and the method
			// returns right after.
			for (int i = 0; i < m_LModel.Count; i++) {
				if (m_LModel[i].IsPresent(_vlb)) {
					ModelBase md = m_LModel[i];
					m_LModel.RemoveAt(i);

					RemoveModel(md);
					return;
				}
			}
		}
        /// <summary>
        /// Subscribers are notified before the model's GameObject is destroyed.
        /// </summary>
        protected virtual void RemoveModel(ModelBase _md) {
            if (m_OnModelDestroyed != null) {
                m_OnModelDestroyed(_md);
            }
            Destroy(_md.gameObject);
        }
        /// <summary>
        /// The model is parented under m_Root and listed before the Action and the EventGO both
        /// fire.
        /// </summary>
        protected virtual void AddModel(ModelBase _md) {
            _md.transform.parent = m_Root.transform;
			m_LModel.Add(_md);
			if (m_OnNewModel != null) {
				m_OnNewModel(_md);
			}
            if (m_EvtNewModel != null) {
                m_EvtNewModel.Invoke(_md.gameObject);
            }
        }
		/// <summary>
		/// Moves the model from the active list to the locked list, so AnyModelContain still blocks
		/// its pieces. Returns null when no X block is found.
		/// </summary>
		public IModelAnswerable LockModel(ModelBase _mdl) {
			_mdl.m_IsLocked = true;
			m_LModelLocked.Add(_mdl);
			m_LModel.Remove(_mdl);

			List<ValuableBase> lVlb = _mdl.LVbl;

			ValuableBase vlbX = null;

			for (int i = 0; i < lVlb.Count; i++) {
				lVlb[i].transform.parent = _mdl.transform;
				// Every BoxCollider and Rigidbody is removed, so locked pieces stop interacting
				// physically.
				lVlb[i].gameObject.DestroyAll<BoxCollider>(true);
				lVlb[i].gameObject.DestroyAll<Rigidbody>(true);


				IModelBlock mdlBlk = lVlb[i] as IModelBlock;
				if (mdlBlk != null && mdlBlk.IsX) {
					vlbX = lVlb[i];
				}
				else {
                    ValuableSwitcher mdlNumSw = lVlb[i].gameObject.GetComponentRecu<ValuableSwitcher>();
                    if (mdlNumSw != null) {
						// Pieces other than the X that carry a ValuableSwitcher are replaced in
						// the list by the switcher's result.
						lVlb[i] = mdlNumSw.DestroyAndReplace();
                    }
				}
			}

            IModelAnswerable ans = null;
			//Switch X -> SPi
			if (vlbX != null) {
				// If the X provides its own answerable switcher, that switcher is used. Otherwise
				// a vertical or horizontal SlotPointi is spawned at the X's position with the X's
				// integer value and any content, and the X is destroyed.
				IModelAnswerableSwitcher mdlBlkAswr = vlbX.gameObject.GetComponentRecu<IModelAnswerableSwitcher>();
                if(mdlBlkAswr != null) {
                    ans = mdlBlkAswr.SwitchToAnswerable();
                }
                else {
                    SlotPointi slt = null;
                    if (m_VerticalModels) {
                        slt = instantiator.InstantiatePrefabForComponent<SlotPointi>(m_SltP);
                        slt.m_NumsPrefab = "NumsModel";
                    }
                    else {
                        slt = instantiator.InstantiatePrefabForComponent<SlotPointi>(m_SltPH);
                        slt.m_NumsPrefab = "NumsModelH";
                    }
                    slt.SetValue((int)vlbX.IntValue, -1);
                    slt.transform.position = vlbX.transform.position;
                    slt.transform.parent = _mdl.transform;


                    if (vlbX is IModelContent) {
                        IModelContent mdlCntX = vlbX as IModelContent;
                        slt.SetContent(mdlCntX.ContentTex, mdlCntX.ContentSz);
                    }
                    Destroy(vlbX.gameObject);
                    ans = slt;
                }
			}
            return ans;
        }
        /// <summary>
        /// Destroys every active and locked model that still exists, then empties all three lists.
        /// </summary>
        public virtual void Reset() {
            for (int i = 0; i < m_LModel.Count; i++) {
                if (m_LModel[i] != null) {
                    Destroy(m_LModel[i].gameObject);
                }
            }
            for (int i = 0; i < m_LModelLocked.Count; i++) {
                if (m_LModelLocked[i] != null) {
                    Destroy(m_LModelLocked[i].gameObject);
                }
            }
            m_LModel.Clear();
            m_LModelLocked.Clear();
            m_LVlb.Clear();
        }
        /// <summary>
        /// The flag affects only later grouping and model creation. Models that already exist keep
        /// their orientation.
        /// </summary>
        public void SetVertical(bool _b) {
            m_VerticalModels = _b;
        }

        /// <summary>
        /// Each registered valuable's Value is rounded to an int, for example 2.6 becomes 3, in
        /// registration order.
        /// </summary>
        public List<int> GetLValue() {
            List<int> answer = new List<int>();
            for (int i = 0; i < m_LVlb.Count; i++) {
                answer.Add(Mathf.RoundToInt(m_LVlb[i].Value));
            }
            return answer;
        }
    }
}
