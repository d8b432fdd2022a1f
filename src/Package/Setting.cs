namespace Babe.Lua.Package
{
    /// <summary>
    /// The package settings, with their default values; the host may change them before their
    /// first use.
    /// </summary>
    class Setting
    {
        public static readonly Setting Instance = new Setting();

        /// <summary>
        /// A call to this function makes a class: its target is a table.
        /// </summary>
        public string ClassConstructor = "class";

        /// <summary>
        /// A second class keyword, none by default.
        /// </summary>
        public string ClassDefinition;

        /// <summary>
        /// How many lines above and below the caret completion reads names from.
        /// </summary>
        public int CarePreviousLineCount = 10;

        public int CareNextLineCount = 10;
    }
}
