namespace QUARORIO.CPTypes.StaticFct
{
    /// <summary>
    /// The 24-hour time formats: the invariant one a time of day is stored in, and the ones it is
    /// shown and entered in.
    /// </summary>
    public static class TimeFormatsFactory
    {
        public static string GetInvariantHourMinutesTimeFormat()
        {
            return "HH:mm";
        }

        public static string[] GetInvariantHourMinutesTimeFormats()
        {
            return new[] { "HH:mm", "H:mm" };
        }

        public static string GetHourMinutesTimeFormat()
        {
            return "HH:mm";
        }

        public static string[] GetHourMinutesTimeFormats()
        {
            return new[] { "HH:mm", "H:mm" };
        }
    }
}
