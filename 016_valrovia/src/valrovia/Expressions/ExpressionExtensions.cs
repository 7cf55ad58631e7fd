/*
 * Gives Expression and ExpressionNode one-call wrappers over the visitors: cloning, parent lookup,
 * merge checks and merging, lookup by Id and token output. Each call creates a fresh visitor, so
 * no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace valrovia.Expressions {

    public static class ExpressionExtensions {
        public static Expression Clone(this Expression expression) {
            return new ExpressionCloner().Clone(expression);
        }

        public static ExpressionNode GetParent(this Expression expression, ExpressionNode node) {
            return new ExpressionContainmentValidator().GetParent(expression, node);
        }

        public static bool CanMerge(this Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            return new ExpressionMergeProvider().CanMerge(expression, node, considerNonDiacriticParenthesis);
        }

        public static ExpressionMerge GetMerge(this Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            return new ExpressionMergeProvider().GetMerge(expression, node, considerNonDiacriticParenthesis);
        }

        /// <summary>
        /// TryMerge hands back the merge whether or not it was applied, so callers must check
        /// Mergeable; Merge instead throws InvalidOperationException when the node cannot be
        /// merged.
        /// </summary>
        public static ExpressionMerge TryMerge(this Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            return new ExpressionMerger().TryMerge(expression, node, considerNonDiacriticParenthesis);
        }

        public static ExpressionMerge Merge(this Expression expression, ExpressionNode node, bool considerNonDiacriticParenthesis = false) {
            return new ExpressionMerger().Merge(expression, node, considerNonDiacriticParenthesis);
        }

        public static bool ContainsNode(this Expression expression, ExpressionNode node) {
            // Presence is decided by Id through ExpressionNodeMapper, not by reference as in
            // ExpressionContainmentValidator, so a different node with the same Id also counts.
            return expression.GetNode(node.Id) != null;
        }

        public static ExpressionNode GetNode(this Expression expression, int id) {
            return new ExpressionNodeMapper().GetNode(expression, id);
        }

        public static ExpressionNode GetNode(this ExpressionNode node, int id) {
            return new ExpressionNodeMapper().GetNode(node, id);
        }

        public static string Print(this Expression expression) {
            // Token texts are joined with no separator, so spacing appears only if the token text
            // carries it.
            return expression.Print(token => token.Text);
        }

        public static string Print(this Expression expression, Func<Token, string> tokenFormatter) {
            StringBuilder sb = new StringBuilder();
            expression.ProcessTokens(token => {
                sb.Append(tokenFormatter(token));
            });
            return sb.ToString();
        }

        public static List<Token> ProcessTokens(this Expression expression, List<Token> tokens) {
            // A null list is replaced by a new one; a given list is appended to and returned.
            tokens = tokens ?? new List<Token>();
            // Tokens are collected through the callback passed to the ExpressionTokenProcessor
            // constructor, and the processor instance itself is discarded.
            new ExpressionTokenProcessor(expression, token => {
                tokens.Add(token);
            });
            return tokens;
        }

        public static IEnumerable<Token> ProcessTokens(this Expression expression) {
            return expression.ProcessTokens(new List<Token>());
        }

        public static void ProcessTokens(this Expression expression, Action<Token> tokenConsumer) {
            new ExpressionTokenProcessor(expression, tokenConsumer);
        }
    }
}
