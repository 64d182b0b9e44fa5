/*
 * A database child placed in a schema, with a schema-qualified safe name.
 */
namespace DbStudio.Data
{
    internal interface ISchemaChild : IDatabaseChild
    {
        ISchema Schema { get; set; }

        string SafeNameWithSchema { get; }
    }
}
