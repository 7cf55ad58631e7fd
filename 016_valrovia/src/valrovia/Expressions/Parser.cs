/*
 * Tokenize first turns the text into Tokens, and BuildTree then runs a precedence-climbing descent
 * over them. ParseBinary handles operator chains, ParseUnary handles prefix - and !, and
 * ParsePrimary handles literals, parameters, calls and parentheses. The token list, the read
 * position and the id counter are per-instance state that each BuildTree call resets, so one
 * Parser must not run two parses at once. Syntax errors are thrown as FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace valrovia.Expressions
{
    /// <summary>
    /// Turns an expression string into a tree: literals (integer, float, true/false, quoted strings),
    /// parameters, functions name(a, b), parentheses, unary - and !, and the binary operators of
    /// <see cref="Token.GetTokenText"/> (plus = as equality), with the usual precedences. ^ groups from
    /// the right, the others from the left. A sub-expression written in parentheses keeps the flag on
    /// its token. Nodes get increasing ids in the order they are built.
    /// </summary>
    public class Parser
    {
        private List<Token> tokens;
        private int position;
        private int nextId;

        public ExpressionNode BuildTree(string expression)
        {
            tokens = Tokenize(expression);
            position = 0;
            nextId = 0;
            if (tokens.Count == 0) throw new FormatException("Empty expression");
            var root = ParseBinary(1);
            // Leftover tokens mean the text did not form a single expression; for example, "a b"
            // parses a and stops at b.
            if (position < tokens.Count) throw new FormatException("Unexpected token " + tokens[position].Text);
            return root;
        }

        private Token Peek { get { return position < tokens.Count ? tokens[position] : null; } }

        private ExpressionNode ParseBinary(int minPrecedence)
        {
            var left = ParseUnary();
            while (Peek != null && Peek.IsBinaryOperator() && Peek.Precedence() >= minPrecedence)
            {
                var op = tokens[position++];
                // For ^ the right side accepts the same precedence again, which makes it group
                // from the right: 2^3^2 is 2^(3^2) = 512. The other operators require one level
                // higher, so 8-3-2 is (8-3)-2 = 3.
                int next = op.Type == ExpressionBinaryOperationType.POW ? op.Precedence() : op.Precedence() + 1;
                var right = ParseBinary(next);
                left = new ExpressionBinaryOperator(nextId++, op, left, right);
            }
            return left;
        }

        private ExpressionNode ParseUnary()
        {
            var token = Peek;
            // Tokenize emits - as SUB and ! as NOT, so both are accepted here. A - that reaches
            // this point comes before a non-number, because a sign before digits is already part
            // of the literal. Unary operators bind tighter than any binary one: -x^2 is (-x)^2,
            // and -2^2 is 4 because "-2" is one literal.
            if (token != null && (token.Text == "-" || token.Text == "!") && (token.IsBinaryOperator() || token.IsUnaryOperator()))
            {
                position++;
                var unary = new Token(token.Text == "-" ? ExpressionUnaryOperationType.NEGATE : ExpressionUnaryOperationType.NOT, token.Text, false);
                var operand = ParseUnary();
                return new ExpressionUnaryOperator(nextId++, unary, operand);
            }
            return ParsePrimary();
        }

        private ExpressionNode ParsePrimary()
        {
            var token = Peek;
            if (token == null) throw new FormatException("Unexpected end of expression");
            position++;
            if (token.Type == TokenType.OpenParenthesis)
            {
                var node = ParseBinary(1);
                Expect(TokenType.ClosedParenthesis);
                // The flag goes on the root token of the inner tree, so in (a+b)*c it marks the +
                // node.
                node.Token.Parenthesis = true;
                return node;
            }
            if (token.IsOperand())
                return new ExpressionOperand(nextId++, token);
            if (token.Type == TokenType.FUNCTION)
            {
                // Tokenize makes a word a FUNCTION only when "(" follows it, so this Expect finds
                // that parenthesis. f() yields no arguments, and a trailing comma as in f(a,)
                // fails in ParsePrimary on the ")".
                Expect(TokenType.OpenParenthesis);
                var args = new List<ExpressionNode>();
                if (Peek != null && Peek.Type == TokenType.ClosedParenthesis)
                {
                    position++;
                }
                else
                {
                    args.Add(ParseBinary(1));
                    while (Peek != null && Peek.Type == TokenType.SEPARATOR)
                    {
                        position++;
                        args.Add(ParseBinary(1));
                    }
                    Expect(TokenType.ClosedParenthesis);
                }
                return new ExpressionFunction(nextId++, token, args.ToArray());
            }
            throw new FormatException("Unexpected token " + token.Text);
        }

        private void Expect(int type)
        {
            if (Peek == null || Peek.Type != type) throw new FormatException("Expected " + Token.GetTokenText(type));
            position++;
        }

        /// <summary>
        /// Two-character operators come first so that Array.Find matches "&lt;=" before "&lt;" and
        /// "==" before "=".
        /// </summary>
        private static readonly string[] Operators = { "==", "!=", "<=", ">=", "&&", "||", "+", "-", "*", "/", "%", "^", "<", ">", "=", "!", "(", ")", "," };

        private static int OperatorType(string text)
        {
            switch (text)
            {
                case "=": return ExpressionBinaryOperationType.EQ;
                case "!": return ExpressionUnaryOperationType.NOT;
                case "(": return TokenType.OpenParenthesis;
                case ")": return TokenType.ClosedParenthesis;
                case ",": return TokenType.SEPARATOR;
            }
            // Scans the binary groups 256, 512 and 1024 with members 1 to 6 for the operator whose
            // GetTokenText equals text. "-" therefore resolves to SUB, never to NEGATE (2048).
            for (int type = 256; type <= 1024; type <<= 1)
                for (int i = 1; i <= 6; i++)
                    if (Token.GetTokenText(type | i) == text) return type | i;
            throw new FormatException("Unknown operator " + text);
        }

        /// <summary>A - right before a number where an operand is expected is the number's sign.</summary>
        private static List<Token> Tokenize(string s)
        {
            var list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                // After an operand or ")", a - means subtraction; elsewhere it may sign a number.
                // So a-1 gives a, SUB, 1, while a*-1 gives a, MUL and the literal -1.
                bool operandExpected = list.Count == 0 || !(list[list.Count - 1].IsOperand() || list[list.Count - 1].Type == TokenType.ClosedParenthesis);
                if (char.IsDigit(c) || c == '.' || (c == '-' && operandExpected && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    int start = i++;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    string number = s.Substring(start, i - start);
                    list.Add(new Token(number.Contains(".") ? TokenType.LITERAL_FLOAT : TokenType.LITERAL_INTEGER, number, false));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.')) i++;
                    string word = s.Substring(start, i - start);
                    int next = i;
                    while (next < s.Length && char.IsWhiteSpace(s[next])) next++;
                    // Whitespace may sit between a function name and its "(". true and false count
                    // as booleans only when written in that exact lowercase.
                    if (next < s.Length && s[next] == '(') list.Add(new Token(TokenType.FUNCTION, word, false));
                    else if (word == "true" || word == "false") list.Add(new Token(TokenType.LITERAL_BOOLEAN, word, false));
                    else list.Add(new Token(TokenType.LITERAL_PARAMETER, word, false));
                }
                else if (c == '"' || c == '\'')
                {
                    // A string ends at the next quote of the same kind, with no escapes, so the
                    // other quote character may appear inside it. The token text excludes the
                    // quotes.
                    int end = s.IndexOf(c, i + 1);
                    if (end < 0) throw new FormatException("Unterminated string");
                    list.Add(new Token(TokenType.LITERAL_STRING, s.Substring(i + 1, end - i - 1), false));
                    i = end + 1;
                }
                else
                {
                    string op = Array.Find(Operators, o => string.CompareOrdinal(s, i, o, 0, o.Length) == 0);
                    if (op == null) throw new FormatException("Unexpected character " + c);
                    list.Add(new Token(OperatorType(op), op, false));
                    i += op.Length;
                }
            }
            return list;
        }
    }
}
