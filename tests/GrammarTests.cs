/*
 * Parses one source that uses every Lua statement and expression form and checks that it gives no
 * errors. Then parses a broken function and checks that the single syntax error sits on its line
 * and that no members are kept.
 */
using System.Linq;

using BabeLua.LanguageService.Service;

using Xunit;

// The tests share the service's one engine and the host's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanguageService.Tests
{
    public class GrammarTests
    {
        [Fact]
        public void EveryStatementAndExpressionKindParses()
        {
            // Covers hex and exponent numbers, long strings and comments with levels, escapes with
            // a backslash before a newline, call sugar, chained method calls, semicolons and a
            // parenthesized callee.
            var file = LuaLanguageService.Instance.Engine.Parse("grammar.lua", @"
local a, b, c = 1, 2
local d
local function f(x, y, ...) return x + y * 2 ^ -3, ... end
function t.a.b:m(z) return self end
g = function() end
h = { 1, 'two', [3] = ""three"", x = 0x1F, y = { z = .5e2 }; f = function(q) return q end, }
a, b.c, d[""e""] = nil, true, false
print ""str"" print [[long
string]] print [==[ with ]] inside ]==] print { 1 }
obj:method(1, 2):other ""s""
local s = 'esc \' \n \\ ""' .. ""\065\
"" .. #t .. -1 .. (not a and b or c)
x = a == b and a ~= c or a < b or a > b or a <= b or a >= b
y = 1 + 2 - 3 * 4 / 5 % 6
do local z = 1 end
while a < 10 do a = a + 1 if a == 5 then break end end
repeat a = a - 1 until a <= 0
if a then b = 1 elseif c then b = 2 else b = 4 end
for i = 10, 1, -1 do end
for k, v in pairs(t) do print(k, v); end
--[==[ block
comment ]==] f()
;
(f)()
return a, b;");

            Assert.False(file.ParseResult.HasErrors);
            // A clean parse leaves Messages null rather than empty.
            Assert.Null(file.ParseResult.Messages);
            Assert.Contains("h", file.GlobalMembers.Keys);
        }

        [Fact]
        public void SyntaxErrorIsReportedOnItsLine()
        {
            var file = LuaLanguageService.Instance.Engine.Parse("error.lua", "local ok = 1\nfunction broken(\n  x = \nend\n");

            Assert.True(file.ParseResult.HasErrors);
            var message = file.ParseResult.Messages.Single();
            Assert.Equal(2, message.Context.iStartLine);
            Assert.StartsWith("Syntax error", message.Message);
            // A failed parse keeps no members, not even "ok" from the valid first line.
            Assert.Empty(file.LocalMembers);
        }
    }
}
