using System.Collections.Generic;
using System.Linq;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// The chain of names at a position in the editor: for "a.b:c", the names a, b and c.
    /// </summary>
    class ParsePositionResultBase : List<ParsePositionResultBase.NamePart>
    {
        public ParsePositionResultBase(IEnumerable<string> names)
        {
            AddRange(names.Select(n => new NamePart(n)));
        }

        public class NamePart
        {
            public NamePart(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
