/*
 * Span helpers in 0-based lines and columns: one computes a node's span from its parse tree
 * tokens, one widens a span to cover another, and one tests an HRESULT, where any non-negative
 * value is success.
 */
using System.Linq;

using Irony.Ast;
using Irony.Parsing;
using Microsoft.VisualStudio.TextManager.Interop;

namespace BabeLua.LanguageService.Common
{
    static class NativeMethods
    {
        /// <summary>
        /// The node's span, from its first token to the end of its last, in 0-based lines and
        /// columns.
        /// </summary>
        public static void ComputerTextSpan(ref TextSpan span, AstNode node)
        {
            var first = node.TreeNode.FindToken();
            var last = LastToken(node.TreeNode);
            var lines = last.Text.Split('\n');
            span.iStartLine = first.Location.Line;
            span.iStartIndex = first.Location.Column;
            span.iEndLine = last.Location.Line + lines.Length - 1;
            span.iEndIndex = (lines.Length > 1 ? 0 : last.Location.Column) + lines.Last().Length;
        }

        static Token LastToken(ParseTreeNode node)
        {
            // Returns the node's own token, otherwise searches its children from the right, depth
            // first. It gives null when no token is found.
            return node.Token ?? node.ChildNodes.AsEnumerable().Reverse().Select(LastToken).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Widens span so that it also covers other.
        /// </summary>
        public static void AddTextSpan(ref TextSpan span, ref TextSpan other)
        {
            if (other.iStartLine < span.iStartLine || other.iStartLine == span.iStartLine && other.iStartIndex < span.iStartIndex)
            {
                span.iStartLine = other.iStartLine;
                span.iStartIndex = other.iStartIndex;
            }
            if (other.iEndLine > span.iEndLine || other.iEndLine == span.iEndLine && other.iEndIndex > span.iEndIndex)
            {
                span.iEndLine = other.iEndLine;
                span.iEndIndex = other.iEndIndex;
            }
        }

        public static bool Succeeded(int hr)
        {
            return hr >= 0;
        }
    }
}
