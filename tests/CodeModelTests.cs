/*
 * Parses Lua text through the service's one shared engine and checks the code model built from it.
 * The model covers local and global member maps, functions with their arguments, locals and
 * returns, and nested tables made from dotted names. The tests also cover folding regions, the
 * word list, name lookup across scopes, tables, references and files, doc comments, the class
 * keyword, cycles and self. Each parse registers the file in the engine under its name, so a later
 * parse can resolve names from an earlier one.
 */
using System.Collections.Generic;
using System.Linq;

using BabeLua.LanguageService.CodeParse;
using BabeLua.LanguageService.Service;

using Xunit;

namespace LanguageService.Tests
{
    public class CodeModelTests
    {
        static CodeParseFile Parse(string name, string text)
        {
            return LuaLanguageService.Instance.Engine.Parse(name, text);
        }

        /// <summary>
        /// Requires exactly one element of type T under the name; Single throws when there is none
        /// or there are several, and a missing name throws KeyNotFoundException.
        /// </summary>
        static T Element<T>(IDictionary<string, CodeParseElementContainer> members, string name) where T : CodeParseElementBase
        {
            return members[name].OfType<T>().Single();
        }

        [Fact]
        public void FileIsParsedIntoItsCodeModel()
        {
            // c and d get no value, and t.a.b:m builds tables t, a and b with m inside b.
            var file = Parse("model.lua", @"
local a, b, c = 1, 2
local d
g = 1
function f(x, y, ...)
  local inner = x
  local function nested() end
  return x, y
end
local function lf() end
function t.a.b:m() end
local af = function() end
tbl = { x = 1, fn = function() end }
tbl.y = 2");

            // Functions nested in f, such as inner and nested, stay out of the file's maps.
            Assert.Equal(new[] { "a", "af", "b", "c", "d", "lf" }, file.LocalMembers.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "f", "g", "t", "tbl" }, file.GlobalMembers.Keys.OrderBy(k => k));
            Assert.Equal(EParseElementType.Constant, file.LocalMembers["c"].Single().Type);
            Assert.Equal(EParseElementType.Constant, file.LocalMembers["d"].Single().Type);

            var f = Element<CodeParseElementFunction>(file.GlobalMembers, "f");
            Assert.Equal("function f(x, y, ...)", f.Signature);
            Assert.Equal(new[] { "x", "y" }, f.Args);
            // The arguments x and y count among f's locals too; the vararg is not an argument.
            Assert.Equal(new[] { "inner", "nested", "x", "y" }, f.LocalMembers.Keys.OrderBy(k => k));
            Assert.Equal(2, f.ReturnValue.Count);
            Assert.Equal(new[] { "nested" }, f.Children.Cast<CodeParseElementFunction>().Select(s => s.Name));

            var m = Element<CodeParseElementTable>(file.GlobalMembers, "t")["a"].OfType<CodeParseElementTable>().Single()["b"]
                .OfType<CodeParseElementTable>().Single()["m"].OfType<CodeParseElementFunction>().Single();
            Assert.Equal("t.a.b", m.Container.Table.FullName);
            Assert.Equal(EParseElementType.Function, Element<CodeParseElementBase>(file.LocalMembers, "af").Type);

            var tbl = Element<CodeParseElementTable>(file.GlobalMembers, "tbl");
            Assert.Equal(new[] { "fn", "x", "y" }, tbl.Fields.Keys.OrderBy(k => k));
            Assert.Equal(EParseElementType.Function, tbl["fn"].Single().Type);
            // The file's children include the table field fn, the method m and the anonymous af,
            // but not nested, which belongs to f.
            Assert.Equal(new[] { "af", "f", "fn", "lf", "m" }, file.Children.Cast<CodeParseElementFunction>().Select(s => s.Name).OrderBy(n => n));

            // Parsing the same name again replaces the model, and AllFiles keeps only the new
            // file.
            var again = Parse("model.lua", "z = 1");
            Assert.Equal(new[] { "z" }, again.GlobalMembers.Keys);
            Assert.Same(again, LuaLanguageService.Instance.Engine.AllFiles.Single(x => x.Name == "model.lua"));
        }

