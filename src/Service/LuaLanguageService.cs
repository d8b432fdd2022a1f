using Microsoft.VisualStudio.TextManager.Interop;

using BabeLua.LanguageService.CodeParse;

namespace BabeLua.LanguageService.Service
{
    /// <summary>
    /// The language service that the host calls: it parses with Engine and sets
    /// LastActiveTextView when a view becomes active.
    /// </summary>
    class LuaLanguageService
    {
        public static readonly LuaLanguageService Instance = new LuaLanguageService();

        public readonly CodeParseEngine Engine = new CodeParseEngine();

        public IVsTextView LastActiveTextView { get; set; }
    }
}
