namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// Access to the unit pool.
    /// </summary>
    public interface IUnits
    {
        IUnitPool Units { get; set; }
    }
}
