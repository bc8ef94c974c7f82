namespace QUARORIO.CPTypes.Interfaces.Labels
{
    /// <summary>
    /// What a label element shows; a label template lists the contents of its label.
    /// </summary>
    public enum LabelContentType
    {
        NotUsed,
        JobName,
        Date,
        PrinterName,
        PaperName,
        Standard,
    }
}
