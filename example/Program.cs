// Plays the host's part: has the language service's engine parse the Lua files given and prints
// what the code-parse part gives back for each of them.
// dotnet run --project example -- FILE.lua [FILE.lua ...] [--resolve a.b.c] [--caret LINE] [--snippet SHORTCUT=DESCRIPTION ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BabeLua.LanguageService.CodeParse;
using BabeLua.LanguageService.Common;
using BabeLua.LanguageService.Service;

using VisualStudioStandIn;

// Collects every argument that no option takes. Files are parsed in this order, and only the first
// file is used for --resolve and --caret.
var files = new List<string>();
var snippets = new List<(Guid, string, string)>();
string resolve = null;
int caret = 0;
// An option that has a value reads it by advancing i, so the value is never also taken as a file
// name.
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--resolve": resolve = args[++i]; break;
        case "--caret": caret = int.Parse(args[++i]); break;
        case "--snippet":
            // Takes every following argument up to the next one that starts with "--". So
            // "--snippet fn=Function loop --resolve a" yields the snippets "fn" and "loop" and
            // still leaves "--resolve" for the next pass.
            while (i + 1 < args.Length && !args[i + 1].StartsWith("--"))
            {
                // The split has a limit of two, so only the first '=' divides shortcut from
                // description. "fn=a=b" gives "fn" and "a=b", and an argument without '=' gets the
                // description "".
                var snippet = args[++i].Split('=', 2);
                // Every snippet gets the same fixed Guid.
                snippets.Add((new Guid("B0E6D3BF-2F8E-4DD6-B2BA-B3C58497E3AD"), snippet[0], snippet.Length > 1 ? snippet[1] : ""));
            }
            break;
        default: files.Add(args[i]); break;
    }
}
// Without a file there is nothing to report, so the usage goes to stderr and the exit code is 1.
if (files.Count == 0)
{
    Console.Error.WriteLine("usage: FILE.lua [FILE.lua ...] [--resolve a.b.c] [--caret LINE] [--snippet SHORTCUT=DESCRIPTION ...]");
    return 1;
}

var engine = LuaLanguageService.Instance.Engine;
// Each file is parsed under its full path. The engine keys its models by that name and replaces an
// earlier parse of the same name, but this list keeps every result in argument order.
var parsed = files.Select(f => engine.Parse(Path.GetFullPath(f), File.ReadAllText(f))).ToList();
foreach (var file in parsed)
{
    var result = file.ParseResult;
    Console.WriteLine($"== {file.Name}");
    Console.WriteLine("errors:" + (result.HasErrors ? "" : " none"));
    // Messages may be null, which prints as an empty list.
    foreach (var m in result.Messages ?? new CodeParseParserMessage[0])
    {
        Console.WriteLine($"  line {m.Context.iStartLine + 1}, column {m.Context.iStartIndex + 1}: {m.Message}");
    }
    Console.WriteLine("regions:");
    // Regions are sorted by their start line.
    foreach (var r in result.Regions.OrderBy(r => r.Context.iStartLine))
    {
        Console.WriteLine($"  lines {r.Context.iStartLine + 1}-{r.Context.iEndLine + 1}" + (r.Banner == null ? "" : $" \"{r.Banner}\""));
    }
    Console.WriteLine("words: " + string.Join(" ", result.Words));
    Console.WriteLine("model:");
    PrintScope(file, "  ");
}

if (resolve != null)
{
    Console.WriteLine($"== resolve {resolve}");
    // "a.b.c" becomes the name chain a, b, c and is looked up in the first file's parser. A null
    // result prints as "(nothing)".
    foreach (var c in parsed[0].Parser.GetParseElement(new ParsePositionResultBase(resolve.Split('.'))))
    {
        // Each element shows the line of its definition span, or of its element span where it has
        // no definition span.
        Console.WriteLine(c == null ? "  (nothing)" : $"  {c.Name}: " + string.Join(", ", c.Select(e => $"{e.Type} line {(e.DefintionSpan ?? e.ElementSpan).iStartLine + 1}")));
    }
}

