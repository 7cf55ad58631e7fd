/*
 * Defines the integer type codes that the expression parser works with, and Token, which pairs one
 * code with its source text. A code's group sits in a high bit (16 operand, 256 arithmetic, 512
 * comparison, 1024 logic, 2048 unary) and its member in the low bits, so Token's group tests are
 * single masks. Precedence, associativity and commutativity are switches on the exact code.
 * GetTokenText maps codes back to text for Parser's operator lookup.
 */
using System;

namespace valrovia.Expressions
{
    /// <summary>
    /// Token types are bit flags: every operand type has the bit 16 (the operand mask), every operator
    /// type one of the bits 256..2048 (the operator mask 3840). Operator tokens carry their operation
    /// type as token type.
    /// </summary>
    public static class TokenType
    {
        public const int EMPTY = 0;
        /// <summary>
        /// Parentheses, the separator and FUNCTION use single bits below 16, outside every group
        /// mask.
        /// </summary>
        public const int OpenParenthesis = 1;
        public const int ClosedParenthesis = 2;
        public const int SEPARATOR = 4;
        public const int FUNCTION = 8;
        /// <summary>
        /// The low bits tell members of a group apart, and they overlap the structural types:
        /// LITERAL_STRING 20 holds SEPARATOR's bit 4. So code compares these exact values with ==,
        /// and only bit 16 is tested as a mask.
        /// </summary>
        public const int LITERAL_BOOLEAN = 16 | 1;
        public const int LITERAL_INTEGER = 16 | 2;
        public const int LITERAL_FLOAT = 16 | 3;
        public const int LITERAL_STRING = 16 | 4;
        public const int LITERAL_PARAMETER = 16 | 5;
    }

    /// <summary>Binary operations: arithmetic (256), comparison (512), logic (1024).</summary>
    public static class ExpressionBinaryOperationType
    {
        /// <summary>
        /// Members of each operator group use the low bits 1 to 6, which is the range Parser's
        /// OperatorType scans when it matches operator text.
        /// </summary>
        public const int ADD = 256 | 1;
        public const int SUB = 256 | 2;
        public const int MUL = 256 | 3;
        public const int DIV = 256 | 4;
        public const int MOD = 256 | 5;
        public const int POW = 256 | 6;
        public const int EQ = 512 | 1;
        public const int NEQ = 512 | 2;
        public const int LT = 512 | 3;
        public const int LTE = 512 | 4;
        public const int GT = 512 | 5;
        public const int GTE = 512 | 6;
        public const int AND = 1024 | 1;
        public const int OR = 1024 | 2;
    }

    /// <summary>Unary operations (2048).</summary>
    public static class ExpressionUnaryOperationType
    {
        public const int NOT = 2048 | 1;
        public const int NEGATE = 2048 | 2;
    }

    /// <summary>None: (a op b) op c may not be regrouped as a op (b op c).</summary>
    public enum EOperatorAssociativity
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// A tokenized element of an expression: its type, its text and whether the source wrapped it in
    /// parentheses.
    /// </summary>
    public class Token
    {
        const int OperandMask = 16;
        /// <summary>
        /// 1792 covers the arithmetic, comparison and logic groups. The unary bit 2048 is kept
        /// apart, so - as NEGATE is not taken for a binary operator.
        /// </summary>
        const int BinaryMask = 256 | 512 | 1024;
        const int UnaryMask = 2048;

        public int Type { get; private set; }
        /// <summary>
        /// Text and Parenthesis stay settable after construction; Parser sets Parenthesis once it
        /// has closed a bracketed sub-expression.
        /// </summary>
        public string Text { get; set; }
        public bool Parenthesis { get; set; }

        public Token(int type, string text, bool parenthesis)
        {
            Type = type;
            Text = text;
            Parenthesis = parenthesis;
        }

        /// <summary>
        /// Parentheses, separators, FUNCTION and EMPTY have none of the group bits, so these tests
        /// return false for them.
        /// </summary>
        public bool IsOperand() { return (Type & OperandMask) != 0; }
        public bool IsBinaryOperator() { return (Type & BinaryMask) != 0; }
        public bool IsUnaryOperator() { return (Type & UnaryMask) != 0; }
        public bool IsOperator() { return IsBinaryOperator() || IsUnaryOperator(); }
        public bool IsBooleanOperator() { return IsBooleanOperator(Type); }

        /// <summary>Comparisons, AND, OR and NOT give a boolean.</summary>
        public static bool IsBooleanOperator(int type)
        {
            // Tests the comparison and logic bits, so EQ 513 and OR 1026 give true, ADD 257 gives
            // false, and among the unary operations only NOT gives true.
            return (type & (512 | 1024)) != 0 || type == ExpressionUnaryOperationType.NOT;
        }

