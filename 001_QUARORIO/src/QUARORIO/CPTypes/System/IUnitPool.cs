using QUARORIO.BasicTypes.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The catalogue of units, each with its id in the database.
    /// </summary>
    public interface IUnitPool
    {
        global::System.Guid GetLengthUnitID(LengthUnit unit);
    }
}
