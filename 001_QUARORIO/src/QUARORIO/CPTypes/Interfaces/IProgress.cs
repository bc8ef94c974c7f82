namespace QUARORIO.CPTypes.Interfaces
{
    /// <summary>
    /// Shows how far a long task is and lets the user cancel it.
    /// </summary>
    public interface IProgress
    {
        void ShowProgress(int percent, string text);

        void ShowProgress(int percent, string text, ref bool aborted);
    }
}
