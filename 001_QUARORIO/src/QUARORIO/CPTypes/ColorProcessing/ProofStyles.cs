namespace QUARORIO.CPTypes.ColorProcessing
{
    /// <summary>
    /// How a standard detail proofs: in continuous tone or as a dot proof.
    /// </summary>
    public enum ProofStyles
    {
        CONTONE,
        DOTPROOF,
    }
}
