namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// What an OpenColor server needs to create an output condition: its name and the measured
    /// chart as CGATS text, sent as a file whose name the XML gives.
    /// </summary>
    public class OutputConditionCreationData
    {
        public string Name { get; set; }

        public string MeasuredCGATSData { get; set; }

        public string CGATSFile { get; set; }
    }
}
