/*
 * Keeps one of several fence displayers active and redraws it whenever the fence's value changes.
 * Switching displayer clears every listed displayer, copies the new one's sorting order onto the
 * fence's SortingGroup and redraws it from the fence's current value and base.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerManager : MonoBehaviour
    {
        [SerializeField] private NoomFence numsFence;
        [SerializeField] private SortingGroup numsFenceSortingGroup;
        [SerializeField] private List<NoomFenceDisplayer> displayers;

        [SerializeField] private NoomFenceDisplayer currentDisplayer;

        public NoomFenceDisplayer CurrentDisplayer { get { return currentDisplayer; } }

        private void Awake()
        {
            numsFence.OnValueChange += RefreshDisplayer;
            
            // currentDisplayer must be assigned in the inspector, since Awake draws it straight
            // away.
            SetDisplayer(currentDisplayer);
        }

        private void RefreshDisplayer(NoomFence _numsFence)
        {
            currentDisplayer.RefreshView(_numsFence.Value, _numsFence.NumberBase);
        }

        /// <summary>
        /// Used if we want to externally set the displayer, without using button events
        /// </summary>
        /// <param name="_displayer"></param>
        public void SetDisplayer(NoomFenceDisplayer _displayer)
        {
            for (int i = 0; i < displayers.Count; i++)
            {
                displayers[i].Clear();
            }
            
            currentDisplayer = _displayer;

            numsFenceSortingGroup.sortingOrder = currentDisplayer.SortingOrder;

            RefreshDisplayer(numsFence);
        }

        public void SetDisplayer(NoomFenceDisplayerType _type)
        {
            // Single throws unless exactly one listed displayer has the requested type.
            SetDisplayer(displayers.Single(d => d.DisplayerType == _type));
        }

        public void NextDisplayer()
        {
            // IndexOf gives -1 when the current displayer is not listed, which the wrap below
            // turns into the first entry; with 3 displayers, index 2 wraps to 0.
            int currDisplayerIndex = displayers.IndexOf(currentDisplayer);
            currDisplayerIndex = (currDisplayerIndex + 1) % displayers.Count;
            
            SetDisplayer(displayers[currDisplayerIndex]);
        }

        void Destroy()
        {
            if (numsFence != null)
                numsFence.OnValueChange -= RefreshDisplayer;
        }
    }
}
