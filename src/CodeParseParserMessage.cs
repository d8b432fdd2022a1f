/*
 * Turns an Irony log message into its text plus an editor TextSpan that starts and ends at the
 * message's line and column, marking one position rather than a range.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace BabeLua.LanguageService.CodeParse
{
    class CodeParseParserMessage
    {
        public CodeParseParserMessage(Irony.LogMessage message)
        {
            Message = message.Message;
            this.Context.iStartLine = message.Location.Line;
            this.Context.iEndLine = message.Location.Line;
            this.Context.iStartIndex = message.Location.Column;
            this.Context.iEndIndex = message.Location.Column;
        }
        public TextSpan Context;
        public string Message { get; private set; }
    }
}
