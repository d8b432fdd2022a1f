using System.Collections.Concurrent;
using System.Collections.Generic;

using Irony.Parsing;

using BabeLua.LanguageService.Grammar;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// Parses Lua files with the Lua grammar and keeps the code model of each.
    /// </summary>
    class CodeParseEngine
    {
        static readonly LanguageData Language = new LanguageData(new LuaGrammar());

        readonly ConcurrentDictionary<string, CodeParseFile> files = new ConcurrentDictionary<string, CodeParseFile>();

        public CodeParseEngine()
        {
            AttachDeclaretionManager = new AttachDeclaretionManager(this);
        }

        public AttachDeclaretionManager AttachDeclaretionManager { get; private set; }

        public IEnumerable<CodeParseFile> AllFiles { get { return files.Values; } }

        /// <summary>
        /// Parses the text of the named file; its code model replaces the one parsed before.
        /// </summary>
        public CodeParseFile Parse(string name, string text)
        {
            var file = new CodeParseFile(name, this);
            file.Parse(new Parser(Language).Parse(text, name));
            files[name] = file;
            return file;
        }
    }
}
