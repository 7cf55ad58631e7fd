/*
 * Base component that holds an integer value for display. SetValue stores the value and calls the
 * ComputeValue hook, while the point-list overloads do nothing here and are left for subclasses to
 * override.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class ValueDisplayer : MonoBehaviour
    {
        [SerializeField]
        protected int m_Value;
        [SerializeField]
        protected SpriteRenderer m_SpriteRd;
        
        public void SetValue(int _value)
        {
            // The value is kept within 1 to 19; for example 0 becomes 1 and 25 becomes 19.
            this.m_Value = Mathf.Clamp(_value, 1, 19);
                
            this.ComputeValue();
        }
        
        virtual protected void ComputeValue()
        {}
        
        virtual public void ComputeLPnt(List<Vector2> _LPnt, List<Color> _LCol, Vector2 _ParentPos, bool _IsVertical, Texture2D _Tex, Rect _RTex)
        {}
        
        virtual public void ComputeLPnt(List<Vector2> _LPnt, Color _Col, Vector2 _ParentPos, bool _IsVertical, Texture2D _Tex, Rect _RTex)
        {}
    }
}
