using System.Collections.Generic;

using Irony.Ast;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// A name bound to another expression, as "a = b.c" or "x = f()": it stands for what that
    /// expression denotes.
    /// </summary>
    class CodeParseElementReference : CodeParseElementBase
    {
        public CodeParseElementReference(CodeParseParser parser, CodeParseElementContainer container) : base(parser, container)
        {
        }

        public override EParseElementType Type { get { return EParseElementType.Reference; } }

        public ReferenceMemberDefinition Definition { get; private set; }

        public override CodeParseElementBase Init(AstNode node)
        {
            Definition = new ReferenceMemberDefinition(node);
            return base.Init(node);
        }

        /// <summary>
        /// The containers that the expression denotes; none while this reference is already being
        /// resolved on this thread, so that a cycle ends.
        /// </summary>
        public IEnumerable<CodeParseElementContainer> GetReference()
        {
            using (var register = Owner.GetRegister(this))
            {
                if (register == null)
                {
                    yield break;
                }
                foreach (var container in Definition.GetReferenceContainer(Owner))
                {
                    yield return container;
                }
            }
        }
    }
}
