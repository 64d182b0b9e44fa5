/*
 * Value type that bundles an expression's text with its region in the source, the context it
 * appears in and an optional tag. The shorter constructors fill the missing parts with
 * DomRegion.Empty, ExpressionContext.Default and a null tag.
 */
namespace DbStudio.Data.Common.Dom
{
    struct ExpressionResult
    {
        /// <summary>
        /// Shared result with a null expression and default region and context.
        /// </summary>
        internal readonly static ExpressionResult Empty = new ExpressionResult(null);
        public string Expression;
        public DomRegion Region;
        public ExpressionContext Context;
        public object Tag;

        public ExpressionResult(string expression)
            : this(expression, DomRegion.Empty, ExpressionContext.Default, null)
        {
        }

        public ExpressionResult(string expression, ExpressionContext context)
            : this(expression, DomRegion.Empty, context, null)
        {
        }

        public ExpressionResult(string expression, DomRegion region, ExpressionContext context, object tag)
        {
            this.Expression = expression;
            this.Region = region;
            this.Context = context;
            this.Tag = tag;
        }

        /// <summary>
        /// For example, "a.b" gives "&lt;a.b&gt;" in the default context; any other context is
        /// added in parentheses after it.
        /// </summary>
        public override string ToString()
        {
            if (Context == ExpressionContext.Default)
            {
                return "<" + Expression + ">";
            }
            else
            {
                return "<" + Expression + "> (" + Context.ToString() + ")";
            }
        }
    }

}
