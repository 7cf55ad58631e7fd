/*
 * Chooses which of several displayers draws the sushi, limited to a list of allowed types. It
 * redraws the chosen displayer when the sushi's value or orientation changes. When the sushi is
 * not vertical, it rotates itself by -90 degrees and offsets itself to match. Switching clears
 * every displayer before the new one draws, and NextDisplayer cycles through the allowed types in
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class SushiDisplayerManager : MonoBehaviour
    {
        [SerializeField] private Sushi sushi;
        [SerializeField] private List<SushiDisplayer> displayers;

        [SerializeField] private List<SushiDisplayerType> availablesTypes = new List<SushiDisplayerType>();
        [SerializeField] private SushiDisplayer m_Displayer;
        /// <summary>
        /// An empty list is ignored and keeps the current types. Otherwise the list is replaced and
        /// the first type becomes the displayer, provided one of the displayers has that type.
        /// </summary>
        public void SetAvailableTypes(List<SushiDisplayerType> _types)
        {
            if (_types.Count > 0)
            {
                availablesTypes.Clear();
                availablesTypes.AddRange(_types);
                SetDisplayer(availablesTypes[0]);
            }
        }

        public SushiDisplayer CurrentDisplayer { get { return m_Displayer; } }

        private void Awake()
        {
            sushi.OnSushiValueChange += RefreshDisplayer;
            sushi.OnOrientationChange += RefreshDisplayer;
            // The serialized displayer is only applied, and the first drawing only happens, if its
            // type is in availablesTypes.
            SetDisplayer(m_Displayer);
        }

        private void RefreshDisplayer(Sushi _sushi)
        {
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;

            if (_sushi.Multiplier != 0 && _sushi.Multiplicand != 0)
            {
                m_Displayer.Compute(_sushi.Multiplier, _sushi.Multiplicand);
            }

            // For example, with multiplicand 4 the horizontal layout rotates to -90 degrees and
            // moves to (-0.5, 3.5). The orientation is read from the serialized sushi field.
            if (!sushi.IsVertical)
            {
                transform.localRotation = Quaternion.Euler(0, 0, -90f);
                transform.localPosition = new Vector3(-0.5f, _sushi.Multiplicand - 0.5f, 0);
            }
        }

        /// <summary>
        /// A displayer whose type is not allowed is ignored and leaves the current one in place. An
        /// allowed one causes every listed displayer to be cleared, so only the new one shows a
        /// drawing.
        /// </summary>
        public void SetDisplayer(SushiDisplayer _displayer)
        {
            if (availablesTypes.Contains(_displayer.DisplayerType))
            {
                for (int i = 0; i < displayers.Count; i++)
                {
                    displayers[i].Clear();
                }

                m_Displayer = _displayer;
                RefreshDisplayer(sushi);
            }
        }

        /// <summary>
        /// Uses the first displayer in the list with this type. An allowed type with no matching
        /// displayer changes nothing.
        /// </summary>
        public void SetDisplayer(SushiDisplayerType _type)
        {
            if (availablesTypes.Contains(_type))
            {
                for (int i = 0; i < displayers.Count; i++)
                {
                    if (displayers[i].DisplayerType == _type)
                    {
                        SetDisplayer(displayers[i]);
                        return;
                    }
                }
            }
        }

        public void NextDisplayer()
        {
            int index = GetTypeAvailableIndex();
            // The index wraps around. For example, with three allowed types and the current one at
            // index 2, the next index is 0.
            index = (index + 1) % availablesTypes.Count;
            SetDisplayer(availablesTypes[index]);
        }

        /// <summary>
        /// Returns 0 when the current displayer's type is not in the list, so NextDisplayer then
        /// moves to index 1.
        /// </summary>
        private int GetTypeAvailableIndex()
        {
            int index = 0;
            for (int i = 0; i < availablesTypes.Count; i++)
            {
                if (m_Displayer.DisplayerType == availablesTypes[i])
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private void OnDestroy()
        {
            if (sushi != null)
            {
                sushi.OnSushiValueChange -= RefreshDisplayer;
                sushi.OnOrientationChange -= RefreshDisplayer;
            }
        }
    }
}
