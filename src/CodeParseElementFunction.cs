/*
 * Models a Lua function as both a parsed element and a member scope with its own parser.
 * Construction creates that parser and registers the function as a child of the owning parser's
 * scope. Init builds the signature and argument list from the definition node, records the
 * definition span for named functions, and turns parameters into local members. It then processes
 * the body with the function's own parser before running the base initialization. Global members
 * come from the file, and the parent scope is the owning parser's scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio.TextManager.Interop;
using System.Collections.Concurrent;

using Irony.Ast;

using BabeLua.LanguageService.Grammar;
using BabeLua.LanguageService.Grammar.Ast;

namespace BabeLua.LanguageService.CodeParse
{
    [System.Diagnostics.DebuggerDisplay("Name = {Name}, Type = {Type}, Signature = {Signature}")]
    class CodeParseElementFunction : CodeParseElementBase, ICodeParseMemberScope
    {
        /// <summary>
        /// Cleared at the start of each Init; GetReturnReference falls back to it when no return
        /// type is documented.
        /// </summary>
        public readonly List<CodeParseElementContainer> ReturnValue = new List<CodeParseElementContainer>();

        public string Signature { get; private set; }
        
        public List<string> Args = new List<string>();

        IDictionary<string, CodeParseElementContainer> _LocalMembers = new ConcurrentDictionary<string, CodeParseElementContainer>();

        public CodeParseElementFunction(CodeParseParser parser, CodeParseElementContainer container) : base(parser, container)
        {
            Parser = new CodeParseParser(this);
            Children = new HashSet<ICodeParseMemberScope>();

            Owner.AddMemberScopeChildren(this);
        }

        /// <summary>
        /// Prefers a return type documented in the comment, resolved as a dotted path: "a.b" is
        /// split into ["a", "b"] for the parser lookup. Otherwise it yields the recorded return
        /// containers.
        /// </summary>
        public IEnumerable<CodeParseElementContainer> GetReturnReference()
        {
            if(Comment != null && !string.IsNullOrEmpty(Comment.Returns.Type))
            {
                foreach(var c in Parser.GetParseElement(Comment.Returns.Type.Split('.')))
                {
                    yield return c;
                }
            }
            else
            {
                foreach (var re in ReturnValue)
                {
                    yield return re;
                }
            }

        }

        /// <summary>
        /// Example: parameters a, b and a vararg give the signature "function name(a, b, ...)".
        /// Args receives only a and b, because the vararg appears in the text but is not added as
        /// an argument.
        /// </summary>
        void initSignature(LuaFunctionDefNodeBase function)
        {         
            Signature = "function " + Name + "(";

            for (int i = 0; i < function.Parameters.ChildNodes.Count; i++)
            {
                var p = function.Parameters.ChildNodes[i];
                
                string text = p.AsString;

                if (p.Term != null && p.Term.Name == "...")
                {
                    text = "...";
                }
                else
                {
                    Args.Add(p.AsString);
                }

                if (!string.IsNullOrEmpty(text))
                {
                    if (i == function.Parameters.ChildNodes.Count - 1)
                    {
                        Signature += text;
                    }
                    else
                    {
                        Signature += text + ", ";
                    }
                }
            }

            Signature += ")";
        }

        /// <summary>
        /// Each distinct argument except self and empty names becomes a local container holding a
        /// single Constant element created with this function's parser. The ContainsKey check
        /// matters because Add on a dictionary throws when the key already exists.
        /// </summary>
        void initParameterLocalMember()
        {
            var list = Args.Distinct().ToList();

            for (int i=0; i<list.Count; i++)
            {
                var item = list[i];

                if (item == "self" || string.IsNullOrEmpty(item) || LocalMembers.ContainsKey(item))
                {
                    continue;
                }

                var ele = new CodeParseElementContainer(item, File);
                ele.CreateCodeParseElement(Parser, EParseElementType.Constant);

                LocalMembers.Add(ele.Name, ele);
            }
        }

        public override CodeParseElementBase Init(AstNode node)
        {
            var luNode = node as LuaFunctionDefNodeBase;

            initSignature(luNode);

            var funcNode = luNode.NameNode as LuaFuncIdentifierNode;
            // Anonymous functions have no name node, so no definition span is set for them.
            if(funcNode != null && !funcNode.IsAnonymous)
            {
                SetDefintionSpan(funcNode);
            }

            this.ReturnValue.Clear();

            // Parameters are set up before the body is processed, so they are already in
            // LocalMembers during that pass.
            initParameterLocalMember();

            Parser.Process(luNode.Body);

            return base.Init(node);

        }

        public override EParseElementType Type { get { return EParseElementType.Function; } }


        /// <summary>
        /// Adds a region from the node's start and end tokens only when they lie on different
        /// lines, so a one-line function gets no region.
        /// </summary>
        protected override void GenerateRegions(AstNode node)
        {
            var aNode = node as Grammar.Ast.IAstNodeForBabeluaRegion;

            if (aNode != null)
            {
                var tokenStart = default(Irony.Parsing.Token);
                var tokenEnd = default(Irony.Parsing.Token);

                if (aNode.GetRegionTokenPair(out tokenStart, out tokenEnd))
                {
                    if (tokenEnd.Location.Line > tokenStart.Location.Line)
                    {
                        CodeParseFile.CodeParseFileParseHelper.Current.ParseResult.Regions.Add(new CodeParseRegion(tokenStart, tokenEnd, true));
                    }
                }
            }
        }

        #region ICodeParseMemberScope

        public IDictionary<string, CodeParseElementContainer> GlobalMembers
        {
            get
            {
                return File.GlobalMembers;
            }
        }

        public IDictionary<string, CodeParseElementContainer> LocalMembers {
            get {
                return _LocalMembers;
            } }

        public ICodeParseMemberScope Parent { get {
                return Owner.MemberScope;
            } }

        public HashSet<ICodeParseMemberScope> Children { get;private set; }

        public bool IsRoot {
            get {
                return false;
            }
        }

        public CodeParseParser Parser { get; private set; }


        #endregion
        public CodeParseFile File {
            get {
                return Owner.MemberScope.File;
            }
        }
    }
}
