namespace QUARORIO.CPTypes
{
    /// <summary>
    /// What is done with an imported remote proof job whose paper is bigger than the printer's.
    /// </summary>
    public enum ImportBigPaperSizeJobHandlings
    {
        ApplyFitToPage,
    }
}
