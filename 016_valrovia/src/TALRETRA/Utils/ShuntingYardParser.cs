/*
 * Turns an infix token list into reverse Polish notation with the shunting-yard algorithm, then
 * evaluates it into a TRslt. Subclasses register operators, functions with their argument counts,
 * and separators through the Add methods, and they supply the token classifiers plus Operate and
 * CastIdentifier. Parse_LL calls ToRPN, which fills an output stack and an operator stack. On
 * success the output is reordered into a queue and reduced with a value stack. Parenthesis errors
 * are logged on the "ShuntingYard" channel, and then Parse_LL returns default(TRslt).
 */
using System.Collections.Generic;
using System.Linq;
using TALRETRA.Utils;

namespace TALRETRA.Utils
{
    public abstract class ShuntingYardParser<TRslt, TInput>
    {
        /// <summary>
        /// Precedence and associativity stored per registered operator or function, used in ToRPN
        /// to decide when stacked operators are moved to the output.
        /// </summary>
        public struct PrecedensAssociativity
        {
            public int Prec;
            public enum Asso { Left, Right };
            public Asso Associativity;
            public PrecedensAssociativity(int p, Asso a)
            {
                Prec = p;
                Associativity = a;
            }
        };

        protected List<TInput> m_LOperator = new List<TInput>();
        protected List<TInput> m_LFunction = new List<TInput>();
        protected List<TInput> m_LSeparator = new List<TInput>();

        /// <summary>
        /// Shared by operators and functions, so an operator can be compared with a function
        /// waiting on the operator stack.
        /// </summary>
        protected Dictionary<TInput, PrecedensAssociativity> m_DPA = new Dictionary<TInput, PrecedensAssociativity>();
        protected Dictionary<TInput, int> m_DFuncNbrArg = new Dictionary<TInput, int>();

        public abstract bool IsIdentifier(TInput _value);
        public abstract bool IsANumber(TInput _value);
        public abstract bool IsAVariable(TInput _value);
        public abstract bool IsAnOperator(TInput _value);
        public abstract bool IsAFunction(TInput _value);
        public abstract int IsParentesis(TInput _value);
        public abstract bool IsLeftParentesis(TInput _value);
        public abstract bool IsRightParentesis(TInput _value);
        public abstract bool IsSeperator(TInput _value);

        public abstract TRslt Operate(TInput _Operator, params TRslt[] _value);
        public abstract TRslt CastIdentifier(TInput _value);
        

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering the same token twice, even once
        /// as an operator and once as a function, throws.
        /// </summary>
        protected void AddOperator(TInput _ope, int _precedence,
                                PrecedensAssociativity.Asso _associativity)
        {
            m_LOperator.Add(_ope);
            m_DPA.Add(_ope, new PrecedensAssociativity(_precedence, _associativity));
        }
        protected void AddFunc(TInput _func, int _nbrArg, int _precedence,
                            PrecedensAssociativity.Asso _associativity)
        {
            m_LFunction.Add(_func);
            m_DPA.Add(_func, new PrecedensAssociativity(_precedence, _associativity));
            m_DFuncNbrArg.Add(_func, _nbrArg);
        }
        /// <summary>
        /// Separators go only into a list, with no precedence entry; duplicates are kept.
        /// </summary>
        protected void AddSeparator(params TInput[] _separator)
        {
            for (int i = 0; i < _separator.Length; i++)
                m_LSeparator.Add(_separator[i]);
        }

