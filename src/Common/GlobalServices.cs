namespace BabeLua.LanguageService.Common
{
    /// <summary>
    /// The services that the host hands in.
    /// </summary>
    static class GlobalServices
    {
        /// <summary>
        /// The host's text manager (SVsTextManager); the snippets come through its IVsTextManager2.
        /// </summary>
        public static object TextManager;
    }
}
