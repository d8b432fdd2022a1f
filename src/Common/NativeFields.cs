/*
 * Holds the Lua 5.1 reserved words, which the grammar marks reserved so they can never be read as
 * identifiers.
 */
namespace BabeLua.LanguageService.Common
{
    static class NativeFields
    {
        /// <summary>
        /// The reserved words of Lua 5.1.
        /// </summary>
        public static readonly string[] Keywords =
        {
            "and", "break", "do", "else", "elseif", "end", "false", "for", "function", "if", "in",
            "local", "nil", "not", "or", "repeat", "return", "then", "true", "until", "while",
        };
    }
}
