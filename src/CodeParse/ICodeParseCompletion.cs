/*
 * Defines the entries of the completion list. A shared base stores the manager, the name and the
 * description, all set once in the constructor. Keyword and special entries have no description,
 * and a snippet's shortcut becomes its Name.
 */
namespace BabeLua.LanguageService.CodeParse
{
    /// <summary>
    /// An entry of the completion list.
    /// </summary>
    interface ICodeParseCompletion
    {
        string Name { get; }

        string Description { get; }
    }

    abstract class AttachDeclaretionBase : ICodeParseCompletion
    {
        protected AttachDeclaretionBase(AttachDeclaretionManager manager, string name, string description)
        {
            Manager = manager;
            Name = name;
            Description = description;
        }

        public AttachDeclaretionManager Manager { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Keywords carry only their word, so Description stays null.
    /// </summary>
    class AttachDeclaretionKeyword : AttachDeclaretionBase
    {
        public AttachDeclaretionKeyword(AttachDeclaretionManager manager, string name) : base(manager, name, null)
        {
        }
    }

    /// <summary>
    /// A name assigned or declared local near the caret.
    /// </summary>
    class AttachDeclaretionSpecial : AttachDeclaretionBase
    {
        public AttachDeclaretionSpecial(AttachDeclaretionManager manager, string name) : base(manager, name, null)
        {
        }
    }

    class AttachDeclaretionSnippet : AttachDeclaretionBase
    {
        /// <summary>
        /// The shortcut is the entry's Name, so snippets are listed by the text typed to insert
        /// them.
        /// </summary>
        public AttachDeclaretionSnippet(AttachDeclaretionManager manager, string shortcut, string description) : base(manager, shortcut, description)
        {
        }
    }
}
