namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// What is told of an element beside its kind; made with the element.
    /// </summary>
    class CodeParseElementInformation
    {
        public CodeParseElementInformation(CodeParseElementBase element)
        {
            Element = element;
        }

        public CodeParseElementBase Element { get; private set; }
    }
}
