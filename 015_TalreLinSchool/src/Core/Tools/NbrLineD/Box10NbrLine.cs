/*
 * Drives a Box that also carries a list of TextMesh labels. Its slot-indexed setters reach the
 * labels through GetTextMesh. Its door overrides only toggle those labels, while OpenDoor2 and
 * CloseDoor2 still run the base door behaviour.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;

namespace TalreLin.School.Core.Tools.NbrLineD
{
    public class Box10NbrLine : Box
    {
        public List<TextMesh> m_LText = new List<TextMesh>();

        public void SetTestValue(int _slot, string _szValue)
        {
            GetTextMesh(_slot).text = _szValue;
        }

        public void SetTestColor(int _slot, Color _col)
        {
            GetTextMesh(_slot).color = _col;
        }

        public TextMesh GetTextMesh(int _slot)
        {
            // The slot wraps modulo the label count, so slot 12 with 10 labels returns label 2. An
            // empty list makes the modulo throw, and so does a negative slot.
            return m_LText[_slot % m_LText.Count];
        }

        public void Up()
        {

        }

        public override void OpenDoor()
        {
            for (int i = 0; i < m_LText.Count; i++)
                m_LText[i].gameObject.SetActive(true);
        }

        public override void CloseDoor()
        {
            for (int i = 0; i < m_LText.Count; i++)
                m_LText[i].gameObject.SetActive(false);
            // Closing also hides m_Reper, which the label-only OpenDoor never turns back on.
            m_Reper.gameObject.SetActive(false);
        }

        public void OpenDoor2()
        {
            base.OpenDoor();
        }

        public void CloseDoor2()
        {
            base.CloseDoor();
            // After the base close, the door and RADoor are put back at fixed local positions,
            // with RADoor set 0.3 back on z.
            m_Door.transform.localPosition = Vector3.zero;
            m_RADoor.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
        }

        public void ShowTenText(bool _value)
        {
            for (int i = 0; i < m_LText.Count; i++)
                m_LText[i].gameObject.SetActive(_value);
        }
    }
}
