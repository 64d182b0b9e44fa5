namespace DbStudio.Data.Common.Dom
{
    /// <summary>
    /// Names the kind of place an expression was found in; Default when nothing more is known.
    /// </summary>
    class ExpressionContext
    {
        public readonly static ExpressionContext Default = new ExpressionContext("Default");

        private readonly string _name;

        public ExpressionContext(string name)
        {
            this._name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
