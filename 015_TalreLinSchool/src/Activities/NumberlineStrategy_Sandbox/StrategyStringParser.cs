/*
 * Turns an arithmetic expression string into one or more StrategyData paths, each a list of number
 * line points visited while evaluating the expression step by step. ParseStrategyData classifies
 * the expression by counting operator characters and dispatches to the addition/subtraction,
 * multiplication or division builder. Each builder rewrites the expression into alternative chains
 * and tokenizes them with Expression. GenerateData then folds the tokens into points through
 * OperateNextToken. Division reuses the multiplication builder on an equivalent product.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using valrovia.Expressions;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox
{
  public static class StrategyStringParser
  {
    // Convert Equation to Strategy Data
    public static List<StrategyData> ParseStrategyData(this string _equation)
    {
      // A colon counts as a division sign, so 12:4 is handled as 12/4. Every '-' counts toward
      // numAdd, including a leading minus.
      string equation = _equation.Replace(':', '/');
      List<StrategyData> allStrategies = new List<StrategyData>();

      // Count the number of each operator in the equation to determine the type of operation
      int numMultiply = equation.Count(f => f == '*');
      int numDivide = equation.Count(f => f == '/');
      int numAdd = equation.Count(f => f == '+' || f == '-');

      // Mutually exlussive general types so that we can generalize across all equations
      if (numAdd > 0 || (numAdd == 0 && numMultiply == 0 && numDivide == 0))
      // Addition and/or subtraction strategies
      {
        if (numMultiply > 0 || numDivide > 0)
        {
          throw new ArgumentException(string.Format("StrategyStringParser : addition/subtraction can not be mixed with multiplication and/or division : {0}", _equation));
        }

        allStrategies.AddRange(ParseAdditionSubtraction(equation));
      }
      else if (numMultiply == 1 && numDivide == 0)
      // Multiplication strategies
      {
        allStrategies.AddRange(ParseMultiplication(equation));
      }
      else if (numMultiply == 0 && numDivide == 1)
      // Division strategies
      {
        allStrategies.AddRange(ParseDivision(equation));
      }
      else
      {
        throw new ArgumentException(string.Format("StrategyStringParser : multiplication/division only allowed 2 arguments : {0}", _equation));
      }

      return allStrategies;
    }

    /// <summary>
    /// Returns only the final point of the direct path. Unlike ParseStrategyData, it does not map
    /// ':' to '/'.
    /// </summary>
    public static NumberLinePoint GetCurrentNumberLinePoint(this string _equation)
    {
      List<Token> tokens = GenerateTokens(_equation);
      StrategyData strategyData = GenerateData(tokens);

      return strategyData.Points.Last();
    }

    // AdditionSubtraction Strategy Parser
    private static List<StrategyData> ParseAdditionSubtraction(string _rawExpression)
    {
      List<StrategyData> result = new List<StrategyData>();

      // Simple path strategy
      List<Token> tokens = GenerateTokens(_rawExpression);
      result.Add(GenerateData(tokens));

      // To fit the limitations of our current switch calculator, we generate a second set of instructions that don't subtract.
      if (tokens.Count == 3)
      {
        if (tokens.Any(t => t.Text == "-"))
        {
          // Points[1] holds the value after the first step, a-b. For 7-3 the difference is 4, and
          // the added paths read 7-4, 4+3 and 3+4 when the tokens format as their text.
          string difference = result[0].Points[1].FullValue.ToString(CultureInfo.InvariantCulture);
          result.Add(GenerateData(GenerateTokens(string.Format("{0}{1}{2}", tokens[0], tokens[1], difference))));
          result.Add(GenerateData(GenerateTokens(string.Format("{0}+{1}", difference, tokens[2]))));
          result.Add(GenerateData(GenerateTokens(string.Format("{0}+{1}", tokens[2], difference))));
        }
      }

      // This is the failsafe plus 0 path. Should work in all cases.
      tokens = GenerateTokens("0+" + _rawExpression);
      // Always appended last, so callers taking index 0 get the direct path, not this one.
      result.Add(GenerateData(tokens));

      return result;
    }

    // Multiplication Strategy Parser
    private static List<StrategyData> ParseMultiplication(string _rawExpression)
    {
      List<StrategyData> result = new List<StrategyData>();
      var tokens = GenerateTokens(_rawExpression);

      // Assumes the tokens read a, operator, b; any further tokens are ignored.
      decimal a = decimal.Parse(tokens[0].Text, CultureInfo.InvariantCulture);
      decimal b = decimal.Parse(tokens[2].Text, CultureInfo.InvariantCulture);
      decimal result1 = a * b;

      StringBuilder sb1 = new StringBuilder("0");
      StringBuilder sb2 = new StringBuilder(result1.ToString(CultureInfo.InvariantCulture));

      // aXb = b + b + ... + b (a times)
      for (int i = 0; i < a; i++)
      {
        // Each step adds b, except a final partial step of (a - i) * b when a is fractional: a =
        // 2.5 and b = 4 give steps of 4, 4 and 2. A zero or negative a yields no steps.
        sb1.AppendFormat(CultureInfo.InvariantCulture, "+{0}", Math.Min(1m, a - i) * b);
        sb2.AppendFormat(CultureInfo.InvariantCulture, "-{0}", Math.Min(1m, a - i) * b);
      }

      // Each ordering gives two paths, one counting up from 0 and one counting down from the
      // product, so four in total.
      result.Add(GenerateData(GenerateTokens(sb1.ToString())));
      result.Add(GenerateData(GenerateTokens(sb2.ToString())));

      // aXb = bXa = a + a + ... + a (b times)
      sb1 = new StringBuilder("0");
      sb2 = new StringBuilder(result1.ToString(CultureInfo.InvariantCulture));
      for (int i = 0; i < b; i++)
      {
        sb1.AppendFormat(CultureInfo.InvariantCulture, "+{0}", Math.Min(1m, b - i) * a);
        sb2.AppendFormat(CultureInfo.InvariantCulture, "-{0}", Math.Min(1m, b - i) * a);
      }

      result.Add(GenerateData(GenerateTokens(sb1.ToString())));
      result.Add(GenerateData(GenerateTokens(sb2.ToString())));

      return result;
    }

    // Division Strategy Parser
    private static List<StrategyData> ParseDivision(string _rawExpression)
    {
      List<StrategyData> result = new List<StrategyData>();

      var tokens = GenerateTokens(_rawExpression);
      decimal a = decimal.Parse(tokens[0].Text, CultureInfo.InvariantCulture);
      // Decimal division by zero throws DivideByZeroException at c = a / b.
      decimal b = decimal.Parse(tokens[2].Text, CultureInfo.InvariantCulture);

      // aXb = bXc <=> c = a/b
      decimal c = a / b;

      StringBuilder sb = new StringBuilder();
      // For 12/4, c = 3, and the product 4*3 supplies the four multiplication paths. A
      // single-point path at 3 is then appended.
      sb.AppendFormat(CultureInfo.InvariantCulture, "{0}*{1}", b, c);
      result.AddRange(ParseMultiplication(sb.ToString()));

      // Add result
      result.Add(GenerateData(GenerateTokens(c.ToString(CultureInfo.InvariantCulture))));

      return result;
    }

    // Convert Raw Expression into a list of Tokens
    private static List<Token> GenerateTokens(string _rawExpression)
    {
      Expression expression = new Expression(_rawExpression);
      return expression.ProcessTokens().ToList();
    }

    // Convert Tokens into Directions for the numberline
    private static StrategyData GenerateData(List<Token> _tokens)
    {
      List<NumberLinePoint> points = new List<NumberLinePoint>();
      decimal currentValue = new decimal();
      int i = 0;

      // If the first token is an operand, it becomes the first point. Otherwise folding starts
      // from 0 with no starting point, and the leading operator is applied to 0.
      if (_tokens[0].IsOperand())
      {
        currentValue = decimal.Parse(_tokens[0].Text, CultureInfo.InvariantCulture);
        i = 1;
        points.Add(NumberLineUtils.CreateNumberLinePointFromValue(currentValue));
      }

      for (; i < _tokens.Count; i += 2)
      {
        // The remaining tokens are taken as operator/operand pairs in list order, with no
        // precedence, so 2+3*4 visits 2, 5, 20. A trailing operator with no operand indexes past
        // the list and throws.
        currentValue = OperateNextToken(currentValue, _tokens[i], _tokens[i + 1]);

        points.Add(NumberLineUtils.CreateNumberLinePointFromValue(currentValue));
      }

      return new StrategyData(points);
    }

    // Operate Next Token based on input token
    private static decimal OperateNextToken(decimal _currentValue, Token _operatorToken, Token _operandToken)
    {
      decimal result = _currentValue;
      decimal operandValue = new decimal();

      if (!_operatorToken.IsOperator())
      {
        throw new ArgumentException(string.Format("StrategyStringParser : {0} is not an operator token", _operatorToken.Text));
      }

      if (!_operandToken.IsOperand())
      {
        throw new ArgumentException(string.Format("StrategyStringParser : {0} is not an operand token", _operandToken.Text));
      }

      operandValue = decimal.Parse(_operandToken.Text, CultureInfo.InvariantCulture);

      // Operator types other than these four leave the value unchanged.
      switch (_operatorToken.Type)
      {
        case ExpressionBinaryOperationType.ADD:
          result += operandValue;
          break;

        case ExpressionBinaryOperationType.SUB:
          result -= operandValue;
          break;

        case ExpressionBinaryOperationType.MUL:
          result *= operandValue;
          break;

        case ExpressionBinaryOperationType.DIV:
          result /= operandValue;
          break;
      }

      return result;
    }
  }
}
