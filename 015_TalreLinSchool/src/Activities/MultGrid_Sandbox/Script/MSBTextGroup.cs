/*
 * Animates a vertical stack of child texts like a scrolling list. Start sorts the children from
 * top to bottom and stores each one's position and font size. StartMove puts new text in the top
 * slot, Update slides every slot toward the next slot down for about two thirds of a second, and
 * EndMove snaps them back and shifts the strings down one slot. At least two children are needed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core;
using TalreLin.School.Activities;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script{
    public class MSBTextGroup : MonoBehaviour {

        string[] m_AString;
        Transform[] m_AText;
        Text[] m_AUIText;
        Vector3[] m_APosition;
        int[] m_ATextSize;
        float m_Mvt = 0;
        bool m_DoMovement = false;


        /// <summary>
        /// The last slot is hidden after setup, so the text shifted into it is not seen.
        /// </summary>
        void Start() {
            
            m_AText = new Transform[transform.childCount];
            for(int k = 0; k < m_AText.Length; k++) {
                m_AText[k] = transform.GetChild(k);
            }

            Array.Sort(m_AText, TextSorter);

            m_AString = new string[m_AText.Length];
            m_AUIText = new Text[m_AText.Length];
            m_APosition = new Vector3[m_AText.Length];
            m_ATextSize = new int[m_AText.Length];

            for (int k = 0; k < m_AText.Length; k++) {
                m_AString[k] = "";
                m_AUIText[k] = m_AText[k].GetComponent<Text>();
                m_AUIText[k].text = m_AString[k];
                m_APosition[k] = m_AText[k].transform.position;
                m_ATextSize[k] = m_AUIText[k].fontSize;

                
            }
            // Also sets slot 1 to bold and hides slot 0, which is the resting layout.
            EndMove();
            m_AText[m_AText.Length - 1].gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update() {
            if (m_DoMovement) {
                DoMoveText(Time.deltaTime);
            }
        }
        public void Clear() {
            EndMove();
            for (int k = 0; k < m_AText.Length; k++) {
                m_AString[k] = "";
                m_AUIText[k].text = m_AString[k];
            }
        }
        /// <summary>
        /// Finishes any animation already running first, so its text is shifted before the new text
        /// enters slot 0.
        /// </summary>
        public void StartMove(string _txt) {
            if (m_DoMovement) {
                EndMove();
            }
            m_AString[0] = _txt;
            m_AUIText[0].text = _txt;
            m_AUIText[1].fontStyle = FontStyle.Normal;
            m_AText[0].gameObject.SetActive(true);

            m_DoMovement = true;
        }
        public void EndMove() {
            m_AText[0].gameObject.SetActive(false);
            m_AUIText[1].fontStyle = FontStyle.Bold;

            m_DoMovement = false;
            m_Mvt = 0;
            for (int k = 0; k < m_AText.Length; k++) {
                m_AText[k].transform.position = m_APosition[k];
                m_AUIText[k].fontSize = m_ATextSize[k];
            }

            // Shifts from the bottom up, so each string moves down exactly one slot, and slot 0
            // keeps its string.
            for (int k = m_AText.Length - 1; k > 0; k--) {
                m_AString[k] = m_AString[k - 1];
                m_AUIText[k].text = m_AString[k];
            }
        }

        /// <summary>
        /// The speed of 1.5 per second makes the move last 1/1.5 s. Each slot moves toward slot k +
        /// 1, and the last one wraps to slot 0.
        /// </summary>
        public void DoMoveText(float dt) {
            m_Mvt += dt * 1.5f;

            if (m_Mvt >= 1) {
                EndMove();
                return;
            }
            for (int k = 0; k < m_AText.Length; k++) {
                int ik = (k + 1) % m_AText.Length;
                m_AText[k].transform.position = m_APosition[k] * (1 - m_Mvt) + m_APosition[ik] * m_Mvt;
                m_AUIText[k].fontSize = Mathf.FloorToInt(m_ATextSize[k] * (1-m_Mvt) + m_ATextSize[ik] * m_Mvt);
            }
        }

        /// <summary>
        /// Sorts higher y first. The difference is scaled by 1000 and rounded, so children less
        /// than 0.0005 units apart compare as equal.
        /// </summary>
        int TextSorter(Transform A1, Transform A2) {
            return Mathf.RoundToInt(1000f * (A2.position.y - A1.position.y));
        }
    }
}
