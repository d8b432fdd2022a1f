using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Irony.Parsing;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// The comment lines right above a definition. An "@return Type" line names what the function
    /// returns.
    /// </summary>
    class CodeParseElementComment
    {
        public CodeParseFile File { get; private set; }

        /// <summary>
        /// The comment's lines without their comment marks.
        /// </summary>
        public string Text { get; private set; }

        public CommentReturns Returns { get; private set; }

        public static CodeParseElementComment CreateComment(CodeParseFile file, List<Token> comments)
        {
            var lines = comments.Select(t => Regex.Replace(t.Text, @"^-{2,}(\[=*\[)?|\]=*\]$", "").Trim());
            var comment = new CodeParseElementComment { File = file, Text = string.Join(Environment.NewLine, lines), Returns = new CommentReturns() };
            var returns = Regex.Match(comment.Text, @"@return\s+([\w\.]+)");
            if (returns.Success)
            {
                comment.Returns.Type = returns.Groups[1].Value;
            }
            return comment;
        }

        public class CommentReturns
        {
            /// <summary>
            /// The returned type's dotted name, or null.
            /// </summary>
            public string Type { get; set; }
        }
    }
}
