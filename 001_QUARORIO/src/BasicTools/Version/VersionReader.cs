namespace BasicTools.Version
{
    /// <summary>
    /// The product's version, as the program's assembly states it.
    /// </summary>
    public class VersionReader
    {
        public string ProductVersionStr
        {
            get { return typeof(VersionReader).Assembly.GetName().Version.ToString(); }
        }
    }
}
