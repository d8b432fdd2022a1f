/*
 * Defines the Lua 5.1 grammar for Irony and the terminal that scans long brackets. The constructor
 * declares terminals and nonterminals, some bound to Grammar.Ast node types, then the rules,
 * operator precedence and editor info for keywords and symbols. BuildAst then builds the AST,
 * using default node types for untyped nonterminals, names and literals. InnerNode lets prefix and
 * parenthesised expressions take the node inside, and comments come from a non-grammar long
 * bracket terminal with the prefix "--".
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Irony.Ast;
using Irony.Parsing;

using BabeLua.LanguageService.Grammar.Ast;

namespace BabeLua.LanguageService.Grammar
{
    /// <summary>
    /// Lua 5.1 for Irony. Builds the Grammar.Ast nodes; keywords and punctuation get none, so a
    /// node's ChildNodes hold only names, literals and the nodes of its parts. Comments are
    /// non-grammar tokens.
    /// </summary>
    class LuaGrammar : Irony.Parsing.Grammar
    {
        /// <summary>
        /// This is the term name that LuaTableNode.Fields matches to pick "name = value" fields, so
        /// renaming it changes both.
        /// </summary>
        public const string NamedField = "NamedField";

        /// <summary>
        /// The true makes the grammar case-sensitive, as Lua names are.
        /// </summary>
        public LuaGrammar() : base(true)
        {
            var Name = new IdentifierTerminal("identifier");
            // Accepts ".5" and "5." and reads a "0x" prefix as hex.
            var Number = new NumberLiteral("number", NumberOptions.AllowStartEndDot);
            Number.AddPrefix("0x", NumberOptions.Hex);
            var String = new StringLiteral("string");
            // Both quote kinds allow every escape and line breaks.
            String.AddStartEnd("\"", StringOptions.AllowsAllEscapes | StringOptions.AllowsLineBreak);
            String.AddStartEnd("'", StringOptions.AllowsAllEscapes | StringOptions.AllowsLineBreak);
            // A long string has no prefix and gets a literal node like other strings.
            var LongString = new LuaLongBracketTerminal("long-string", "", TokenCategory.Content);
            LongString.AstConfig.NodeType = typeof(LiteralValueNode);
            // Being non-grammar, comments can stand anywhere without rules. The "--" prefix is
            // followed by a long bracket or runs to the end of the line.
            NonGrammarTerminals.Add(new LuaLongBracketTerminal("comment", "--", TokenCategory.Comment));

            var Block = new NonTerminal("Block");
            var StatList = new NonTerminal("StatList");
            var Stat = new NonTerminal("Stat");
            var LastStat = new NonTerminal("LastStat");
            var Return = new NonTerminal("Return", typeof(LuaFuncReturnNode));
            var ElseIfList = new NonTerminal("ElseIfList");
            var ElseIf = new NonTerminal("ElseIf");
            var Else = new NonTerminal("Else");
            var ForStep = new NonTerminal("ForStep");
            var Assignment = new NonTerminal("Assignment", typeof(LuaAssignmentNode));
            var LocalAssignment = new NonTerminal("LocalAssignment", typeof(LuaLocalAssignmentNode));
            var LocalVariable = new NonTerminal("LocalVariable", typeof(LuaLocalVariableNode));
            var FunctionStat = new NonTerminal("FunctionStat", typeof(LuaFunctionDefNode));
            var LocalFunctionStat = new NonTerminal("LocalFunctionStat", typeof(LuaLocalFunctionDefNode));
            var Function = new NonTerminal("Function", typeof(LuaFunctionDefNode));
            var FuncName = new NonTerminal("FuncName", typeof(LuaFuncIdentifierNode));
            var LocalFuncName = new NonTerminal("LocalFuncName", typeof(LuaFuncIdentifierNode));
            var DotNames = new NonTerminal("DotNames");
            var FuncBody = new NonTerminal("FuncBody");
            var ParList = new NonTerminal("ParList");
            var Param = new NonTerminal("Param");
            var NameList = new NonTerminal("NameList");
            var VarList = new NonTerminal("VarList");
            var ExpList = new NonTerminal("ExpList");
            var ExpListOpt = new NonTerminal("ExpListOpt");
            var Exp = new NonTerminal("Exp");
            // PrefixExp and ParExp build no node of their own; InnerNode passes up the node of the
            // expression inside.
            var PrefixExp = new NonTerminal("PrefixExp", InnerNode);
            var Var = new NonTerminal("Var");
            var TableAccess = new NonTerminal("TableAccess", typeof(LuaTableAccessNode));
            var Call = new NonTerminal("Call", typeof(LuaFunctionCallNode));
            var Args = new NonTerminal("Args");
            var ParExp = new NonTerminal("ParExp", InnerNode);
            var Table = new NonTerminal("Table", typeof(LuaTableNode));
            var FieldList = new NonTerminal("FieldList");
            var Field = new NonTerminal("Field");
            var Named = new NonTerminal(NamedField);
            var Keyed = new NonTerminal("KeyedField");
            var FieldSep = new NonTerminal("FieldSep");
            var BinExp = new NonTerminal("BinExp", typeof(BinaryOperationNode));
            var BinOp = new NonTerminal("BinOp");
            var UnExp = new NonTerminal("UnExp", typeof(LuaUnaryOperationNode));
            var UnOp = new NonTerminal("UnOp");

            var Nil = ToTerm("nil");
            // Keyword terms get no AST node unless told to, so nil, true, false and "..." are made
            // into value nodes here and can stand as children like other values.
            Nil.SetFlag(TermFlags.NoAstNode, false);
            Nil.AstConfig.NodeType = typeof(NullNode);
            var True = ToTerm("true");
            var False = ToTerm("false");
            var Dots = ToTerm("...");
            foreach (var literal in new[] { True, False, Dots })
            {
                literal.SetFlag(TermFlags.NoAstNode, false);
                literal.AstConfig.NodeType = typeof(LiteralValueNode);
            }

            // Return or break may only close a block, as Lua allows them only as the last
            // statement.
            Block.Rule = StatList | StatList + LastStat;
            StatList.Rule = MakeStarRule(StatList, Stat);
            Stat.Rule = ToTerm(";") | Assignment | Call | FunctionStat | LocalFunctionStat | LocalAssignment | LocalVariable
                | "do" + Block + "end"
                | "while" + Exp + "do" + Block + "end"
                | "repeat" + Block + "until" + Exp
                | "if" + Exp + "then" + Block + ElseIfList + Else + "end"
                | "for" + Name + "=" + Exp + "," + Exp + ForStep + "do" + Block + "end"
                | "for" + NameList + "in" + ExpList + "do" + Block + "end";
            ElseIfList.Rule = MakeStarRule(ElseIfList, ElseIf);
            ElseIf.Rule = "elseif" + Exp + "then" + Block;
            Else.Rule = Empty | "else" + Block;
            ForStep.Rule = Empty | "," + Exp;
            LastStat.Rule = Return | Return + ";" | "break" | ToTerm("break") + ";";
            Return.Rule = "return" + ExpListOpt;

            Assignment.Rule = VarList + "=" + ExpList;
            LocalAssignment.Rule = "local" + NameList + "=" + ExpList;
            LocalVariable.Rule = "local" + NameList;
            FunctionStat.Rule = "function" + FuncName + FuncBody;
            LocalFunctionStat.Rule = ToTerm("local") + "function" + LocalFuncName + FuncBody;
            Function.Rule = "function" + FuncBody;
            // "a.b:c" is DotNames "a.b", then ":" and the name c; LuaFuncIdentifierNode gathers
            // all three names.
            FuncName.Rule = DotNames | DotNames + ":" + Name;
            DotNames.Rule = MakePlusRule(DotNames, ToTerm("."), Name);
            LocalFuncName.Rule = Name;
            // The tree children of this rule are "(", ParList, ")", Block and "end".
            // LuaFunctionDefNodeBase.GetRegionTokenPair reads indexes 2 and 4, so changing this
            // rule shifts the folding region.
            FuncBody.Rule = "(" + ParList + ")" + Block + "end";
            ParList.Rule = MakeStarRule(ParList, ToTerm(","), Param);
            Param.Rule = Name | Dots;
            NameList.Rule = MakePlusRule(NameList, ToTerm(","), Name);
            VarList.Rule = MakePlusRule(VarList, ToTerm(","), Var);
            ExpList.Rule = MakePlusRule(ExpList, ToTerm(","), Exp);
            ExpListOpt.Rule = MakeStarRule(ExpListOpt, ToTerm(","), Exp);

            Exp.Rule = Nil | True | False | Number | String | LongString | Dots | Function | PrefixExp | Table | BinExp | UnExp;
            // ReduceHere makes a call reduce at once to a prefix expression, so it can go on as
            // "f().x" or "f()()".
            PrefixExp.Rule = Var | Call + ReduceHere() | ParExp;
            Var.Rule = Name | TableAccess;
            // Punctuation gets no node, so the two children are the table and the member, which
            // LuaTableAccessNode reads as ChildNodes 0 and 1.
            TableAccess.Rule = PrefixExp + "[" + Exp + "]" | PrefixExp + "." + Name;
            // "f(x)" leaves two children and "obj:m(x)" three, which is how LuaFunctionCallNode
            // tells a method call apart.
            Call.Rule = PrefixExp + Args | PrefixExp + ":" + Name + Args;
            // When "(" follows a prefix expression, the conflict is settled by shifting, so "("
            // always opens call arguments.
            Args.Rule = PreferShiftHere() + "(" + ExpListOpt + ")" | Table | String | LongString;
            ParExp.Rule = "(" + Exp + ")";
            Table.Rule = "{" + FieldList + "}";
            // A field list may be empty and may end with a separator, as in "{a = 1;}".
            FieldList.Rule = MakeListRule(FieldList, FieldSep, Field, TermListOptions.StarList | TermListOptions.AllowTrailingDelimiter);
            FieldSep.Rule = ToTerm(",") | ";";
            // Field is transient, so each field's node is the Named, Keyed or expression node
            // itself. LuaTableNode can then pick named fields by their term name.
            Field.Rule = Named | Keyed | Exp;
            Named.Rule = Name + "=" + Exp;
            Keyed.Rule = "[" + Exp + "]" + "=" + Exp;
            BinExp.Rule = Exp + BinOp + Exp;
            BinOp.Rule = ToTerm("or") | "and" | "<" | ">" | "<=" | ">=" | "~=" | "==" | ".." | "+" | "-" | "*" | "/" | "%" | "^";
            UnExp.Rule = UnOp + Exp;
            UnOp.Rule = ToTerm("not") | "#" | "-";

            // Levels run from 1, binding least, to 8, binding most. ".." and "^" are
            // right-associative, so "a..b..c" groups as a..(b..c) and "2^3^2" as 2^(3^2).
            RegisterOperators(1, "or");
            RegisterOperators(2, "and");
            RegisterOperators(3, "<", ">", "<=", ">=", "~=", "==");
            RegisterOperators(4, Associativity.Right, "..");
            RegisterOperators(5, "+", "-");
            RegisterOperators(6, "*", "/", "%");
            RegisterOperators(7, "not", "#");
            RegisterOperators(8, Associativity.Right, "^");

            // A transient nonterminal is replaced in the tree by its child, so no wrapper node
            // stands between a parent and its operand or name.
            MarkTransient(Exp, Var, Param, Field, BinOp, UnOp);
            MarkReservedWords(Common.NativeFields.Keywords);
            // Keywords and symbols are no identifiers to the editor, so the file's words leave them out.
            foreach (var term in KeyTerms.Values)
            {
                // A term that starts with a letter, such as "end", is shown as a keyword; one that
                // does not, such as "==", is shown as a plain-text delimiter.
                var keyword = char.IsLetter(term.Text[0]);
                term.EditorInfo = new TokenEditorInfo(keyword ? TokenType.Keyword : TokenType.Delimiter, keyword ? TokenColor.Keyword : TokenColor.Text, TokenTriggers.None);
            }

            Root = Block;
            // CreateAst makes Irony run BuildAst after each successful parse.
            LanguageFlags = LanguageFlags.CreateAst;
        }

        /// <summary>
        /// "(exp)" and a prefix expression take the AST node of the expression inside.
        /// </summary>
        static void InnerNode(AstContext context, ParseTreeNode node)
        {
            // For "(" Exp ")" the parentheses have no AST node, so the first child that has one is
            // the expression.
            node.AstNode = node.ChildNodes.First(c => c.AstNode != null).AstNode;
        }

        /// <summary>
        /// Nodes without a type of their own are plain AstNodes, names IdentifierNodes and numbers
        /// and strings LiteralValueNodes.
        /// </summary>
        public override void BuildAst(LanguageData language, ParseTree parseTree)
        {
            // A nonterminal without a type becomes a plain AstNode, so list rules still give nodes
            // whose ChildNodes hold their items.
            var context = new AstContext(language)
            {
                DefaultNodeType = typeof(AstNode),
                DefaultIdentifierNodeType = typeof(IdentifierNode),
                DefaultLiteralNodeType = typeof(LiteralValueNode),
            };
            new AstBuilder(context).BuildAst(parseTree);
        }
    }

    /// <summary>
    /// A long bracket, "[[ ]]" or "[==[ ]==]", after the prefix. With the prefix "--" it is a
    /// comment, which without a long bracket runs to the end of its line.
    /// </summary>
    class LuaLongBracketTerminal : Terminal
    {
        /// <summary>
        /// \G anchors the match at the start index it is given, so the bracket must begin right
        /// after the prefix. Group 1 captures the run of '=' that fixes the level.
        /// </summary>
        static readonly Regex Open = new Regex(@"\G\[(=*)\[");

        readonly string prefix;

        public LuaLongBracketTerminal(string name, string prefix, TokenCategory category) : base(name, category)
        {
            this.prefix = prefix;
            Priority = TerminalPriority.High;
        }

        public override IList<string> GetFirsts()
        {
            // Irony tries this terminal only where the next text starts with the prefix; a long
            // string has no prefix, so it is tried at "[".
            return new[] { prefix == "" ? "[" : prefix };
        }

        public override Token TryMatch(ParsingContext context, ISourceStream source)
        {
            var text = source.Text;
            // Taken before MatchSymbol so that start points just past the prefix.
            var start = source.PreviewPosition + prefix.Length;
            if (!source.MatchSymbol(prefix))
            {
                return null;
            }
            var open = Open.Match(text, start);
            if (open.Success)
            {
                // Only a closer of the same level ends the bracket. "[=[ a ]] ]=]" gives the
                // content " a ]] ".
                var close = "]" + open.Groups[1].Value + "]";
                var end = text.IndexOf(close, open.Index + open.Length);
                if (end < 0)
                {
                    return context.CreateErrorToken("Unclosed long bracket");
                }
                // The token covers the whole bracket but its text is only the content between the
                // brackets.
                source.PreviewPosition = end + close.Length;
                return source.CreateToken(OutputTerminal, text.Substring(open.Index + open.Length, end - open.Index - open.Length));
            }
            // A "[" without a long bracket, as in "t[1]", is left for the other terminals.
            if (prefix == "")
            {
                return null;
            }
            // A line comment stops before the first CR or LF, or at the end of the text, so the
            // line break is not part of it.
            var lineEnd = text.IndexOfAny(new[] { '\r', '\n' }, start);
            source.PreviewPosition = lineEnd < 0 ? text.Length : lineEnd;
            return source.CreateToken(OutputTerminal);
        }
    }
}
