namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// How an image is proofed.
    /// </summary>
    public enum ProofingType
    {
        ContoneProof,
        RasterProof,
    }
}
