namespace DbStudio.Data.Common.Script
{
    /// <summary>
    /// Values of ScriptContext.ScriptType, the variant within one generator, as the menus pass
    /// them: 0 for the column list, 1 for COUNT(1), 2 for COUNT(*); 1 and 2 also choose the
    /// integer- and table-returning function templates.
    /// </summary>
    internal static class DbObjectScriptType
    {
        public const int Select = 0;
        public const int SelectCountBig = 1;
        public const int SelectCount = 2;

        public const int Creation = 1;
        public const int Drop = 2;

        public const int SimpleScalarFunction = Creation;
        public const int SimpleTableFunction = Drop;
    }
}
