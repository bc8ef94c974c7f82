namespace QUARORIO.Nesting
{
    /// <summary>
    /// A nesting template, which places several images on one sheet.
    /// </summary>
    public interface INestingTemplate
    {
        INestingStrategy Strategy { get; }
    }
}
