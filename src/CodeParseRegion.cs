/*
 * Converts a pair of Irony tokens into an editor TextSpan for a collapsible region, with an
 * optional one-line banner.
 */
using System;
using System.Linq;
using Irony.Parsing;
using Microsoft.VisualStudio.TextManager.Interop;

namespace BabeLua.LanguageService.CodeParse
{
    class CodeParseRegion
    {
        public TextSpan Context;

        /// <summary>
        /// The span starts at the begin token, or just past it when isBeginTokenAddLength is true,
        /// and ends just past the end token; lines and columns are copied from the token locations
        /// as given.
        /// </summary>
        public CodeParseRegion(Token beginToken, Token endToken, bool isBeginTokenAddLength = false, string banner = null)
        {
            this.Context.iStartLine = beginToken.Location.Line;
            this.Context.iEndLine = endToken.Location.Line;
            this.Context.iEndIndex = endToken.Location.Column;
            this.Context.iStartIndex = beginToken.Location.Column;
            if (isBeginTokenAddLength)
            {
                this.Context.iStartIndex+=beginToken.Length;
            }
            this.Context.iEndIndex += endToken.Length;
            // For one multi-line token the end moves to its last line: a three-line comment adds
            // two lines and ends at that line's length. A one-line token keeps its own end.
            if (beginToken == endToken)
            {
                var b = beginToken.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                this.Context.iEndLine += b.Length - 1;
                if (b.Length > 1)
                {
                    this.Context.iEndIndex = b.Last().Length;
                }
            }
            // The banner is the first non-empty line of banner, with ... appended when more lines
            // follow; for a null or empty banner, or one made only of line breaks, Banner stays
            // null.
            if (!string.IsNullOrEmpty(banner))
            {
                var temp = banner.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (temp.Length > 0)
                {
                    this.Banner = temp[0];
                    if (temp.Length > 1)
                    {
                        this.Banner += "...";
                    }
                }
            }
        }


        public string Banner { get; private set; }
    }
}
