using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Irony.Ast;
using Irony.Parsing;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// A parsed Lua file, the root scope: its globals, its file locals and its function scopes.
    /// </summary>
    class CodeParseFile : ICodeParseMemberScope
    {
        public CodeParseFile(string name, CodeParseEngine engine)
        {
            Name = name;
            Engine = engine;
            GlobalMembers = new ConcurrentDictionary<string, CodeParseElementContainer>();
            LocalMembers = new ConcurrentDictionary<string, CodeParseElementContainer>();
            Children = new HashSet<ICodeParseMemberScope>();
            Parser = new CodeParseParser(this);
        }

        public string Name { get; private set; }

        public CodeParseEngine Engine { get; private set; }

        public CodeParseResult ParseResult { get; private set; }

        public bool IsRoot { get { return true; } }

        public ICodeParseMemberScope Parent { get { return null; } }

        public CodeParseFile File { get { return this; } }

        public CodeParseParser Parser { get; private set; }

        public HashSet<ICodeParseMemberScope> Children { get; private set; }

        public IDictionary<string, CodeParseElementContainer> LocalMembers { get; private set; }

        public IDictionary<string, CodeParseElementContainer> GlobalMembers { get; private set; }

        /// <summary>
        /// Records the tree's result and, where it has an AST, runs the root parser over it with
        /// this parse as Current on this thread.
        /// </summary>
        public void Parse(ParseTree tree)
        {
            ParseResult = new CodeParseResult(tree);
            var ast = tree.Root == null ? null : tree.Root.AstNode as AstNode;
            if (ast != null)
            {
                CodeParseFileParseHelper.Current = new CodeParseFileParseHelper(this, tree);
                try
                {
                    Parser.Process(ast);
                }
                finally
                {
                    CodeParseFileParseHelper.Current = null;
                }
            }
        }

        /// <summary>
        /// The parse in progress on this thread: what the root parser writes here is what the
        /// file holds.
        /// </summary>
        public class CodeParseFileParseHelper
        {
            [ThreadStatic]
            public static CodeParseFileParseHelper Current;

            readonly CodeParseFile file;

            public CodeParseFileParseHelper(CodeParseFile file, ParseTree tree)
            {
                this.file = file;
                ParseTree = tree;
            }

            public ParseTree ParseTree { get; private set; }

            public CodeParseResult ParseResult { get { return file.ParseResult; } }

            public HashSet<ICodeParseMemberScope> Children { get { return file.Children; } }

            public IDictionary<string, CodeParseElementContainer> GlobalMembers { get { return file.GlobalMembers; } }

            public IDictionary<string, CodeParseElementContainer> LocalMembers { get { return file.LocalMembers; } }
        }
    }
}
