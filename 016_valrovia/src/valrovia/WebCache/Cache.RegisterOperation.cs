/*
 * Tracks a batch registration: how many URLs it covers, how many have been processed, how many
 * failed, and whether it is finished. Each property guards its field with the same per-instance
 * lock, so a reader on another thread sees whole values, though reading two properties in turn is
 * not one atomic step. IsDone and Progression can be set from within the assembly, which lets a
 * caller hand back an operation that is already complete. Total and Failure are changed only by
 * subclasses.
 */
using UnityEngine;

namespace VALROVIA.WebCache
{
    public class RegisterOperation
    {
        private bool m_isDone;
        private int m_total;
        private int m_progression;
        private int m_failure;
        private object m_lock = new object();

        public bool IsDone
        {
            get
            {
                bool ret;
                lock (m_lock)
                {
                    ret = m_isDone;
                }
                return ret;
            }
            protected internal set
            {
                lock (m_lock)
                {
                    m_isDone = value;
                }
            }
        }

        public int Total
        {
            get
            {
                int ret;
                lock (m_lock)
                {
                    ret = m_total;
                }
                return ret;
            }
            protected set
            {
                lock (m_lock)
                {
                    m_total = value;
                }
            }
        }

        public int Progression
        {
            get
            {
                int ret;
                lock (m_lock)
                {
                    ret = m_progression;
                }
                return ret;
            }
            protected internal set
            {
                lock (m_lock)
                {
                    m_progression = value;
                }
            }
        }

        public int Failure
        {
            get
            {
                int ret;
                lock (m_lock)
                {
                    ret = m_failure;
                }
                return ret;
            }
            protected set
            {
                lock (m_lock)
                {
                    m_failure = value;
                }
            }
        }

        /// <summary>
        /// Starts with zero progress and zero failures, not done.
        /// </summary>
        public RegisterOperation(int _total)
        {
            IsDone		= false;
            Progression	= 0;
            Failure		= 0;
            Total		= _total;
        }
    }
}
