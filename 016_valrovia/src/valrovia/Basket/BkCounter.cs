using UnityEngine;

namespace VALROVIA.Basket
{
    /// <summary>
    /// Keeps the total value of the cards and the number of hidden cards per column
    /// </summary>
    public class BkCounter : MonoBehaviour
    {
        /// <summary>
        /// Serializable so the counts show and persist in the inspector through the m_Logic field.
        /// </summary>
        [System.Serializable]
        public class Logic
        {
            int m_Nb;

            int m_TotalUnknown;

            public int[] m_ANbUnknownPerColumn = new int[10];

            public void Validate()
            {
                // Clamps the running total at zero: adding -5 to 3 leaves 0, not -2.
                m_Nb = m_Nb < 0 ? 0 : m_Nb;
            }

            public int GetNb()
            {
                return m_Nb;
            }
            public void SetNb(int Nb)
            {
                m_Nb = Nb;
                Validate();
            }

            public void AddNb(int Nb)
            {
                m_Nb += Nb;
                Validate();
            }

            public int GetTotalUnknown()
            {
                return m_TotalUnknown;
            }

            public int GetNbUnknownInColumn(int i)
            {
                // No bounds check: a column outside 0..9 throws IndexOutOfRangeException.
                return m_ANbUnknownPerColumn[i];
            }

            public int[] GetNbUnknownPerColumn()
            {
                // Returns the live array, so a caller that writes into it changes the counter.
                return m_ANbUnknownPerColumn;
            }

            /// <summary>
            /// Clear of the number of hidden cards
            /// </summary>
            public void ClearNbUnknown()
            {
                // Resets both the weighted total and the per-column counts together so they stay
                // consistent.
                m_TotalUnknown = 0;

                for (int i = 0; i < m_ANbUnknownPerColumn.Length; i++)
                {
                    m_ANbUnknownPerColumn[i] = 0;
                }
            }

            /// <summary>
            /// Add the number of hidden card on a column
            /// </summary>
            /// <param name="Nb">The number of card to add</param>
            /// <param name="_Column">The column where we want to add the number</param>
            public void AddNbUnknown(int Nb, int _Column)
            {
                // The total is weighted by column value, while the array holds plain counts;
                // m_TotalUnknown is never clamped, so negative Nb can make it negative.
                m_TotalUnknown += Nb * BkMathFunc.GetValueOfColumn(_Column);
                // Must stay after the total update only by convention; a bad column throws here
                // after the total has already changed.
                m_ANbUnknownPerColumn[_Column] += Nb;
            }
        }



        /// <summary>
        /// The variable to do all the math for the counter
        /// </summary>
        public Logic m_Logic = new Logic();


        /// <summary>
        /// Return the NB variable
        /// </summary>
        public int GetNb()
        {
            return m_Logic.GetNb();
        }

        /// <summary>
        /// Set the NB variable
        /// </summary>
        /// <param name="Nb">The value to set</param>
        public void SetNb(int Nb)
        {
            m_Logic.SetNb(Nb);
        }

        /// <summary>
        /// Add value to the NB variable
        /// </summary>
        /// <param name="Nb">The value to add</param>
        public void AddNb(int Nb)
        {
            m_Logic.AddNb(Nb);
        }


        /// <summary>
        /// Return the total value of unkown cards
        /// </summary>
        public int GetTotalUnknown()
        {
            return m_Logic.GetTotalUnknown();
        }

        /// <summary>
        /// Return the total number of unknown cards in a column
        /// </summary>
        /// <param name="i">The column where the unknown cards are</param>
        public int GetNbUnknownInColumn(int i)
        {
            return m_Logic.GetNbUnknownInColumn(i);
        }

        /// <summary>
        /// Return the array of all unknown cards per column
        /// </summary>
        public int[] GetNbUnknownPerColumn()
        {
            return m_Logic.GetNbUnknownPerColumn();
        }

        /// <summary>
        /// Clear the number of unknown cards
        /// </summary>
        public void ClearNbUnknown()
        {
            m_Logic.ClearNbUnknown();
        }

        /// <summary>
        /// Add unknown cards per column
        /// </summary>
        /// <param name="Nb">The number of cards to add</param>
        /// <param name="_Column">The column where the unknown cards are</param>
        public void AddNbUnknown(int Nb, int _Column)
        {
            m_Logic.AddNbUnknown(Nb, _Column);
        }
    }
}
