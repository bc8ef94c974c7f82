namespace QUARORIO.PrnShared.Api
{
    /// <summary>
    /// How far a print action has come: its phase, the phase's message, and which of the planned
    /// repetitions of the phase (rotations, layers) runs.
    /// </summary>
    public interface IProgress<T>
    {
        T Phase { get; }

        string PhasenMessage { get; }

        int PhasenRepetition { get; }

        int PhasenRepetitionsPlanned { get; }
    }
}
