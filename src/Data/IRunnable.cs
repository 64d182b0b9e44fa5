/*
 * A schema object with parameters, readable with or without a refresh flag.
 */
namespace DbStudio.Data
{
    internal interface IRunnable : ISchemaChild
    {
        Parameter[] GetParameters();

        Parameter[] GetParameters(bool refresh);
    }
}
