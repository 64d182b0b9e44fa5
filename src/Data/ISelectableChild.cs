/*
 * A schema object attached to a selectable object.
 */
namespace DbStudio.Data
{
    internal interface ISelectableChild : ISchemaChild
    {
        ISelectable Selectable { get; }
    }
}
