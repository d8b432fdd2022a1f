/*
 * Checks the completion manager owned by the engine. It lists the keywords and the self keyword,
 * and it reads names from the lines around the caret of the last active view. It also returns the
 * host's snippets for the Lua language only.
 */
using System;
using System.Linq;

using BabeLua.LanguageService.CodeParse;
using BabeLua.LanguageService.Common;
using BabeLua.LanguageService.Service;

using VisualStudioStandIn;

using Xunit;

namespace LanguageService.Tests
{
    public class CompletionTests
    {
        static readonly Guid Lua = new Guid("B0E6D3BF-2F8E-4DD6-B2BA-B3C58497E3AD");

        [Fact]
        public void CompletionListsKeywordsNamesNearTheCaretAndLuaSnippets()
        {
            var text = "local far = 0" + new string('\n', 21) + "near = 1\nlocal close = near\nlocal function shut() end\nnear = 2\n";
            var completion = LuaLanguageService.Instance.Engine.AttachDeclaretionManager;

            Assert.Equal(NativeFields.Keywords, completion.Select(k => k.Name));
            Assert.Equal("self", completion.SelfKeyword.Name);

            LuaLanguageService.Instance.LastActiveTextView = null;
            Assert.Empty(completion.GetSpecialInfo());
            LuaLanguageService.Instance.LastActiveTextView = StandIn.TextView(text, 22);
            // Names come in order of first appearance, and the second near = 2 adds no duplicate.
            Assert.Equal(new[] { "near", "close", "shut" }, completion.GetSpecialInfo().Select(n => n.Name));

            GlobalServices.TextManager = null;
            Assert.Empty(new CodeParseEngine().AttachDeclaretionManager.GetSnippets());
            GlobalServices.TextManager = StandIn.TextManager((Lua, "fn", "function"), (Guid.NewGuid(), "cls", "class"));
            // Of the two snippets, only the one tagged with the Lua GUID comes back.
            Assert.Equal(new[] { ("fn", "function") }, completion.GetSnippets().Select(s => (s.Name, s.Description)));
        }
    }
}