if (caret > 0)
{
    // The host services are set before the completion lists below are asked for. The 1-based caret
    // becomes a 0-based line in a view of the first file's text.
    LuaLanguageService.Instance.LastActiveTextView = StandIn.TextView(File.ReadAllText(files[0]), caret - 1);
    GlobalServices.TextManager = StandIn.TextManager(snippets.ToArray());
    var completion = engine.AttachDeclaretionManager;
    Console.WriteLine($"== completion at line {caret}");
    // The manager enumerates its keyword entries, and SelfKeyword is printed on its own.
    Console.WriteLine("keywords: " + string.Join(" ", completion.Select(k => k.Name)) + $" (apart: {completion.SelfKeyword.Name})");
    Console.WriteLine("names: " + string.Join(" ", completion.GetSpecialInfo().Select(n => n.Name)));
    Console.WriteLine("snippets: " + string.Join(", ", completion.GetSnippets().Select(s => $"{s.Name} ({s.Description})")));
}
return 0;

// Prints globals only for the root scope, then locals, each sorted by name. It then recurses into
// each function child with a deeper indent; those child scopes come in the set's order and are not
// sorted.
static void PrintScope(ICodeParseMemberScope scope, string indent)
{
    if (scope.IsRoot)
    {
        foreach (var g in scope.GlobalMembers.Values.OrderBy(c => c.Name))
        {
            PrintContainer("global " + g.Name, g, indent);
        }
    }
    foreach (var l in scope.LocalMembers.Values.OrderBy(c => c.Name))
    {
        PrintContainer("local " + l.Name, l, indent);
    }
    foreach (var child in scope.Children.OfType<CodeParseElementFunction>())
    {
        Console.WriteLine($"{indent}scope {child.Signature}");
        PrintScope(child, indent + "  ");
    }
}

// The title line lists the kinds of all elements in the container. Each element then adds its
// comment, its function returns, its reference targets or its table fields, the fields recursing
// with a "." before their names.
static void PrintContainer(string title, CodeParseElementContainer container, string indent)
{
    Console.WriteLine($"{indent}{title}: {string.Join(", ", container.Select(e => e.Type))}");
    foreach (var element in container)
    {
        if (element.Comment != null)
        {
            // Comment lines are joined by Environment.NewLine, so "a", "b" prints as "a / b" on
            // one line.
            Console.WriteLine($"{indent}  comment: {element.Comment.Text.Replace(Environment.NewLine, " / ")}");
        }
        if (element is CodeParseElementFunction function)
        {
            Console.WriteLine($"{indent}  {function.Signature} returns: " + string.Join(", ", function.GetReturnReference().Select(Describe)));
        }
        else if (element is CodeParseElementReference reference)
        {
            // A reference that is already being resolved yields nothing, so a cycle prints an
            // empty list instead of recursing.
            Console.WriteLine($"{indent}  refers to: " + string.Join(", ", reference.GetReference().Select(Describe)));
        }
        else if (element is CodeParseElementTable table)
        {
            foreach (var field in table.Fields.Values)
            {
                PrintContainer("." + field.Name, field, indent + "  ");
            }
        }
    }
}

// A returned or referred container: its name and kinds, and for an unnamed reference what it refers to.
static string Describe(CodeParseElementContainer c)
{
    if (c == null)
    {
        return "(nothing)";
    }
    var kinds = string.Join("/", c.Select(e => e.Type));
    // These are the names of what the container's reference elements point to, with null targets
    // dropped.
    var referred = c.OfType<CodeParseElementReference>().SelectMany(r => r.GetReference()).Where(r => r != null).Select(r => r.Name).ToList();
    // Only an unnamed container shows what it refers to. For example, a returned unnamed reference
    // to t prints as "value [Reference] = t".
    return (c.Name == "" ? "value" : c.Name) + $" [{kinds}]" + (c.Name == "" && referred.Count > 0 ? " = " + string.Join("|", referred) : "");
}
