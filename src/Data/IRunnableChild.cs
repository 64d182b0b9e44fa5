/*
 * A schema object that belongs to a runnable object.
 */
namespace DbStudio.Data
{
    internal interface IRunnableChild : ISchemaChild
    {
        IRunnable Runnable { get; }
    }
}
