namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// A value that refers to nothing else: a literal, an operation, or a name without a value.
    /// </summary>
    class CodeParseElementConstant : CodeParseElementBase
    {
        public CodeParseElementConstant(CodeParseParser parser, CodeParseElementContainer container) : base(parser, container)
        {
        }

        public override EParseElementType Type { get { return EParseElementType.Constant; } }
    }
}
