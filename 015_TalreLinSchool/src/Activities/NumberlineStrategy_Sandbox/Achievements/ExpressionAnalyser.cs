/*
 * Splits an expression into tokens with the valrovia expression library. It then keeps the
 * operators and operands as separate lists, chosen by bit masks over the token type. The three
 * lists are rebuilt on each ProcessExpression call and can then be counted or filtered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using valrovia.Expressions;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  public class ExpressionAnalyser
  {
    private List<Token> tokens = new List<Token>();
    private List<Token> operatorTokens = new List<Token>();
    private List<Token> operandTokens = new List<Token>();
    private int operandMask = 16;
    private int operatorMask = 3840;

    public List<Token> Tokens => this.tokens;

    public List<Token> OperatorTokens => this.operatorTokens;

    public List<Token> OperandTokens => this.operandTokens;

    public void ProcessExpression(string _expression)
    {
      // The lists are cleared first, and then the tokens and both filtered lists are reassigned
      // with new lists. Lists that callers got before this call are left empty instead of holding
      // the new results.
      this.tokens.Clear();
      this.operatorTokens.Clear();
      this.operandTokens.Clear();
      valrovia.Expressions.Expression expression = new valrovia.Expressions.Expression(_expression);
      this.tokens = expression.ProcessTokens().ToList<Token>();
      // Operators and operands are chosen by mask, not by exact type. Any token type that shares a
      // bit with a mask counts toward that group.
      this.operatorTokens = this.FindTokensWithMask(this.operatorMask);
      this.operandTokens = this.FindTokensWithMask(this.operandMask);
    }

    public int CountTokenOccurence(string _tokenText) => this.tokens.Count<Token>(token => token.Text == _tokenText);

    public int CountTokenOccurence(int _tokenType) => this.tokens.Count<Token>(token => token.Type == _tokenType);

    public List<Token> FindTokens(int _tokenType) => this.tokens.FindAll(token => token.Type == _tokenType);

    /// <summary>
    /// A token is kept when its type and the mask have at least one bit in common. FindTokens, by
    /// contrast, keeps only tokens whose type is exactly equal.
    /// </summary>
    public List<Token> FindTokensWithMask(int _mask) => this.tokens.FindAll(token => (token.Type & _mask) != 0);
  }
}
