using System.Collections.Generic;
using System.Linq;

using Irony.Ast;
using Irony.Parsing;

namespace BabeLua.LanguageService.Grammar.Ast
{
    enum ENodeType
    {
        LuaFunctionCall,
        LuaFunctionDef,
        LuaAssignment,
        LuaLocalVariable,
        LuaFuncReturn,
        LuaFuncIdentifier,
        LuaTableAccess,
        LuaTable,
        LuaUnaryOperation,
    }

    /// <summary>
    /// A node of the Lua grammar that the code parser tells apart by its kind.
    /// </summary>
    interface IAstNodeForBabelua
    {
        ENodeType NodeType { get; }
    }

    /// <summary>
    /// A node that folds in the editor, from after its start token to the end of its end token.
    /// </summary>
    interface IAstNodeForBabeluaRegion
    {
        bool GetRegionTokenPair(out Token start, out Token end);
    }

    abstract class LuaNode : AstNode, IAstNodeForBabelua
    {
        public abstract ENodeType NodeType { get; }
    }

    /// <summary>
    /// "function a.b:c(x) end", "local function f() end" and "function() end": the name, if any,
    /// then the body, whose children are the parameters and the block.
    /// </summary>
    abstract class LuaFunctionDefNodeBase : LuaNode, IAstNodeForBabeluaRegion
    {
        public override ENodeType NodeType { get { return ENodeType.LuaFunctionDef; } }

        public abstract bool IsLocal { get; }

        /// <summary>
        /// Null for an anonymous function.
        /// </summary>
        public AstNode NameNode { get { return ChildNodes.Count > 1 ? ChildNodes[0] : null; } }

        public AstNode Parameters { get { return ChildNodes.Last().ChildNodes[0]; } }

        public AstNode Body { get { return ChildNodes.Last().ChildNodes[1]; } }

        /// <summary>
        /// From the ")" that closes the parameters to "end": the body reads "(" ParList ")" Block "end".
        /// </summary>
        public bool GetRegionTokenPair(out Token start, out Token end)
        {
            var body = ChildNodes.Last().TreeNode.ChildNodes;
            start = body[2].Token;
            end = body[4].Token;
            return true;
        }
    }

    class LuaFunctionDefNode : LuaFunctionDefNodeBase
    {
        public override bool IsLocal { get { return false; } }
    }

    class LuaLocalFunctionDefNode : LuaFunctionDefNodeBase
    {
        public override bool IsLocal { get { return true; } }
    }

    /// <summary>
    /// A function's name: for "a.b:c", FullName is a, b, c, NameSpace a, b and Name the node of c.
    /// </summary>
    class LuaFuncIdentifierNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaFuncIdentifier; } }

        public List<string> NameSpace { get; private set; }

        public string[] FullName { get; private set; }

        public AstNode Name { get; private set; }

        public bool IsAnonymous { get { return Name == null; } }

        public override void Init(AstContext context, ParseTreeNode treeNode)
        {
            base.Init(context, treeNode);
            var names = Identifiers(this).ToList();
            Name = names.LastOrDefault();
            FullName = names.Select(n => n.AsString).ToArray();
            NameSpace = FullName.Take(FullName.Length - 1).ToList();
        }

        static IEnumerable<AstNode> Identifiers(AstNode node)
        {
            return node is IdentifierNode ? new[] { node } : node.ChildNodes.SelectMany(Identifiers);
        }
    }

    /// <summary>
    /// "a, b.c = 1, 2" and "local a, b = 1": Target has a child per target, Expression a child per
    /// value.
    /// </summary>
    abstract class LuaAssignmentNodeBase : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaAssignment; } }

        public abstract bool IsLocal { get; }

        public AstNode Target { get { return ChildNodes[0]; } }

        public AstNode Expression { get { return ChildNodes[1]; } }
    }

    class LuaAssignmentNode : LuaAssignmentNodeBase
    {
        public override bool IsLocal { get { return false; } }
    }

    class LuaLocalAssignmentNode : LuaAssignmentNodeBase
    {
        public override bool IsLocal { get { return true; } }
    }

    /// <summary>
    /// "local a, b" without values: Variables has a child per name.
    /// </summary>
    class LuaLocalVariableNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaLocalVariable; } }

        public AstNode Variables { get { return ChildNodes[0]; } }
    }

    /// <summary>
    /// "f(x)", "a.b(x)" and "obj:m(x)": TargetRef is the function called, m for "obj:m", and
    /// ReferenceElement is obj there and null for the other calls.
    /// </summary>
    class LuaFunctionCallNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaFunctionCall; } }

        public AstNode TargetRef { get { return ChildNodes.Count > 2 ? ChildNodes[1] : ChildNodes[0]; } }

        public AstNode ReferenceElement { get { return ChildNodes.Count > 2 ? ChildNodes[0] : null; } }
    }

    /// <summary>
    /// "a.b" and "a[exp]".
    /// </summary>
    class LuaTableAccessNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaTableAccess; } }

        public AstNode Table { get { return ChildNodes[0]; } }

        public AstNode Member { get { return ChildNodes[1]; } }
    }

    /// <summary>
    /// A table constructor; Fields are its "name = value" fields, each with the name and the value
    /// as children.
    /// </summary>
    class LuaTableNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaTable; } }

        public IEnumerable<AstNode> Fields
        {
            get { return ChildNodes[0].ChildNodes.Where(f => f.Term.Name == LuaGrammar.NamedField); }
        }
    }

    class LuaUnaryOperationNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaUnaryOperation; } }
    }

    /// <summary>
    /// "return a, b": the first child is the list of values.
    /// </summary>
    class LuaFuncReturnNode : LuaNode
    {
        public override ENodeType NodeType { get { return ENodeType.LuaFuncReturn; } }
    }
}
