/*
 * Turns an equation string into a term tree with a shunting-yard parser. The constructor registers
 * the accepted operators, functions and the comma separator. Execute rewrites the input so tokens
 * are separated by single spaces, splits it into a token list and hands that to Parse_LL. The base
 * parser calls back into the Is* classifiers for each token, CastIdentifier for leaves and Operate
 * to combine operands.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Globalization;
using TALRETRA.Utils;

namespace TALRETRA.Math.Equation
{
    public class MthTermeParser : ShuntingYardParser<MthTermeBase, string>
    {
        public MthTermeParser()
        {
            //Declare operateur accept by this Parser
            AddOperator("+", 2, PrecedensAssociativity.Asso.Left);
            // Precedence grows from + and - (2) through * and / (3) to ^ (4), which is
            // right-associative, so 2^3^2 groups as 2^(3^2).
            AddOperator("-", 2, PrecedensAssociativity.Asso.Left);
            AddOperator("*", 3, PrecedensAssociativity.Asso.Left);
            AddOperator("/", 3, PrecedensAssociativity.Asso.Left);
            AddOperator("^", 4, PrecedensAssociativity.Asso.Right);

            // Functions get precedence 5; cos and sin take one argument, max takes two, split by
            // the separator.
            AddFunc("cos", 1, 5, PrecedensAssociativity.Asso.Left);
            AddFunc("sin", 1, 5, PrecedensAssociativity.Asso.Left);
            AddFunc("max", 2, 5, PrecedensAssociativity.Asso.Left);

            AddSeparator(",");
        }

        public MthTermeBase Execute(string _input)
        {
            // Empty entries from leading or repeated spaces are dropped before parsing.
            var value = FormatEquation(_input).Split(' ').ToList();
            value.RemoveAll(Sz=>Sz == "");
            return Parse_LL(value);
        }
        
        /// <summary>
        /// Any token that is not an operator, function, separator or parenthesis counts as a
        /// variable, so names such as x or abc are accepted without further checks.
        /// </summary>
        public override bool IsIdentifier(string _value) { return IsANumber(_value) || IsAVariable(_value); }

        public override bool IsANumber(string _v)
        {
            float val;
            return float.TryParse(_v, NumberStyles.Number, CultureInfo.InvariantCulture, out val);
        }

        public override bool IsAVariable(string _v)
        {
            bool res = false;

            res |= IsAnOperator(_v);
            res |= IsAFunction(_v);
            res |= IsSeperator(_v);
            res |= IsParentesis(_v) != 0;

            return !res;
        }
        public override bool IsAnOperator(string _v) { return m_LOperator.Contains(_v); } 
        public override bool IsAFunction(string _v) { return m_LFunction.Contains(_v); }
        /// <summary>
        /// Returns -1 for "(", 1 for ")" and 0 for any other token.
        /// </summary>
        public override int IsParentesis(string _value)
        {
            int parantesis = 0;

            if (IsLeftParentesis(_value))
            {
                parantesis = -1;
            }
            else if (IsRightParentesis(_value))
            {
                parantesis = 1;
            }

            return parantesis;
        }
        public override bool IsLeftParentesis(string _value) { return _value == "("; }
        public override bool IsRightParentesis(string _value) { return _value == ")"; }
        public override bool IsSeperator(string _Value) { return m_LSeparator.Contains(_Value); }

        public override MthTermeBase CastIdentifier(string _value)
        {
            var termeRet = MthTermeStr.Parse(_value);

            if (termeRet != null)
            {
                return termeRet;
            }
            else
            {
                throw new System.Exception("Wrong identifier!!");
            }
        }
        public override MthTermeBase Operate(string _Operator, params MthTermeBase[] _value)
        {
            // MthTermesUtils.Operate2 builds the combined term; a null result raises an exception.
            var termeRet = MthTermesUtils.Operate2(_Operator, _value);

            if (termeRet != null)
            {
                return termeRet;
            }
            else
            {
                throw new System.Exception("Wrong operator!!");
            }
        }

        private string FormatEquation(string _value)
        {
            string lRes = _value;

            // All input spaces are removed first so spacing is rebuilt uniformly, then each
            // parenthesis is padded.
            lRes = lRes.Replace(" ", "");
            lRes = lRes.Replace("("," ( ");
            lRes = lRes.Replace(")", " ) ");
            for (int i =0; i < m_LFunction.Count;i++)
            {
                int position = 0;
                bool found = true;
                while (found)
                {
                    found = false;
                    position = _value.IndexOf(m_LFunction[i], position);
                    if (position >= 0)
                    {
                        _value.Insert(position, " ");
                        position++;
                        found = true;
                    }
                }
            }

            for (int i = 0; i < m_LFunction.Count; i++)
            {
                int position = 0;
                bool found = true;
                while (found)
                {
                    found = false;
                    position = _value.IndexOf(m_LFunction[i], position);
                    if (position >= 0)
                    {
                        _value.Insert(position, " ");
                        position++;
                        found = true;
                    }
                }
            }

            // Walking backwards keeps insertions from shifting characters not yet visited; a space
            // goes before every operator except at index 0, so a leading sign stays on its number.
            for (int i = lRes.Length-1; i > 0; i--)
            {
                if (IsAnOperator(lRes[i].ToString()))
                {
                    lRes = lRes.Insert(i," ");
                }
            }
            lRes = lRes.Replace("  ", " ");
            // A space is added after an operator unless the character two places back, past the
            // single separating space, is an operator or "(", which marks a unary sign: "2-3"
            // becomes "2 - 3", "2*-3" becomes "2 * -3" and "(-3)" becomes "( -3 )".
            for (int i = 2; i < lRes.Length-1; i++)
            {
                if (IsAnOperator(lRes[i].ToString()) && lRes[i+1]!= ' ')
                {
                    if (!IsAnOperator(lRes[i - 2].ToString()) && lRes[i - 2] != '(')
                    {
                        lRes = lRes.Insert(i+1, " ");
                    }
                }
            }
            lRes = lRes.Replace("  ", " ");
            lRes = lRes.TrimStart(' ').TrimEnd(' ');

            return lRes;
        }
    }
}
