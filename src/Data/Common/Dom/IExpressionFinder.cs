/*
 * Finds expressions in editor text at an offset; FilterComments takes the offset by ref so it can
 * change the caller's value.
 */
namespace DbStudio.Data.Common.Dom
{
    internal interface IExpressionFinder
    {
        ExpressionResult FindExpression(string text, int offset);

        ExpressionResult FindFullExpression(string text, int offset);

        string RemoveLastPart(string expression);

        string FilterComments(string text, ref int offset);
    }
}
