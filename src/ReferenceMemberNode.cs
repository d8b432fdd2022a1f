/*
 * Turns a Lua access expression into a chain of named steps and resolves that chain back to parsed
 * containers. The constructor flattens the expression from its last member to its root identifier
 * and marks each step as a plain identifier or a function call. GetReferenceContainer resolves the
 * root through the parser and walks back out through table members. It replaces each call step
 * with the return containers of the called function.
 */
using System;
using System.Collections.Generic;

using BabeLua.LanguageService.Grammar.Ast;

using Irony.Ast;

namespace BabeLua.LanguageService.CodeParse
{
    class ReferenceMemberDefinition : List<ReferenceMemberNode>
    {
        public ReferenceMemberDefinition(AstNode node)
        {
            InitReferenceNode(node);
        }

        /// <summary>
        /// Example: a.b.c is a table access with member c on a.b, so c is added, then b, then the
        /// identifier a, giving [c, b, a]. For the call a.f(), the target a.f is visited with the
        /// Function type, so f is marked Function. The recursion into the table a passes no type,
        /// so a stays an Identifier. Node kinds not handled here add nothing.
        /// </summary>
        void InitReferenceNode(AstNode node, EReferenceMemberNodeType? type = null)
        {
            if (node is LuaTableAccessNode)
            {
                var n = node as LuaTableAccessNode;

                if (type == null)
                {
                    Add(new ReferenceMemberNode(EReferenceMemberNodeType.Identifier, n.Member.AsString));
                }
                else
                {
                    Add(new ReferenceMemberNode(type.Value, n.Member.AsString));
                }

                InitReferenceNode(n.Table);
            }
            else if(node is LuaFunctionCallNode)
            {
                var n = node as LuaFunctionCallNode;

                InitReferenceNode(n.TargetRef, EReferenceMemberNodeType.Function);

                // When the call has a ReferenceElement, its steps are appended after those of the
                // call target.
                if(n.ReferenceElement != null)
                {
                    InitReferenceNode(n.ReferenceElement);
                }
            }
            else if (node is IdentifierNode)
            {
                if(type == null)
                {
                    Add(new ReferenceMemberNode(EReferenceMemberNodeType.Identifier, node.AsString));
                }
                else
                {
                    Add(new ReferenceMemberNode(type.Value, node.AsString));
                }
            }
        }

        /// <summary>
        /// Recursive: level 0 is the last member and the highest index is the root, so each level
        /// first resolves the level above it. For [c, b, a], level 2 looks up a, level 1 takes
        /// member b from a's table, and level 0 takes member c from b's table. An empty chain
        /// yields nothing.
        /// </summary>
        public IEnumerable<CodeParseElementContainer> GetReferenceContainer(CodeParseParser parser, int level = 0)
        {
            if (Count == 0)
            {
                yield break;
            }

            if (Count - 1 == level)
            {
                var node = this[level];

                switch (node.Type)
                {
                    case EReferenceMemberNodeType.Function:

                        foreach (var ele in parser.GetParseElement(node.Name))
                        {
                            if (ele != null)
                            {
                                // Passing a null parser means the lookup never creates a function
                                // element; names without a function yield nothing.
                                var func = ele.GetCodeParseElement<CodeParseElementFunction>(EParseElementType.Function, null);


                                if (func != null)
                                {

                                    foreach (var re in func.GetReturnReference())
                                    {
                                        yield return re;
                                    }
                                }
                            }
                        }

                        break;
                    case EReferenceMemberNodeType.Identifier:

                        // Identifiers at the root are looked up through the parser of the given
                        // parser's member scope rather than through the given parser itself.
                        foreach(var c in parser.MemberScope.Parser.GetParseElement(node.Name))
                        {
                            yield return c;
                        }

                        break;
                }
            }
            else
            {
                var node = this[level];

 
                foreach (var ele in GetReferenceContainer(parser, level + 1))
                {
                    if (ele != null)
                    {
                        var table = ele.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, null);

                        if (table != null)
                        {
                            // Containers without a table element, and tables without this member,
                            // are skipped.
                            var con = table[node.Name];

                            if (con != null)
                            {
                                switch (node.Type)
                                {
                                    case EReferenceMemberNodeType.Function:
                                        var func = con.GetCodeParseElement<CodeParseElementFunction>(EParseElementType.Function, null);

                                        if(func != null)
                                        {
                                            foreach(var re in func.GetReturnReference()) {
                                                yield return re;
                                            }
                                        }
                                        break;

                                    case EReferenceMemberNodeType.Identifier:
                                        yield return con;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    [System.Diagnostics.DebuggerDisplay("Name = {Name}, Type = {Type}")]
    class ReferenceMemberNode
    {
        public EReferenceMemberNodeType Type { get; private set; }
        public string Name { get; private set; }

        public ReferenceMemberNode(EReferenceMemberNodeType type, string name)
        {
            Type = type;
            Name = name;
        }
    }
}
