using System.Collections.Generic;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// A scope that holds members: the file, which is the root, or a function.
    /// </summary>
    interface ICodeParseMemberScope
    {
        bool IsRoot { get; }

        ICodeParseMemberScope Parent { get; }

        CodeParseFile File { get; }

        CodeParseParser Parser { get; }

        HashSet<ICodeParseMemberScope> Children { get; }

        IDictionary<string, CodeParseElementContainer> LocalMembers { get; }

        IDictionary<string, CodeParseElementContainer> GlobalMembers { get; }
    }
}
