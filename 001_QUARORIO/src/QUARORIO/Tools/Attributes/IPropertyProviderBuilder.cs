namespace QUARORIO.Tools.Attributes
{
    /// <summary>
    /// An object that names the property provider its properties are edited through.
    /// </summary>
    public interface IPropertyProviderBuilder
    {
        IPropertyProvider GetPropertyProvider(IPropertyProvider defaultProvider);
    }
}
