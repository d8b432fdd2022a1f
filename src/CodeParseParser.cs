/*
 * Walks an Irony syntax tree of Lua code and records what it defines into element containers, held
 * either by a member scope or by the current file's local and global member tables, then answers
 * name lookups against those tables. Process marks the parser as parsing for the whole walk. While
 * that flag is set, lookups skip other files' globals and hand this parser on when asking a
 * container for its table element. Definitions go through the CreateCodeParseElement overloads,
 * which resolve or create a container for a name or name path, while the GetParseElement overloads
 * only search. A per-thread set of hash codes, taken through GetRegister, lets callers notice when
 * they come back to the same object on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BabeLua.LanguageService.Grammar;
using BabeLua.LanguageService.Grammar.Ast;

namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// Each instance works against one MemberScope, fixed at construction, and starts with Parsing
    /// false.
    /// </summary>
    internal class CodeParseParser
    {
        /// <summary>
        /// Cache for ClassKeyWords; nothing in this class clears it, so settings changed after the
        /// first read are not picked up.
        /// </summary>
        private static HashSet<string> _ClassKeyWords;

        public CodeParseParser(ICodeParseMemberScope scope)
        {
            this.MemberScope = scope;
            this.Parsing = false;
        }

        /// <summary>
        /// Holds the configured class constructor and class definition names, each only if
        /// non-empty; with both empty the set is empty but still cached.
        /// </summary>
        public static HashSet<string> ClassKeyWords
        {
            get
            {
                // Not locked: two threads reaching here together may each build a set, and the
                // last assignment wins; a set is published only once it is filled.
                if (_ClassKeyWords == null)
                {
                    var keyWords = new HashSet<string>();
                    if (!string.IsNullOrEmpty(Babe.Lua.Package.Setting.Instance.ClassConstructor))
                    {
                        keyWords.Add(Babe.Lua.Package.Setting.Instance.ClassConstructor);
                    }
                    if (!string.IsNullOrEmpty(Babe.Lua.Package.Setting.Instance.ClassDefinition))
                    {
                        if (!keyWords.Contains(Babe.Lua.Package.Setting.Instance.ClassDefinition))
                        {
                            keyWords.Add(Babe.Lua.Package.Setting.Instance.ClassDefinition);
                        }
                    }
                    _ClassKeyWords = keyWords;
                }
                return _ClassKeyWords;
            }
        }
        /// <summary>
        /// Scope that receives definitions. When IsRoot is true it stands for file level, and
        /// locals and children are then kept on CodeParseFile.CodeParseFileParseHelper.Current
        /// instead of on the scope itself.
        /// </summary>
        public readonly ICodeParseMemberScope MemberScope;

        /// <summary>
        /// Maps a managed thread id to the hash codes registered on that thread; every access
        /// happens under a lock on this dictionary, and a thread's entry is dropped once its set
        /// becomes empty.
        /// </summary>
        private Dictionary<int, HashSet<int>> ThreadElementReference = new Dictionary<int, HashSet<int>>();

        /// <summary>
        /// Whether a parse is in progress.
        /// </summary>
        public bool Parsing { get; private set; }

        /// <summary>
        /// Adds a child scope once and ignores duplicates; at file level the child goes to the
        /// parse helper's current file entry rather than to MemberScope.
        /// </summary>
        public void AddMemberScopeChildren(ICodeParseMemberScope scope)
        {
            if (MemberScope.IsRoot)
            {
                if (!CodeParseFile.CodeParseFileParseHelper.Current.Children.Contains(scope))
                {
                    CodeParseFile.CodeParseFileParseHelper.Current.Children.Add(scope);
                }
            }
            else
            {
                if (!MemberScope.Children.Contains(scope))
                {
                    MemberScope.Children.Add(scope);
                }
            }
        }

        /// <summary>
        /// Parsing is cleared in the finally block, so lookups behave as after a parse even when
        /// the walk throws, for example the NotImplementedException raised for an unsupported
        /// assignment target.
        /// </summary>
        public void Process(Irony.Ast.AstNode node)
        {
            try
            {
                this.Parsing = true;
                ProcessAstNode(node);
            }
            finally
            {
                this.Parsing = false;
            }
        }

        /// <summary>
        /// Handled node kinds end the descent, so their subtrees are not walked from here; function
        /// calls are skipped together with their arguments. Any other node, and any node that is
        /// not an IAstNodeForBabelua, is searched through its children, which is how definitions
        /// nested in unhandled statements are still reached.
        /// </summary>
        private void ProcessAstNode(Irony.Ast.AstNode node)
        {
            bool isFinish = true;

            if (node is IAstNodeForBabelua)
            {
                switch ((node as IAstNodeForBabelua).NodeType)
                {
                    case ENodeType.LuaFunctionCall:
                        break;
                    case ENodeType.LuaFunctionDef:
                        ProcessAstNodeForFunction(node, (node as IAstNodeForBabelua).NodeType);
                        break;
                    case ENodeType.LuaAssignment:
                        ProcessAstNodeForAssigment(node);
                        break;
                    case ENodeType.LuaLocalVariable:
                        ProcessAstNodeForLocalVariable(node);
                        break;
                    case ENodeType.LuaFuncReturn:
                        isFinish = true;
                        // A return only counts inside a non-root scope, and only its first child,
                        // the list of returned expressions, is read.
                        if (!MemberScope.IsRoot && node.ChildNodes.Count > 0)
                        {
                            ProcessAstNodeForFuncReturn(node.ChildNodes[0]);
                        }
                        break;
                    default:
                        isFinish = false;
                        break;
                }
            }
            else
            {
                isFinish = false;
            }
            if (!isFinish)
            {
                foreach (var item in node.ChildNodes)
                {
                    ProcessAstNode(item);
                }
            }

        }

        /// <summary>
        /// Acts only when MemberScope is a function. Each returned expression gets its own unnamed
        /// container, so returning a and b adds two entries to ReturnValue in that order.
        /// </summary>
        private void ProcessAstNodeForFuncReturn(Irony.Ast.AstNode root)
        {
            if (MemberScope is CodeParseElementFunction)
            {
                var func = (MemberScope as CodeParseElementFunction);
                foreach (var child in root.ChildNodes)
                {
                    var retContainer = new CodeParseElementContainer(string.Empty, this.MemberScope.File);
                    retContainer.CreateCodeParseElement(this, child);
                    func.ReturnValue.Add(retContainer);
                }
            }
        }


        /// <summary>
        /// The name node goes through the node overload of CreateCodeParseElement, so a dotted name
        /// creates or reuses the tables along its path; the element is then built from the whole
        /// definition node and takes its comment from it. An unresolved name, such as self outside
        /// a table's function, records nothing.
        /// </summary>
        private void ProcessAstNodeForFunction(Irony.Ast.AstNode node, ENodeType type)
        {
            var funcnode = node as LuaFunctionDefNodeBase;
            var name = funcnode.NameNode;
            var container = CreateCodeParseElement(name, funcnode.IsLocal);
            if (container != null)
            {
                var ele = container.CreateCodeParseElement(this, node);
                if (ele != null)
                {
                    ele.InitComment(node);
                }
            }
        }

        /// <summary>
        /// Targets and values are paired by position: for a, b = 1 the container for a gets an
        /// element built from the value 1, and b gets a Constant element because no second value
        /// exists. Values beyond the last target are ignored.
        /// </summary>
        private void ProcessAstNodeForAssigment(Irony.Ast.AstNode node)
        {
            var assigment = node as LuaAssignmentNodeBase;
            var target = assigment.Target;
            var value = assigment.Expression;
            for (int i = 0; i < target.ChildNodes.Count; i++)
            {
                var parseCon = CreateCodeParseElement(target.ChildNodes[i], assigment.IsLocal);
                if (parseCon != null)
                {
                    CodeParseElementBase ele = null;
                    if (value.ChildNodes.Count > i)
                    {
                        ele = parseCon.CreateCodeParseElement(this, value.ChildNodes[i]);
                    }
                    else
                    {
                        ele = parseCon.CreateCodeParseElement(this, EParseElementType.Constant);
                    }
                    if (ele != null)
                    {
                        // The definition span comes from the target node, not from the value.
                        ele.SetDefintionSpan(target.ChildNodes[i]);
                        // Only the first target takes the statement's comment; a failure in
                        // InitComment is swallowed so the element stays recorded.
                        if (i == 0)
                        {
                            try
                            {
                                ele.InitComment(assigment);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the declared names are read here; each gets a container in the current scope's
        /// locals with a Constant element.
        /// </summary>
        private void ProcessAstNodeForLocalVariable(Irony.Ast.AstNode node)
        {
            var nodes = node as LuaLocalVariableNode;
            foreach (var item in nodes.Variables.ChildNodes)
            {
                var parseCon = CreateCodeParseElement(item.AsString, true);
                if (parseCon != null)
                {
                    parseCon.CreateCodeParseElement(this, EParseElementType.Constant);
                }
            }
        }

        /// <summary>
        /// Returns the container a plain name refers to, creating it when nothing matches, or null
        /// for an unresolved self. islocal true uses the current scope's locals, false uses file
        /// globals unless an enclosing local already has the name, and null looks for a local
        /// first.
        /// </summary>
        private CodeParseElementContainer CreateCodeParseElement(string name, bool? islocal)
        {
            // self maps to the container of the table that owns the current function's container;
            // in any other scope, or for a function not stored on a table, the result is null and
            // callers record nothing.
            if (name == "self")
            {
                if (this.MemberScope is CodeParseElementFunction)
                {
                    var f = this.MemberScope as CodeParseElementFunction;

                    if (f.Container.Table != null)
                    {
                        return f.Container.Table.Container;
                    }
                }
                return default(CodeParseElementContainer);             
            }

            // Unless the name is declared local, an existing local in this scope or any enclosing
            // one wins, so x = 1 inside a function updates an outer local x instead of creating a
            // global.
            if ((!islocal.HasValue || !(bool)islocal))
            {
                var scp = GetParseLocalElement(name, this.MemberScope);
                if (scp != null)
                {
                    return scp;
                }
            }

            // With islocal null this falls back to file globals when the current scope has no
            // local of that name.
            IDictionary<string, CodeParseElementContainer> members = null;
            if (islocal.HasValue)
            {
                members = (bool)islocal ? GetParseingLocalMembers() : CodeParseFile.CodeParseFileParseHelper.Current.GlobalMembers;
            }
            else
            {
                if (GetParseingLocalMembers().ContainsKey(name))
                {
                    members = GetParseingLocalMembers();
                }
                else
                {
                    members = CodeParseFile.CodeParseFileParseHelper.Current.GlobalMembers;
                }
            }
            // A missing name is added once to the chosen dictionary; later uses of the same name
            // get the same container back.
            if (!members.ContainsKey(name))
            {
                members.Add(name, new CodeParseElementContainer(name, this.MemberScope.File));
            }
            return members[name];
        }

        /// <summary>
        /// Resolves the container that a definition or assignment target writes to, creating
        /// missing pieces. Node kinds other than those handled below, including IAstNodeForBabelua
        /// nodes of other types, throw NotImplementedException.
        /// </summary>
        private CodeParseElementContainer CreateCodeParseElement(Irony.Ast.AstNode node, bool? islocal)
        {
            if (node is IAstNodeForBabelua)
            {
                switch ((node as IAstNodeForBabelua).NodeType)
                {
                    case ENodeType.LuaFuncIdentifier:
                        var luaname = node as LuaFuncIdentifierNode;
                        // For a dotted name such as a.b.c, a is resolved with the given islocal, b
                        // is taken as a field of a's table, and the container of field c on b's
                        // table is returned. Fields are requested with true here, while the lookup
                        // path further down passes false.
                        if (luaname.NameSpace.Count > 0)
                        {
                            var name = luaname.FullName;
                            var first = this.CreateCodeParseElement(name[0], islocal);
                            if (first == null)
                            {
                                return null;
                            }
                            var table = first.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, this);
                            for (int i = 1; i < name.Length - 1; i++)
                            {
                                var tempvalue = table.GetField(name[i], true);
                                // If a middle field comes back null, table is left unchanged and
                                // the next name is taken on the previous table.
                                if (tempvalue != null)
                                {
                                    table = tempvalue.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, this);
                                }
                            }
                            return table.GetField(name[name.Length - 1], true);
                        }
                        return this.CreateCodeParseElement(luaname.Name.AsString, islocal);
                    // A call used as a target resolves to the first of the called function's
                    // return references, or to null when the target, its function element or its
                    // return list gives nothing.
                    case ENodeType.LuaFunctionCall:
                        var funcCall = node as LuaFunctionCallNode;
                        var parentContainer = this.CreateCodeParseElement(funcCall.TargetRef, islocal);
                        if (parentContainer != null)
                        {
                            var func = parentContainer.GetCodeParseElement<CodeParseElementFunction>(EParseElementType.Function, null);
                            if (func != null)
                            {
                                foreach (var item in func.GetReturnReference())
                                {
                                    return item;
                                }
                            }
                        }
                        return null;
                    // The table part is resolved with islocal null, so the local-first search
                    // applies to it whatever the statement declared; the member is then taken as a
                    // field of that table, or null comes back when the container has no table
                    // element.
                    case ENodeType.LuaTableAccess:
                        var tablefield = node as LuaTableAccessNode;

                        var fCon = this.CreateCodeParseElement(tablefield.Table, null);

                        if (fCon == null)
                        {
                            return null;
                        }

                        var f = fCon.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, this);

                        if (f == null)
                        {
                            return null;
                        }

                        return f.GetField(tablefield.Member, true);
                }
            }
            else if (node is Irony.Ast.IdentifierNode)
            {
                return this.CreateCodeParseElement(node.AsString, islocal);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// At file level the locals live on the parse helper's current file entry; any other scope
        /// keeps its own. With no argument, MemberScope is used.
        /// </summary>
        private IDictionary<string, CodeParseElementContainer> GetParseingLocalMembers(
            ICodeParseMemberScope scope = null)
        {
            if (scope == null)
            {
                scope = this.MemberScope;
            }
            if (scope.IsRoot)
            {
                return CodeParseFile.CodeParseFileParseHelper.Current.LocalMembers;
            }
            else
            {
                return scope.LocalMembers;
            }
        }

        /// <summary>
        /// Walks outward from scope through Parent until some scope holds the name, so the
        /// innermost declaration shadows outer ones; returns null if even the root lacks it.
        /// </summary>
        private CodeParseElementContainer GetParseLocalElement(
            string name,
            ICodeParseMemberScope scope)
        {
            if (GetParseingLocalMembers(scope).ContainsKey(name))
            {
                return GetParseingLocalMembers(scope)[name];
            }
            else
            {
                if (!scope.IsRoot)
                {
                    var c = GetParseLocalElement(name, scope.Parent);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetParseLocalElement, collects every matching local from MemberScope out to the
        /// root, innermost first, reading each scope's own LocalMembers directly, root included.
        /// </summary>
        private List<CodeParseElementContainer> GetParserLocalElements(
            string key)
        {
            var result = new List<CodeParseElementContainer>();
            GetParserLocalElement(key, this.MemberScope, result);
            return result;
        }

        private void GetParserLocalElement(
            string key,
            ICodeParseMemberScope memberScope, List<CodeParseElementContainer> result)
        {
            if (memberScope.LocalMembers.ContainsKey(key))
            {
                result.Add(memberScope.LocalMembers[key]);
            }
            if (!memberScope.IsRoot)
            {
                GetParserLocalElement(key, memberScope.Parent, result);
            }
        }

        /// <summary>
        /// Lazily yields every container a name may refer to: locals from the innermost scope
        /// outward, then this scope's globals, then, only when no parse is running, the same-named
        /// globals of each other file the engine holds. Callers taking the first result get the
        /// nearest definition.
        /// </summary>
        internal IEnumerable<CodeParseElementContainer> GetParseElement(string key)
        {
            if (key == "self")
            {
                if (this.MemberScope is CodeParseElementFunction)
                {
                    var f = this.MemberScope as CodeParseElementFunction;
                    if (f.Container.Table != null)
                    {
                        // self is looked up by the owning table's full dotted name, so inside a
                        // function stored on a.b it yields the matches for the path a.b.
                        var names = f.Container.Table.FullName.Split('.');
                        foreach (var item in GetParseElement(names))
                        {
                            yield return item;
                        }
                    }
                }
            }
            else
            {
                foreach (var item in GetParserLocalElements(key))
                {
                    yield return item;
                }

                if (this.MemberScope.GlobalMembers.ContainsKey(key))
                {
                    yield return this.MemberScope.GlobalMembers[key];
                }

                // Other files are skipped while parsing, so results then depend on this file
                // alone.
                if (!this.Parsing)
                {
                    foreach (var file in this.MemberScope.File.Engine.AllFiles)
                    {
                        if (file.GlobalMembers.ContainsKey(key) && !file.Equals(this.MemberScope.File))
                        {
                            yield return file.GlobalMembers[key];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a dotted path from every match of its first name. For two or more names, each
        /// match with a table element contributes one result, the last name on the innermost table
        /// reached; a middle name missing from its table leaves the walk on the previous table.
        /// Results may be null, and a first-name match without a table yields nothing.
        /// </summary>
        internal IEnumerable<CodeParseElementContainer> GetParseElement(string[] names)
        {
            if (names.Length > 0)
            {
                foreach (var toplevel in GetParseElement(names[0]))
                {
                    // A single name yields the top-level match alone.
                    if (names.Length == 1)
                    {
                        yield return toplevel;
                        continue;
                    }

                    // The parser is passed on only while parsing; otherwise null is passed.
                    var table = toplevel.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, this.Parsing ? this : null);

                    if (table != null)
                    {
                        for (int i = 1; i < names.Length - 1; i++)
                        {
                            var temp = table[names[i]];

                            if (temp != null)
                            {
                                table = temp.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, this.Parsing ? this : null);
                            }
                        }
                        yield return table[names[names.Length - 1]];
                    }
                }
            }
        }

        /// <summary>
        /// Read-only counterpart of the node overload of CreateCodeParseElement: table accesses
        /// yield the member of each resolved table, calls yield each return reference of each
        /// resolved function, and identifiers use the name lookup. Other node kinds yield nothing.
        /// </summary>
        internal IEnumerable<CodeParseElementContainer> GetParseElement(Irony.Ast.AstNode node)
        {
            if (node is LuaTableAccessNode)
            {
                var tableAccess = node as LuaTableAccessNode;
                foreach (var container in GetParseElement(tableAccess.Table))
                {
                    if (container != null)
                    {
                        var t = container.GetCodeParseElement<CodeParseElementTable>(EParseElementType.Table, null);
                        if (t != null)
                        {
                            yield return t[tableAccess.Member.AsString];
                        }
                    }
                }
            }
            else if (node is LuaFunctionCallNode)
            {
                var funcCall = node as LuaFunctionCallNode;
                foreach (var container in GetParseElement(funcCall.TargetRef))
                {
                    if (container != null)
                    {
                        var func = container.GetCodeParseElement<CodeParseElementFunction>(EParseElementType.Function, null);

                        if (func != null)
                        {
                            foreach (var item in func.GetReturnReference())
                            {
                                yield return item;
                            }
                        }
                    }
                }
            }
            else if (node is Irony.Ast.IdentifierNode)
            {
                foreach (var element in GetParseElement(node.AsString))
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Looks up the first name of the position path and follows the rest from each match,
        /// starting at index 1; an empty path yields nothing.
        /// </summary>
        internal IEnumerable<CodeParseElementContainer> GetParseElement(ParsePositionResultBase position)
        {
            if (position.Count > 0)
            {
                foreach (var root in GetParseElement(position[0].Name))
                {
                    foreach (var item in GetParseElement(position, root, 1))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the containers reached from root by following position from index on, and after
        /// them root itself, so intermediate steps appear too. For a.b where a holds a table with
        /// field b: root a at index 1 recurses into field b at index 2, which yields b since no
        /// names remain, and then a is yielded. Functions and references do not use up a name;
        /// their return values or targets are followed at the same index. A null root is yielded as
        /// null.
        /// </summary>
        private IEnumerable<CodeParseElementContainer> GetParseElement(ParsePositionResultBase position, CodeParseElementContainer root, int index)
        {
            if (root != null && position.Count > index)
            {
                foreach (var ele in root)
                {
                    switch (ele.Type)
                    {
                        case EParseElementType.Table:
                            var table = ele as CodeParseElementTable;
                            foreach (var p in GetParseElement(position, table.GetField(position[index].Name, false), index + 1))
                            {
                                yield return p;
                            }
                            break;
                        case EParseElementType.Function:
                            var func = ele as CodeParseElementFunction;
                            foreach (var item in func.GetReturnReference())
                            {
                                foreach (var p in GetParseElement(position, item, index))
                                {
                                    yield return p;
                                }
                            }
                            break;
                        case EParseElementType.Reference:
                            var reference = ele as CodeParseElementReference;
                            foreach (var item in reference.GetReference())
                            {
                                foreach (var p in GetParseElement(position, item, index))
                                {
                                    yield return p;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            yield return root;
        }

        /// <summary>
        /// True only if the hash code is registered on the calling thread; other threads'
        /// registrations do not count.
        /// </summary>
        public bool IsRegisterReference(int hashcode)
        {
            lock (ThreadElementReference)
            {
                var threadid = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (ThreadElementReference.ContainsKey(threadid))
                {
                    return ThreadElementReference[threadid].Contains(hashcode);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Registers for the calling thread only; registering a hash code twice keeps a single
        /// entry, so one UnRegisterReference removes it.
        /// </summary>
        public void RegisterReference(int hashcode)
        {
            lock (ThreadElementReference)
            {
                var threadid = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (!ThreadElementReference.ContainsKey(threadid))
                {
                    ThreadElementReference.Add(threadid, new HashSet<int>());
                }
                if (!ThreadElementReference[threadid].Contains(hashcode))
                {
                    ThreadElementReference[threadid].Add(hashcode);
                }
            }
        }

        /// <summary>
        /// Removes the hash code for the calling thread, then drops that thread's set once empty;
        /// unknown codes and threads are ignored.
        /// </summary>
        public void UnRegisterReference(int hashcode)
        {
            lock (ThreadElementReference)
            {
                var threadid = System.Threading.Thread.CurrentThread.ManagedThreadId;
                if (ThreadElementReference.ContainsKey(threadid))
                {
                    if (ThreadElementReference[threadid].Contains(hashcode))
                    {
                        ThreadElementReference[threadid].Remove(hashcode);
                    }
                    if (ThreadElementReference[threadid].Count <= 0)
                    {
                        ThreadElementReference.Remove(threadid);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when obj's hash code is already registered on this thread, so a caller can
        /// stop a recursive walk that returns to the same object; otherwise returns a handle that
        /// has already registered it. Objects with equal hash codes count as one.
        /// </summary>
        public RegisterOjbect GetRegister(object obj)
        {
            var hashcode = obj.GetHashCode();
            if (IsRegisterReference(hashcode))
            {
                return null;
            }
            else
            {
                return new RegisterOjbect(this, hashcode);
            }
        }

        /// <summary>
        /// Registration handle: the constructor registers the hash code with its parser and Dispose
        /// removes it, so it belongs in a using block around the guarded work.
        /// </summary>
        public class RegisterOjbect : IDisposable
        {
            public CodeParseParser Owner { get; private set; }
            public int HashCode { get; private set; }
            public RegisterOjbect(CodeParseParser parser, int hashcode)
            {
                this.Owner = parser;
                this.HashCode = hashcode;
                parser.RegisterReference(hashcode);
            }
            public void Dispose()
            {
                this.Owner.UnRegisterReference(this.HashCode);
            }
        }
    }
}