        [Fact]
        public void FunctionsRegionPairsAndBlockCommentsFold()
        {
            var file = Parse("regions.lua", @"--region outer
--region inner
function f()
  return 1
end
--endregion
--endregion
--[[ long
comment ]]
function g() end");

            // Each tuple is start line, start index, end line, end index and banner, all 0-based.
            // "function f()" is 12 characters long, so its fold runs from (2, 12) to the end of
            // "end" at (4, 3). A region ends after its 11-character "--endregion", and the
            // one-line g gets no fold.
            var regions = file.ParseResult.Regions.Select(r => (r.Context.iStartLine, r.Context.iStartIndex, r.Context.iEndLine, r.Context.iEndIndex, r.Banner));
            Assert.Equal(new[] { (0, 0, 6, 11, "outer"), (1, 0, 5, 11, "inner"), (2, 12, 4, 3, null), (7, 0, 8, 10, null) }, regions.OrderBy(r => r.Item1));
        }

        [Fact]
        public void WordsAreTheDistinctSortedIdentifiers()
        {
            // go appears twice but is listed once, and the string and the comment add no words;
            // ordinal order puts "a_1" before "b".
            var file = Parse("words.lua", "local function go(b, a_1) return a_1 .. \"str\" .. b, go end -- comment");

            Assert.Equal(new[] { "a_1", "b", "go" }, file.ParseResult.Words);
        }

        [Fact]
        public void NamesResolveThroughScopesTablesReferencesAndFiles()
        {
            Parse("other.lua", "resolveOther = 1");
            var file = Parse("resolve.lua", @"
local lib = { sub = { leaf = 1 } }
ref = lib.sub
function make() return lib end
made = make()
function lib.sub:m() return self end");

            // The path is followed field by field from the local table lib.
            var leaf = file.Parser.GetParseElement(new[] { "lib", "sub", "leaf" }).First();
            Assert.Equal("leaf", leaf.Name);
            Assert.Same(leaf, file.Parser.GetParseElement(new ParsePositionResultBase(new[] { "ref", "leaf" })).First());
            // made is resolved through make's return value to lib, and then down sub to leaf.
            Assert.Same(leaf, file.Parser.GetParseElement(new ParsePositionResultBase(new[] { "made", "sub", "leaf" })).First());
            Assert.Equal("lib", file.GlobalMembers["made"].GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, null).Name);
            // The global is found in other.lua, which was parsed before this file.
            Assert.Equal("other.lua", file.Parser.GetParseElement("resolveOther").Single().File.Name);

            var m = file.Children.OfType<CodeParseElementFunction>().Single(s => s.Name == "m");
            // Inside a method declared with a colon, self resolves to the table before the colon.
            Assert.Equal("sub", m.Parser.GetParseElement("self").First().Name);
        }

        [Fact]
        public void DocCommentReturnTypeWinsOverTheBody()
        {
            // The two comment lines above newVec form its doc comment, and "@return Vec" overrides
            // the literal that the body returns.
            var file = Parse("doc.lua", @"
Vec = {}
-- Makes a vector.
-- @return Vec
function newVec() return 1 end
function plain() return 1 end
v = newVec()");

            var newVec = Element<CodeParseElementFunction>(file.GlobalMembers, "newVec");
            Assert.StartsWith("Makes a vector.", newVec.Comment.Text);
            Assert.Equal("Vec", newVec.GetReturnReference().First().Name);
            Assert.Null(Element<CodeParseElementFunction>(file.GlobalMembers, "plain").Comment);
            // With no doc comment, the returned literal gives a single reference with an empty
            // name.
            Assert.Equal("", Element<CodeParseElementFunction>(file.GlobalMembers, "plain").GetReturnReference().Single().Name);
            Assert.Equal("Vec", file.GlobalMembers["v"].GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, null).Name);
        }

        [Fact]
        public void ClassKeywordMakesATable()
        {
            // "class" is the default ClassConstructor in Setting, so Animal becomes a table; make
            // is not that name, so Other stays a reference.
            var file = Parse("class.lua", @"
local Animal = class(""Animal"")
function Animal:speak() return self end
Animal.legs = 4
local Other = make(""Other"")");

            var animal = Element<CodeParseElementTable>(file.LocalMembers, "Animal");
            Assert.Equal(new[] { "legs", "speak" }, animal.Fields.Keys.OrderBy(k => k));
            Assert.Same(animal["speak"], file.Parser.GetParseElement(new[] { "Animal", "speak" }).First());
            Assert.Equal(EParseElementType.Reference, file.LocalMembers["Other"].Single().Type);
        }

        [Fact]
        public void ScopeChainIsSearchedNearestFirst()
        {
            var file = Parse("scopes.lua", @"
local v = 1
function outer()
  local v = 2
  function inner() v = 3 return v end
end");

            var outer = Element<CodeParseElementFunction>(file.GlobalMembers, "outer");
            var inner = Element<CodeParseElementFunction>(file.GlobalMembers, "inner");
            Assert.DoesNotContain("v", file.GlobalMembers.Keys);
            // v = 3 assigns outer's local, so no global is created; the lookup lists outer's v
            // before the file's.
            Assert.Equal(new[] { outer.LocalMembers["v"], file.LocalMembers["v"] }, inner.Parser.GetParseElement("v"));
        }

        [Fact]
        public void ReferenceCycleEnds()
        {
            var file = Parse("cycle.lua", "cyc1 = cyc2\ncyc2 = cyc1");

            // Resolving cyc1 to a table goes round cyc2 and back, and it ends with null instead of
            // looping.
            Assert.Null(file.GlobalMembers["cyc1"].GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, null));
            Assert.Equal("cyc2", Element<CodeParseElementReference>(file.GlobalMembers, "cyc1").GetReference().Single().Name);
        }

        [Fact]
        public void SelfOutsideAMethodIsSkipped()
        {
            // self at file level and in a function without a colon is not recorded as a member.
            var file = Parse("self.lua", "self.x = 1\nfunction plainFn() self.y = 2 end");

            Assert.Equal(new[] { "plainFn" }, file.GlobalMembers.Keys);
            Assert.Empty(Element<CodeParseElementFunction>(file.GlobalMembers, "plainFn").Parser.GetParseElement("self"));
        }
    }
}
