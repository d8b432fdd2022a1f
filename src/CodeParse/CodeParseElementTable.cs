using System.Collections.Generic;

using Irony.Ast;

using BabeLua.LanguageService.Grammar.Ast;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// A table; each field is a container whose Table is this table.
    /// </summary>
    class CodeParseElementTable : CodeParseElementBase
    {
        public readonly Dictionary<string, CodeParseElementContainer> Fields = new Dictionary<string, CodeParseElementContainer>();

        public CodeParseElementTable(CodeParseParser parser, CodeParseElementContainer container) : base(parser, container)
        {
        }

        public override EParseElementType Type { get { return EParseElementType.Table; } }

        /// <summary>
        /// The dotted name from the outermost table, as "a.b" for the table in the field b of a.
        /// </summary>
        public string FullName
        {
            get { return Container.Table == null ? Name : Container.Table.FullName + "." + Name; }
        }

        public CodeParseElementContainer this[string name] { get { return GetField(name, false); } }

        public CodeParseElementContainer GetField(AstNode member, bool create)
        {
            return GetField(member.AsString, create);
        }

        /// <summary>
        /// The field of that name, made when create is set. A member without a name, as in
        /// "a[f()]", has no field.
        /// </summary>
        public CodeParseElementContainer GetField(string name, bool create)
        {
            CodeParseElementContainer field = null;
            if (name != null && !Fields.TryGetValue(name, out field) && create)
            {
                field = new CodeParseElementContainer(name, Container.File, this);
                Fields.Add(name, field);
            }
            return field;
        }

        /// <summary>
        /// A table constructor's "name = value" fields become fields with their values.
        /// </summary>
        public override CodeParseElementBase Init(AstNode node)
        {
            var table = node as LuaTableNode;
            if (table != null)
            {
                foreach (var field in table.Fields)
                {
                    var element = GetField(field.ChildNodes[0], true).CreateCodeParseElement(Owner, field.ChildNodes[1]);
                    if (element != null)
                    {
                        element.SetDefintionSpan(field.ChildNodes[0]);
                    }
                }
            }
            return base.Init(node);
        }
    }
}
