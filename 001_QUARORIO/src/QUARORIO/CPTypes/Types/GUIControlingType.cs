namespace QUARORIO.CPTypes.Types
{
    /// <summary>
    /// The kind of control a GUIControlingElement is shown as.
    /// </summary>
    public enum GUIControlingType
    {
        SelectBox,
        GUIPaperType,
        eNonUniformMedia,
    }
}
