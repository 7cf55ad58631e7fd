/*
 * Holds named grouper settings and applies one at a time: the chosen state's placeIncrement goes
 * to the grouper and that state alone is flagged active, while NextState cycles through the list
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers {
    [Serializable]
    public class PlaceValueGrouperState {
        public string name;
        public int placeIncrement;
        public bool active;
        public bool enabled = true;
    }
    
    public class PlaceValueGrouperStateController : MonoBehaviour {
        [SerializeField] PlaceValueEntityGrouper grouper;
        [SerializeField] List<PlaceValueGrouperState> states;
        [SerializeField] bool setStateOnStart = true;

        void Start() {
            // Disabled states are dropped before any is chosen; then the first active one wins,
            // else the first in the list, and with no states left SetState gets null and throws.
            states.RemoveAll((s) => !s.enabled);
            if(setStateOnStart) {
                PlaceValueGrouperState state = states.Where((s) => s.active).FirstOrDefault();
                state = state != null ? state : (states.Count > 0 ? states.First() : null);
                SetState(state);
            }
        }

        public void SetState(string name) {
            PlaceValueGrouperState state = GetState(name);
            if(state == null) {
                throw new ArgumentException("state " + name + " not found");
            }
            SetState(state);
        }
        public void SetState(PlaceValueGrouperState state) {
            if(state == null) {
                throw new ArgumentException("the state cannot be null");
            }
            grouper.PlaceIncrement = state.placeIncrement;
            // Compared by reference, so only the passed instance, if listed, ends up active.
            states.ForEach((s) => s.active = state == s);
        }
        public PlaceValueGrouperState GetState(string name) {
            return states.Where((s) => s.name == name).FirstOrDefault();
        }
        public PlaceValueGrouperState GetState() {
            return states.Where((s) => s.active).FirstOrDefault();
        }
        public PlaceValueGrouperState NextState() {
            // With no active state IndexOf gives -1, so the first state is chosen; from the last
            // of 3 states, (2 + 1) % 3 = 0 wraps to the first.
            int index = states.IndexOf(GetState());
            ++index;
            index = index % states.Count;
            PlaceValueGrouperState state = states[index];
            SetState(state);
            return state;
        }
    }
}
