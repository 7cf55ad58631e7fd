using System;
using System.Collections.Generic;
using System.Linq;

namespace valrovia.Expressions
{
    /// <summary>
    /// Manages a history of expressions
    /// </summary>
    public class ExpressionHistory
    {
        /// <summary>
        /// Expressions are stored as printed text and parsed again on Pop and Peek, so every call
        /// returns a new Expression instance.
        /// </summary>
        private List<string> history;
        private int capacity = 10;

        /// <summary>
        /// Initializes a new instance of the ExpressionHistory class.
        /// </summary>
        /// <param name="capacity">The maximum capacity of the history</param>
        public ExpressionHistory(int capacity)
        {
            this.capacity = capacity;
            this.history = new List<string>();
        }

        /// <summary>Gets the number of expressions in history.</summary>
        /// <returns>The number of expressions in history.</returns>
        public int Size{ get { return history.Count; } }

        /// <summary>Clears the history</summary>
        public void Clear()
        {
            history.Clear();
        }

        /// <summary>Pushes an expression on the history</summary>
        public void Push(Expression expression)
        {
            history.Add(expression.Print());
            // When over capacity the oldest entry is dropped. Example: capacity 10, pushing an
            // 11th entry removes the entry at index 0.
            if (history.Count > capacity)
            {
                history.RemoveAt(0);
            }
        }

        /// <summary>Sets an expression on the history at the given index. Removes all following expressions.</summary>
        public void Set(int index, Expression expression)
        {
            if (index < 0 || index >= history.Count)
            {
                throw new ArgumentException("Invalid index");
            }
            history[index] = expression.Print();

            // Example: 5 entries with index 2 gives 5 - 1 - 2 = 2 entries removed, leaving indices
            // 0 to 2.
            int remainingCount = history.Count - 1 - index;
            if (remainingCount > 0)
            {
                history.RemoveRange(index+1, remainingCount);
            }
        }

        /// <summary>Pops the last expression of the history</summary>
        /// <returns>The expression</returns>
        public Expression Pop()
        {
            if (history.Count == 0)
            {
                throw new InvalidOperationException("The history is empty");
            }

            string expression = history.Last();
            history.RemoveAt(history.Count - 1);

            return new Expression(expression);
        }

        /// <summary>Peeks back the last expression in history without removing it</summary>
        /// <returns>The last expression</returns>
        public Expression Peek()
        {
            if (history.Count == 0)
            {
                throw new InvalidOperationException("History is empty");
            }

            return new Expression(history.ElementAt(history.Count - 1));
        }

        /// <summary>Peeks back an expression in history without removing it</summary>
        /// <returns>The expression at specified index</returns>
        public Expression Peek(int index)
        {
            if (index < 0 || index >= history.Count)
            {
                throw new ArgumentException("Invalid index");
            }

            return new Expression(history[index]);
        }
    }
}
