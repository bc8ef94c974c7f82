namespace QUARORIO.CPTypes.Interfaces.ConversionRules
{
    /// <summary>
    /// A conversion rule for an entity.
    /// </summary>
    public interface IEntityConversion : IConversion
    {
    }
}
