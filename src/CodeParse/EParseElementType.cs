namespace BabeLua.LanguageService.CodeParse
{
    enum EParseElementType
    {
        Constant,
        Function,
        Reference,
        Table,
    }

    /// <summary>
    /// A step of a reference chain: a name, or a call whose return values are meant.
    /// </summary>
    enum EReferenceMemberNodeType
    {
        Identifier,
        Function,
    }
}