        /// <summary>
        /// Identifiers go straight to _output; functions and left parentheses wait on _operator. A
        /// token matching none of the checks is skipped without error. On any error the loop stops
        /// and false is returned, leaving both stacks partly filled.
        /// </summary>
        private bool ToRPN(List<TInput> _lvalue, ref Stack<TInput> _output, ref Stack<TInput> _operator)
        {
            bool Rslt = true;
            //Shunting yard Algorithm
            for (int i=0; i < _lvalue.Count; i++)
            {
                TInput Tok = _lvalue[i];
                if (IsIdentifier(Tok))
                    _output.Push(Tok);
                else
                {
                    if (IsAFunction(Tok))
                        _operator.Push(Tok);
                    else
                    {
                        // A separator moves operators to the output until a left parenthesis is on
                        // top, which stays for the closing one. If the stack empties first, the
                        // separator is outside any parentheses and parsing fails.
                        if (IsSeperator(Tok))
                        {
                            bool LeftParFound = false;
                            bool PopOperation = true;
                            while (_operator.Count > 0 & PopOperation)
                            {
                                PopOperation = false;
                                TInput Operator = _operator.Peek();
                                LeftParFound = IsLeftParentesis(Operator);
                                if (!LeftParFound)
                                {
                                    PopOperation = true;
                                    _output.Push(_operator.Pop());
                                }
                            }
                            if (!LeftParFound)
                            {
                                Logger.Log("ShuntingYard Parser : Error missing left parentesis", "ShuntingYard");
                                Rslt = false;
                                break;
                            }
                            continue;
                        }
                        // Operators already on the stack with higher precedence are output before
                        // the new one is pushed.
                        if (IsAnOperator(Tok))
                        {
                            PrecedensAssociativity Pa = m_DPA[Tok];
                            bool PopOperation = true;
                            while (_operator.Count > 0 & PopOperation==true)
                            {
                                TInput op = _operator.Peek();
                                PopOperation = false;
                                if (IsAnOperator(op) || IsAFunction(op))
                                {
                                    PrecedensAssociativity Poa = m_DPA[op];
                                    // Left-associative operators also pop an equal precedence, so
                                    // "a - b - c" gives a b - c -. Right-associative ones do not,
                                    // so "a ^ b ^ c" gives a b c ^ ^. A top for which IsAnOperator
                                    // and IsAFunction are both false ends the loop.
                                    if ((Pa.Associativity == PrecedensAssociativity.Asso.Left & Pa.Prec <= Poa.Prec) ||
                                        (Pa.Associativity == PrecedensAssociativity.Asso.Right & Pa.Prec < Poa.Prec))
                                    {
                                        PopOperation = true;
                                        _output.Push(_operator.Pop());
                                    }
                                }
                            }
                            _operator.Push(Tok);
                            continue;
                        }
                        if (IsLeftParentesis(Tok))
                        {
                            _operator.Push(Tok);
                            continue;
                        }
                        // Operators back to the matching left parenthesis are output, and that
                        // parenthesis is then discarded; reaching an empty stack means a stray
                        // right parenthesis.
                        if (IsRightParentesis(Tok))
                        {
                            bool LeftParFound = false;
                            bool PopOperation = true;
                            while (_operator.Count>0 & PopOperation==true)
                            {
                                TInput op = _operator.Peek();
                                PopOperation = false;
                                LeftParFound = IsLeftParentesis(op);
                                if (!LeftParFound)
                                {
                                    PopOperation = true;
                                    _output.Push(_operator.Pop());
                                }
                            }
                            if (!LeftParFound)
                            {
                                Logger.Log("ShuntingYard Parser : Error missing left parentesis", "ShuntingYard");
                                Rslt = false;
                                break;
                            }
                            else
                            {
                                //pop the left parenthesis
                                _operator.Pop();
                            }
                            continue;
                        }
                    }
                }
            }

            // Anything left that IsParentesis flags as non-zero was never closed or matched, so
            // the input is rejected.
            while (_operator.Count > 0)
            {
                TInput op = _operator.Peek();
                if (IsParentesis(op) != 0)
                {
                    Logger.Log("ShuntingYard Parser : Error missing with parentesis", "ShuntingYard");
                    Rslt = false;
                    break;
                }
                else
                    _output.Push(_operator.Pop());
            }
            return Rslt;
        }



        public TRslt Parse_LL(List<TInput> _lvalue)
        {
            //NOTES STACK is pushing the end of the queue first
            TRslt Rslt = default(TRslt);
            Stack<TInput> rpnOutput = new Stack<TInput>();
            Stack<TInput> operators = new Stack<TInput>();

            if (ToRPN(_lvalue, ref rpnOutput, ref operators))
            {
                // A Stack enumerates from the top, so reversing it restores push order, which is
                // the RPN order the evaluation loop consumes from the front.
                Queue<TInput> rpn = new Queue<TInput>(Enumerable.Reverse(rpnOutput));
                Stack<TRslt> output = new Stack<TRslt>();
                while (rpn.Count > 0)
                {
                    TInput tok = rpn.Dequeue();

                    // Every operator is treated as binary. The first value popped is the right
                    // operand, so "8 - 3" calls Operate with 8 then 3.
                    if (IsAnOperator(tok))
                    {
                        TRslt a = output.Pop();
                        TRslt b = output.Pop();
                        output.Push(Operate(tok, b, a));
                    }
                    else if (IsAFunction(tok))
                    {
                        // The registered count of values is popped, then reversed into call order,
                        // so f(x, y) pops y then x and passes x, y.
                        List<TRslt> larg = new List<TRslt>();
                        int nbrArg = m_DFuncNbrArg[tok];
                        for (int i = 0; i < nbrArg; i++)
                            larg.Add(output.Pop());
                        larg.Reverse();
                        output.Push(Operate(tok, larg.ToArray()));
                    }
                    else if (IsIdentifier(tok))
                        output.Push(CastIdentifier(tok));
                }
                // The value on top is the result. An empty token list leaves the stack empty and
                // Peek throws, as Pop does when an operator lacks operands.
                Rslt = output.Peek();
            }
            return Rslt;
        }

    
       
    }
}
