namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// The measuring device and its mode that a chart is made for.
    /// </summary>
    public class OutputConditionMeasurement
    {
        public string OpenColorDevice { get; set; }

        public string Mode { get; set; }
    }
}