        /// <summary>Higher binds tighter; 0 for anything that is not an operator.</summary>
        public int Precedence()
        {
            // Example: a || b && c == d + e * f ^ g groups as a || (b && (c == (d + (e * (f ^
            // g))))). The unary 8 is not read by Parser, which binds unary operators through
            // ParseUnary instead.
            switch (Type)
            {
                case ExpressionBinaryOperationType.OR: return 1;
                case ExpressionBinaryOperationType.AND: return 2;
                case ExpressionBinaryOperationType.EQ:
                case ExpressionBinaryOperationType.NEQ: return 3;
                case ExpressionBinaryOperationType.LT:
                case ExpressionBinaryOperationType.LTE:
                case ExpressionBinaryOperationType.GT:
                case ExpressionBinaryOperationType.GTE: return 4;
                case ExpressionBinaryOperationType.ADD:
                case ExpressionBinaryOperationType.SUB: return 5;
                case ExpressionBinaryOperationType.MUL:
                case ExpressionBinaryOperationType.DIV:
                case ExpressionBinaryOperationType.MOD: return 6;
                case ExpressionBinaryOperationType.POW: return 7;
                case ExpressionUnaryOperationType.NOT:
                case ExpressionUnaryOperationType.NEGATE: return 8;
                default: return 0;
            }
        }

        /// <summary>a+b+c, a*b*c, a&amp;&amp;b&amp;&amp;c, a||b||c regroup freely; the others do not.</summary>
        public EOperatorAssociativity Associativity()
        {
            // Subtraction, division, modulo and power are None because a-(b-c) differs from
            // (a-b)-c. Comparisons are None as well, since a<b<c compares a boolean with c.
            switch (Type)
            {
                case ExpressionBinaryOperationType.ADD:
                case ExpressionBinaryOperationType.MUL:
                case ExpressionBinaryOperationType.AND:
                case ExpressionBinaryOperationType.OR: return EOperatorAssociativity.Left;
                default: return EOperatorAssociativity.None;
            }
        }

        /// <summary>
        /// EQ and NEQ commute yet stay None for associativity, so swapping operands and regrouping
        /// them are separate permissions.
        /// </summary>
        public bool Conmutative()
        {
            switch (Type)
            {
                case ExpressionBinaryOperationType.ADD:
                case ExpressionBinaryOperationType.MUL:
                case ExpressionBinaryOperationType.EQ:
                case ExpressionBinaryOperationType.NEQ:
                case ExpressionBinaryOperationType.AND:
                case ExpressionBinaryOperationType.OR: return true;
                default: return false;
            }
        }

        /// <summary>
        /// SUB and NEGATE share "-". The "=" that Parser accepts is never produced here, so EQ
        /// always writes "==". Literals, FUNCTION and EMPTY give the empty string.
        /// </summary>
        public static string GetTokenText(int type)
        {
            switch (type)
            {
                case TokenType.OpenParenthesis: return "(";
                case TokenType.ClosedParenthesis: return ")";
                case TokenType.SEPARATOR: return ",";
                case ExpressionBinaryOperationType.ADD: return "+";
                case ExpressionBinaryOperationType.SUB: return "-";
                case ExpressionBinaryOperationType.MUL: return "*";
                case ExpressionBinaryOperationType.DIV: return "/";
                case ExpressionBinaryOperationType.MOD: return "%";
                case ExpressionBinaryOperationType.POW: return "^";
                case ExpressionBinaryOperationType.EQ: return "==";
                case ExpressionBinaryOperationType.NEQ: return "!=";
                case ExpressionBinaryOperationType.LT: return "<";
                case ExpressionBinaryOperationType.LTE: return "<=";
                case ExpressionBinaryOperationType.GT: return ">";
                case ExpressionBinaryOperationType.GTE: return ">=";
                case ExpressionBinaryOperationType.AND: return "&&";
                case ExpressionBinaryOperationType.OR: return "||";
                case ExpressionUnaryOperationType.NOT: return "!";
                case ExpressionUnaryOperationType.NEGATE: return "-";
                default: return string.Empty;
            }
        }

        /// <summary>The literal token type of a value of the given type.</summary>
        public static int GetTokenType(Type type)
        {
            // Types outside these lists, such as char, uint or ulong, map to EMPTY.
            if (type == typeof(bool)) return TokenType.LITERAL_BOOLEAN;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)) return TokenType.LITERAL_INTEGER;
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return TokenType.LITERAL_FLOAT;
            if (type == typeof(string)) return TokenType.LITERAL_STRING;
            return TokenType.EMPTY;
        }

        /// <summary>The token's text: StrategyStringParser writes tokens back into expressions with it.</summary>
        public override string ToString()
        {
            // For a string literal this is the content without quotes, because Tokenize strips
            // them.
            return Text;
        }
    }
}
