// Stand-in for Visual Studio, the host, which does not run here: a text view over a string with a
// caret, and a text manager whose expansion manager enumerates the snippets handed to it. Only the
// members that the language service calls are answered; a DispatchProxy leaves the rest of these
// large interfaces unwritten, and calling one of them throws NotImplementedException.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudioStandIn
{
    /// <summary>
    /// Implements a host interface with one handler that gets each call's method name and
    /// arguments, sets the out arguments in that array and returns the HRESULT, or null for a call
    /// that it does not answer.
    /// </summary>
    public class HostProxy : DispatchProxy
    {
        Func<string, object[], int?> handler;

        public static T Create<T>(Func<string, object[], int?> handler)
        {
            var proxy = Create<T, HostProxy>();
            ((HostProxy)(object)proxy).handler = handler;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            return handler(method.Name, args) ?? throw new NotImplementedException(method.Name);
        }
    }

    public static class StandIn
    {
        const int E_INVALIDARG = unchecked((int)0x80070057);

        /// <summary>
        /// A text view over text, with the caret at the start of caretLine (0-based).
        /// </summary>
        public static IVsTextView TextView(string text, int caretLine)
        {
            var lines = text.Replace("\r\n", "\n").Split('\n');
            var buffer = HostProxy.Create<IVsTextLines>((name, a) =>
            {
                switch (name)
                {
                    case "GetLineCount":
                        a[0] = lines.Length;
                        return 0;
                    case "GetLengthOfLine":
                        a[1] = lines[(int)a[0]].Length;
                        return 0;
                    case "GetLineText":
                        int startLine = (int)a[0], startIndex = (int)a[1], endLine = (int)a[2], endIndex = (int)a[3];
                        if (startLine > endLine)
                        {
                            return E_INVALIDARG;
                        }
                        var span = lines.Skip(startLine).Take(endLine - startLine + 1).ToArray();
                        span[span.Length - 1] = span[span.Length - 1].Substring(0, endIndex);
                        span[0] = span[0].Substring(startIndex);
                        a[4] = string.Join("\n", span);
                        return 0;
                }
                return null;
            });
            return HostProxy.Create<IVsTextView>((name, a) =>
            {
                switch (name)
                {
                    case "GetCaretPos":
                        a[0] = caretLine;
                        a[1] = 0;
                        return 0;
                    case "GetBuffer":
                        a[0] = buffer;
                        return 0;
                }
                return null;
            });
        }

        /// <summary>
        /// A text manager whose expansion manager enumerates the snippets handed in, each for the
        /// language GUID that it names.
        /// </summary>
        public static IVsTextManager2 TextManager(params (Guid Language, string Shortcut, string Description)[] snippets)
        {
            var expansionManager = HostProxy.Create<IVsExpansionManager>((name, a) =>
            {
                if (name != "EnumerateExpansions")
                {
                    return null;
                }
                var found = snippets.Where(s => s.Language == (Guid)a[0])
                    .Select(s => new VsExpansion { title = s.Shortcut, shortcut = s.Shortcut, description = s.Description }).ToList();
                var next = 0;
                a[6] = HostProxy.Create<IVsExpansionEnumeration>((call, b) =>
                {
                    switch (call)
                    {
                        case "GetCount":
                            b[0] = (uint)found.Count;
                            return 0;
                        case "Reset":
                            next = 0;
                            return 0;
                        case "Next":
                            uint fetched = 0;
                            for (; fetched < (uint)b[0] && next < found.Count; fetched++)
                            {
                                Marshal.StructureToPtr(found[next++], ((IntPtr[])b[1])[fetched], false);
                            }
                            b[2] = fetched;
                            return fetched == (uint)b[0] ? 0 : 1;
                    }
                    return null;
                });
                return 0;
            });
            return HostProxy.Create<IVsTextManager2>((name, a) =>
            {
                if (name != "GetExpansionManager")
                {
                    return null;
                }
                a[0] = expansionManager;
                return 0;
            });
        }
    }
}
