namespace QUARORIO.CPTypes.Interfaces.ConversionRules
{
    /// <summary>
    /// A conversion rule for an entity related to a converted one.
    /// </summary>
    public interface IEntityConversionRelated : IConversion
    {
    }
}
