namespace DbStudio.Data.Common.Dom
{
    /// <summary>
    /// The place in the text where an expression was found; Empty marks no known place.
    /// </summary>
    struct DomRegion
    {
        public readonly static DomRegion Empty = new DomRegion();
    }
}
