/*
 * Static helpers that rearrange an equation in place. PutOnSameSide moves terms between the two
 * members, negating each one it moves. Operate applies one operator and value to the terms
 * collected from one or both members. Both take the equation by ref, but they only rewire the
 * members it already has.
 */
using System.Collections.Generic;

namespace TALRETRA.Math.Equation
{
    public class MthEquationUtils
    {
        #region attributes

        #endregion attributes
        #region ctor/dtor

        #endregion ctor/dtor
        #region methods
        /// <summary>
        /// Makes two sweeps. The first moves terms off the chosen side. The second starts from the
        /// other side with the keep test reversed, so the terms it would have kept are moved across
        /// instead. Returns true if either sweep moved anything.
        /// </summary>
        public static bool PutOnSameSide(ref MthEquation _equation, string _value, bool _sideLeft = true)
        {
            bool b_Return = false;

            b_Return |= PutOnSameSide_LL(ref _equation, _value, _sideLeft);
            b_Return |= PutOnSameSide_LL(ref _equation, _value, !_sideLeft, true);

            return b_Return;
        }

        /// <summary>
        /// Moves terms without the value off the chosen side; with revert set, moves the terms with
        /// it. Returns true when anything moved.
        /// </summary>
        public static bool PutOnSameSide_LL(ref MthEquation _equation, string _value, bool _sideLeft = true, bool _revert = false)
        {
            bool b_Return = false;

            // l_Old is the side being emptied and l_New is the side receiving terms.
            MthTermeGpAdd l_Old = _sideLeft ? _equation.LeftMember : _equation.RightMember;
            MthTermeGpAdd l_New = _sideLeft ? _equation.RightMember : _equation.LeftMember;

            List<MthTermeBase> l_Move = new List<MthTermeBase>();
            for (int i = 0; i < l_Old.LTerm.Count; i++)
            {
                bool b_Keep = false;
                // A group is marked to keep when it contains _value anywhere inside it. A
                // non-group term is marked to keep when Compare against _value returns non-zero.
                // _revert flips either mark.
                if (l_Old.LTerm[i] is MthTermeGpBase)
                {
                    List<MthTermeBase> l_tmp = new List<MthTermeBase>();
                    MthTermesUtils.GetTermes(true, ref l_tmp, l_Old.LTerm[i], _value);
                    if (l_tmp.Count > 0)
                    {
                        b_Keep = true;
                    }
                }
                else if (MthTermesUtils.Compare(_value, l_Old.LTerm[i].Print(-1, false)) != 0)
                {
                    b_Keep = true;
                }

                if (_revert)
                {
                    b_Keep = !b_Keep;
                }

                if (!b_Keep)
                {
                    b_Return = true;
                    l_Move.Add(l_Old.LTerm[i]);
                }
            }

            // Terms are moved only after the scan because adding a term to the other side detaches
            // it from l_Old. Doing that inside the loop would shift the list while it is being
            // indexed.
            for (int i = 0; i < l_Move.Count; i++)
            {
                // A term crossing the equals sign changes sign.
                l_Move[i].InverseSign();
                l_New.AddTerme(l_Move[i]);
            }

            return b_Return;
        }

        /// <summary>
        /// Parses _value once. A negative _side alters only the left member, a positive one only
        /// the right, and 0 both. Each collected term is combined with its own clone of the value
        /// through MthTermesUtils.Operate, so no node is shared between terms.
        /// </summary>
        public static void Operate(ref MthEquation _equation, string _operator, string _value, int _side = 0)
        {
            MthTermeBase _valueToAdd = new MthTermeParser().Execute(_value);

            List<MthTermeBase> _termesToAlter = new List<MthTermeBase>();
            if (_side <= 0)
            {
                MthTermesUtils.GetTermes(false, ref _termesToAlter, _equation.LeftMember);
            }
            if (_side >= 0)
            {
                MthTermesUtils.GetTermes(false, ref _termesToAlter, _equation.RightMember);
            }

            for (int i = 0; i < _termesToAlter.Count; i++)
            {
                MthTermeGpBase al_parent = _termesToAlter[i].Parent;

                int i_Index = al_parent.IndexOf(_termesToAlter[i]);
                // The new term is inserted at the old term's index in the same parent, which keeps
                // the order of the terms.
                al_parent.AddTerme_LL(MthTermesUtils.Operate(_termesToAlter[i], MthTermesUtils.Clone_LL(_valueToAdd), _operator), i_Index);
            }
        }

        #endregion methods
        #region commands/queries

        #endregion commands/queries
    }
}
