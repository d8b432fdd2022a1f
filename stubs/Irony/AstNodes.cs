// Stand-in for the AST node classes of Irony's interpreter (Irony.Interpreter), which no package
// registry here serves. Written from the callers in src/: only the members that they and the Lua
// grammar use. Irony's AstBuilder creates these nodes through IAstNodeInit.
using System.Collections.Generic;
using Irony.Parsing;

namespace Irony.Ast
{
    public class AstNode : IAstNodeInit
    {
        /// <summary>The AST nodes of the parse node's children; children without one are left out.</summary>
        public readonly List<AstNode> ChildNodes = new List<AstNode>();

        public BnfTerm Term { get; private set; }

        public ParseTreeNode TreeNode { get; private set; }

        /// <summary>An identifier's name or a literal's value; null for a node made of other nodes.</summary>
        public string AsString { get; private set; }

        public virtual void Init(AstContext context, ParseTreeNode treeNode)
        {
            Term = treeNode.Term;
            TreeNode = treeNode;
            AsString = treeNode.Token == null ? null : treeNode.Token.ValueString;
            foreach (var child in treeNode.ChildNodes)
            {
                var node = child.AstNode as AstNode;
                if (node != null)
                {
                    ChildNodes.Add(node);
                }
            }
        }
    }

    public class IdentifierNode : AstNode { }

    public class LiteralValueNode : AstNode { }

    public class NullNode : AstNode { }

    public class BinaryOperationNode : AstNode { }
}
