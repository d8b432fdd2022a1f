/*
 * Supplies completion entries for the editor from three sources: a fixed keyword list held as the
 * collection's own items, names declared near the caret in the active text view, and code snippets
 * registered with Visual Studio for one language. The keyword items are built once in the
 * constructor. The nearby names are recomputed every time GetSpecialInfo is enumerated. The
 * snippet list is fetched once and then cached in a field. Each entry is created with this manager
 * as its owner, and the manager also exposes the parse engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;


namespace BabeLua.LanguageService.CodeParse
{
    class AttachDeclaretionManager : List<ICodeParseCompletion>
    {
        /// <summary>
        /// Cache for GetSnippets. It is null until the first call; after that the same list is
        /// returned every time, even if it stayed empty because no text manager or expansion
        /// manager was available.
        /// </summary>
        List<ICodeParseCompletion> snippets;

        public readonly CodeParseEngine Engine;

        /// <summary>
        /// Kept apart from the keyword items, so "self" is not among this collection's own entries.
        /// </summary>
        public AttachDeclaretionKeyword SelfKeyword { get; private set; }

        public AttachDeclaretionManager(CodeParseEngine engine)
        {
            Engine = engine;

            foreach (var s in Common.NativeFields.Keywords)
            {
                Add(new AttachDeclaretionKeyword(this, s));
            }

            SelfKeyword = new AttachDeclaretionKeyword(this, "self");
        }

        /// <summary>
        /// Iterator, so nothing runs until the caller enumerates it, and each enumeration reads the
        /// caret position again. It yields one entry per distinct declared name in the text window
        /// around the caret, in order of first appearance; repeated names are dropped through the
        /// filter set.
        /// </summary>
        public IEnumerable<ICodeParseCompletion> GetSpecialInfo()
        {
            if(Service.LuaLanguageService.Instance.LastActiveTextView == null)
            {
                yield break;
            }

            int row, col;

            var view = Service.LuaLanguageService.Instance.LastActiveTextView;

            view.GetCaretPos(out row, out col);

            IVsTextLines lines;

            if (row >= 0 && Common.NativeMethods.Succeeded(view.GetBuffer(out lines)))
            {
                int startLine = row - CarePreviousLineCount;
                int endLine = row + CareNextLineCount;
                int max;

                if (Common.NativeMethods.Succeeded(lines.GetLineCount(out max)))
                {
                    if(startLine < 0)
                    {
                        startLine = 0;
                    }

                    if(endLine >= max)
                    {
                        endLine = max - 1;
                    }

                    // col is reused here to hold the length of the last line, so the text read
                    // below runs from column 0 of startLine to the end of endLine.
                    if (Common.NativeMethods.Succeeded(lines.GetLengthOfLine(endLine, out col)))
                    {
                        string txt = "";

                        if (Common.NativeMethods.Succeeded(lines.GetLineText(startLine, 0, endLine, col, out txt)))
                        {
                            txt = txt.Trim();

                            if (!string.IsNullOrEmpty(txt))
                            {
                                // The first branch takes the head name of an assignment target,
                                // e.g. "a.b:c =" gives "a"; the second takes the name after
                                // "local" or "local function". Both branches capture into the same
                                // "value" group.
                                var matchs = System.Text.RegularExpressions.Regex.Matches(txt, @"(\b(?<value>\w+)([\.|\:]\w+)*\s*\=)|(\blocal\s+(function\s+)?(?<value>\w+)\b)");

                                var filter = new HashSet<string>();

                                foreach(System.Text.RegularExpressions.Match m in matchs)
                                {
                                    string name = m.Groups["value"].Value;

                                    if (!filter.Contains(name))
                                    {
                                        filter.Add(name);

                                        yield return new AttachDeclaretionSpecial(this, name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both counts are copied from the package settings when the type's static fields are
        /// initialized; as static ints they do not follow later changes to the settings.
        /// </summary>
        static int CarePreviousLineCount = Babe.Lua.Package.Setting.Instance.CarePreviousLineCount;

        static int CareNextLineCount = Babe.Lua.Package.Setting.Instance.CareNextLineCount;

        /// <summary>
        /// Builds the snippet list on the first call through the text manager's expansion manager,
        /// keeping only expansions that have a non-empty shortcut.
        /// </summary>
        public IEnumerable<ICodeParseCompletion> GetSnippets()
        {
            if(snippets == null)
            {
                snippets = new List<ICodeParseCompletion>();

                if (Common.GlobalServices.TextManager != null)
                {
                    var textManager2 = (IVsTextManager2)Common.GlobalServices.TextManager;

                    if (textManager2 != null)
                    {
                        IVsExpansionManager expansionManager = null;

                        // Get the expansion manager
                        textManager2.GetExpansionManager(out expansionManager);

                        if (expansionManager != null)
                        {
                            // Get the expansion enumerator that we're interested in.
                            Guid languageGuid = new Guid("B0E6D3BF-2F8E-4DD6-B2BA-B3C58497E3AD");
                            IVsExpansionEnumeration enumerator = null;
                            expansionManager.EnumerateExpansions(languageGuid, 0,
                              null,
                              0, 1, 0,
                              out enumerator);

                            if (enumerator != null)
                            {
                                // Get the count
                                uint count = 0;
                                uint fetched = 0;
                                VsExpansion expansion = new VsExpansion();

                                // One unmanaged buffer the size of a VsExpansion is allocated once
                                // and reused for every Next call. Each fetched item is copied out
                                // with PtrToStructure before the next call overwrites it, and the
                                // buffer is freed after the loop.
                                var p = new IntPtr[1];
                                p[0] = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(expansion));

                                enumerator.GetCount(out count);

                                // Fetches items one at a time up to the reported count; a call
                                // that fetches nothing is skipped rather than ending the loop.
                                for (uint i=0; i<count; i++)
                                {
                                    enumerator.Next(1, p, out fetched);

                                    if(fetched > 0)
                                    {
                                        expansion = (VsExpansion)System.Runtime.InteropServices.Marshal.PtrToStructure(p[0], typeof(VsExpansion));

                                        if (!string.IsNullOrEmpty(expansion.shortcut))
                                        {
                                            snippets.Add(new AttachDeclaretionSnippet(this, expansion.shortcut, expansion.description));
                                        }
                                    }
                                }

                                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p[0]);
                            }
                        }
                    }
                }
            }

            return snippets;
        }

    }
}
