/*
 * Defines the parsed element model: an abstract element that takes its name from its container and
 * records its text spans and leading comment, and a container that groups the elements found for
 * one name. A container holds at most one element per element type, ordered functions, tables,
 * references, constants. Elements are created through the container's CreateCodeParseElement
 * overloads, which add the element and, for the syntax-node overload, initialize it from the node.
 * GetCodeParseElement looks for an element of a given type here and then through the container's
 * reference elements, and it creates one only when a parser is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Irony.Ast;
using Irony.Parsing;

using Microsoft;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace BabeLua.LanguageService.CodeParse
{
    [System.Diagnostics.DebuggerDisplay("Name = {Name}, Type = {Type}, IsLocal = {IsLocal}")]
    abstract class CodeParseElementBase
    {
        public CodeParseElementInformation Information;

        public CodeParseElementComment Comment;

        public TextSpan? DefintionSpan;
        public TextSpan ElementSpan;

        public bool IsLocal = false;

        public abstract EParseElementType Type { get; }

        /// <summary>
        /// There is no per-element name: every element in a container reports the container's name.
        /// </summary>
        public string Name
        {
            get
            {
                return Container.Name;
            }
        }

        public CodeParseParser Owner { get; private set; }

        public CodeParseElementContainer Container { get; private set; }

        public CodeParseElementBase(CodeParseParser parser, CodeParseElementContainer container)
        {
            Owner = parser;
            Container = container;

            Information = new CodeParseElementInformation(this);
        }

        /// <summary>
        /// Regions are generated before ElementSpan is computed from the node; subclasses override
        /// this to do their own setup and then call the base.
        /// </summary>
        public virtual CodeParseElementBase Init(AstNode node)
        {
            GenerateRegions(node);

            Common.NativeMethods.ComputerTextSpan(ref ElementSpan, node);

            return this;
        }

        /// <summary>
        /// Computes the span of the given node, passes it to AddTextSpan together with ElementSpan,
        /// and keeps the node's span as DefintionSpan.
        /// </summary>
        public void SetDefintionSpan(AstNode node)
        {
            TextSpan newSpan = new TextSpan();
            Common.NativeMethods.ComputerTextSpan(ref newSpan, node);
            Common.NativeMethods.AddTextSpan(ref ElementSpan, ref newSpan);

            DefintionSpan = newSpan;
        }

        protected virtual void GenerateRegions(AstNode node)
        {
        }

        /// <summary>
        /// Uses the token that FindToken returns for the node's parse-tree node; a null node or a
        /// null token leaves Comment unchanged.
        /// </summary>
        public void InitComment(AstNode node)
        {
            if (node != null)
            {
                var token = node.TreeNode.FindToken();

                if (token != null)
                {
                    InitComment(token);
                }
            }
        }

        /// <summary>
        /// Collects the run of comment tokens directly before the token and turns them into
        /// Comment. Example: for tokens [c1, c2, local, x] with the token at index 2, c2 is
        /// collected and then c1 is inserted before it, giving [c1, c2]. The scan stops at the
        /// first non-comment token. A token missing from the list gives IndexOf -1, so the loop
        /// never runs and Comment stays as it was.
        /// </summary>
        public void InitComment(Token token)
        {
            if (token != null)
            {
                // Reads the tree from the static CodeParseFileParseHelper.Current, so the token
                // must belong to the file currently being parsed for IndexOf to find it.
                var tree = CodeParseFile.CodeParseFileParseHelper.Current.ParseTree;

                int index = tree.Tokens.IndexOf(token);

                List<Token> comments = new List<Token>();

                index--;
                while (index >= 0)
                {
                    var t = tree.Tokens[index];

                    if (t.Category != TokenCategory.Comment)
                    {
                        break;
                    }

                    comments.Insert(0, t);

                    index--;
                }

                if (comments.Count > 0)
                {
                    Comment = CodeParseElementComment.CreateComment(Owner.MemberScope.File, comments);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: returns the node's own token if it has one, otherwise the
        /// first token found among its children in order, or null when the subtree has none.
        /// </summary>
        private Token GetFirstToken(ParseTreeNode node)
        {
            if (node.Token != null)
            {
                return node.Token;
            }

            foreach (ParseTreeNode child in node.ChildNodes)
            {
                var res = GetFirstToken(child);

                if (res != null)
                {
                    return res;
                }
            }

            return null;
        }
    }

    [System.Diagnostics.DebuggerDisplay("Name = {Name}, Count = {Count}")]
    class CodeParseElementContainer : List<CodeParseElementBase>
    {
        public CodeParseElementContainer(string name, CodeParseFile file, CodeParseElementTable table = null)
        {
            Name = name;
            File = file;
            Table = table;
        }

        public CodeParseElementTable Table { get; private set; }

        public CodeParseFile File { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Search order: a direct child of the requested type, then elements reachable through this
        /// container's reference elements, then a newly created element when a parser is given.
        /// Lookups through references pass a null parser, so they never create elements in other
        /// containers. The result is cast to T, so T must match the element class for the requested
        /// type.
        /// </summary>
        public T GetCodeParseElement<T>(EParseElementType type, CodeParseParser parser) where T : CodeParseElementBase
        {
            foreach (var child in this)
            {
                if (child.Type == type)
                {
                    return (T)child;
                }
            }

            // Iterates a copy of the list, so the loop is not broken if resolving a reference adds
            // elements to this container.
            foreach (var child in new List<CodeParseElementBase>(this))
            {
                if (child.Type == EParseElementType.Reference)
                {
                    var r = child as CodeParseElementReference;

                    foreach(var c in r.GetReference())
                    {
                        if(c != null)
                        {
                            var t = c.GetCodeParseElement<T>(type, null);

                            if(t!=null)
                            {
                                return t;
                            }
                        }
                    }
                }
            }

            // A null parser makes this a pure lookup that returns null when nothing is found.
            if(parser != null)
            {
                var c = CreateCodeParseElement(parser, type);

                if(c != null)
                {
                    return (T)c;
                }

            }

            return null;
        }

        /// <summary>
        /// Creates an element without initializing it from a syntax node. Types not listed in the
        /// switch give null. If the container already holds an element of that type, the new one is
        /// discarded and null is returned.
        /// </summary>
        public CodeParseElementBase CreateCodeParseElement(CodeParseParser parser, EParseElementType type )
        {
            CodeParseElementBase b = null;

            switch (type)
            {
                case EParseElementType.Constant:
                    b = new CodeParseElementConstant(parser, this);
                    break;
                case EParseElementType.Function:
                    b = new CodeParseElementFunction(parser, this);
                    break;
                case EParseElementType.Reference:
                    b = new CodeParseElementReference(parser, this);
                    break;
                case EParseElementType.Table:
                    b = new CodeParseElementTable(parser, this);
                    break;
            }

            if(b != null)
            {
                if (!Contains(b))
                {
                    Add(b);
                }
                else
                {
                    return null;
                }
            }

            return b;
        }

        /// <summary>
        /// Maps a syntax node to an element kind, adds the element, and initializes it from the
        /// node. A Lua node type not covered by the switch leaves ret null and reaches the final
        /// throw; any other node class throws at once. If an element of the same kind already
        /// exists, null is returned and the node is not processed.
        /// </summary>
        public CodeParseElementBase CreateCodeParseElement(CodeParseParser parser, AstNode node )
        {
            CodeParseElementBase ret = null;

            var luNode = node as Grammar.Ast.IAstNodeForBabelua;

            if (luNode != null)
            {
                switch (luNode.NodeType)
                {
                    case Grammar.Ast.ENodeType.LuaFunctionDef:
                        ret = new CodeParseElementFunction(parser, this);
                        break;
                    case Grammar.Ast.ENodeType.LuaTable:
                        ret = new CodeParseElementTable(parser, this);
                        break;
                    case Grammar.Ast.ENodeType.LuaTableAccess:
                        ret = new CodeParseElementReference(parser, this);
                        break;
                    case Grammar.Ast.ENodeType.LuaFunctionCall:

                        var callNode = node as Grammar.Ast.LuaFunctionCallNode;

                        // A call whose target name is listed in CodeParseParser.ClassKeyWords
                        // becomes a table element; any other call becomes a reference.
                        if(callNode != null && CodeParseParser.ClassKeyWords.Contains(callNode.TargetRef.AsString))
                        {
                            ret = new CodeParseElementTable(parser, this);
                        }
                        else
                        {
                            ret = new CodeParseElementReference(parser, this);
                        }

                        break;
                    case Grammar.Ast.ENodeType.LuaUnaryOperation:
                        ret = new CodeParseElementConstant(parser, this);
                        break;
                }
            }
            else if (node is LiteralValueNode || node is NullNode || node is BinaryOperationNode)
            {
                ret = new CodeParseElementConstant(parser, this);
            }
            else if(node is IdentifierNode)
            {
                ret = new CodeParseElementReference(parser, this);
            }
            else
            {
                throw new NotSupportedException();
            }

            if (ret != null)
            {
                if(!Contains(ret))
                {
                    Add(ret);
                    // Init runs only after Add, so the element is already in this container while
                    // its node is processed.
                    ret.Init(node);

                    return ret;
                }
                else
                {
                    return null;
                }
            }
            
            throw new NotSupportedException();
        }

        /// <summary>
        /// Compares by name and type instead of by reference. Every element's name comes from its
        /// container, so inside one container this checks for an element of the same type.
        /// </summary>
        public bool Contains(CodeParseElementBase item)
        {
            foreach(var i in this)
            {
                if(i.Name == item.Name && i.Type == item.Type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides List.Add with new, so only calls made through this type keep the ordering; calls
        /// through a List reference simply append. Functions go to the front, tables after the
        /// leading functions, references after the leading functions and tables, and constants and
        /// other types at the end. Example: adding a table T2 to [F, T, R, C] gives [F, T2, T, R,
        /// C].
        /// </summary>
        public new void Add(CodeParseElementBase item)
        {
            if(Count > 0)
            {
                switch (item.Type)
                {
                    case EParseElementType.Function:
                        Insert(0, item);
                        break;
                    case EParseElementType.Table:
                        for(int i = 0; i < Count; i++)
                        {
                            if(this[i].Type != EParseElementType.Function)
                            {
                                Insert(i, item);
                                return;
                            }
                        }
                        base.Add(item);
                        break;
                    case EParseElementType.Reference:

                        for (int i = 0; i < Count; i++)
                        {
                            if (this[i].Type != EParseElementType.Function && this[i].Type != EParseElementType.Table)
                            {
                                Insert(i, item);
                                return;
                            }
                        }
                        base.Add(item);
                        break;
                    case EParseElementType.Constant:
                        // Inserting at Count is the same as appending.
                        Insert(Count, item);
                        break;
                    default:
              
                        base.Add(item);
                        break;
                }
            }
            else
            {

                base.Add(item);
            }
        }       
    }
}
