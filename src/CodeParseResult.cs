/*
 * Collects from one Irony parse tree what the editor needs: whether it has errors, its error-level
 * messages, collapsible regions, and a sorted list of distinct identifier words. The constructor
 * fills these in a fixed order: HasErrors must be set before InitParserMessage reads it, and
 * Regions must exist before InitCommentRegion adds to it. Tokens are read in tree order, and only
 * tokens carrying editor info count as words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Irony.Parsing;

namespace BabeLua.LanguageService.CodeParse
{
    class CodeParseResult
    {
        public CodeParseResult(ParseTree parseTree)
        {
            HasErrors = parseTree.HasErrors();
            Regions = new List<CodeParseRegion>();
            InitParserMessage(parseTree);
            InitCommentRegion(parseTree);
            InitParseWords(parseTree);
        }

        private void InitParseWords(ParseTree parseTree)
        {
            List<string> result = new List<string>();
            var tokens = parseTree.Tokens;
            for (int i = 0; i < tokens.Count; i++)
            {
                var t = tokens[i];
                // Identifiers are kept only if made of letters, digits, underscore or comma, since
                // the character class includes commas.
                if (t.EditorInfo != null && t.EditorInfo.Type == TokenType.Identifier && Regex.IsMatch(t.Text, @"^[_,a-z,A-Z,0-9]*$"))
                {
                    result.Add(t.Text);
                }
            }
            result = result.Distinct().ToList();
            result.Sort();
            this.Words = result;
        }

        /// <summary>
        /// Region comments pair like brackets: each end comment closes the latest unclosed region
        /// comment, so regions may nest, and its banner is the text after region in the opening
        /// comment. An end with nothing open is ignored, and a region left open produces nothing. A
        /// comment starting with --[ followed by any number of = and another [ becomes a region of
        /// its own covering that token.
        /// </summary>
        private void InitCommentRegion(ParseTree parseTree)
        {
            Stack<Token> regionStack = new Stack<Token>();
            foreach (Token t in parseTree.Tokens)
            {
                if (t.Category == TokenCategory.Comment)
                {
                    if (Regex.IsMatch(t.Text, @"-{2,3}\s?#?region\s(?<content>.*)"))
                    {
                        regionStack.Push(t);
                    }
                    else if (Regex.IsMatch(t.Text, @"-{2,3}\s?#?endregion\s*"))
                    {
                        if (regionStack.Count > 0)
                        {
                            var beginToken = regionStack.Pop();
                            var endToken = t;
                            var m = Regex.Match(beginToken.Text, @"-{2,3}\s?#?region\s(?<content>.*)");
                            this.Regions.Add(new CodeParseRegion(beginToken, endToken, banner: m.Groups["content"].Value));
                        }
                    }
                    else if (Regex.IsMatch(t.Text, @"^--\[\=*\["))
                    {
                        this.Regions.Add(new CodeParseRegion(t, t));
                    }
                }
            }
        }

        /// <summary>
        /// Messages stays null when the tree has no errors or when none of its messages is at Error
        /// level; warnings and lower levels are dropped.
        /// </summary>
        private void InitParserMessage(ParseTree parseTree)
        {
            if (HasErrors)
            {
                List<CodeParseParserMessage> list = new List<CodeParseParserMessage>();
                foreach (var err in parseTree.ParserMessages)
                {
                    if (err.Level == Irony.ErrorLevel.Error)
                    {
                        list.Add(new CodeParseParserMessage(err));
                    }
                }
                if (list.Count > 0)
                {
                    this.Messages = list.ToArray();
                }
            }
        }

        public CodeParseParserMessage[] Messages;

        public bool HasErrors { get; private set; }

        public List<string> Words { get; private set; }

        public List<CodeParseRegion> Regions { get; private set; }
    }
}
