using QUARORIO.BasicTypes.Types;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The catalogue of units, each with its id in the database, the system's default length
    /// unit, and conversion between length units.
    /// </summary>
    public interface IUnitPool
    {
        global::System.Guid DefaultLengthUnitID { get; }

        global::System.Guid GetLengthUnitID(LengthUnit unit);

        LengthUnit GetLengthUnit(global::System.Guid unitId);

        double ConvertLength(LengthUnit from, LengthUnit to, double value);

        double ConvertLength(global::System.Guid fromUnitId, global::System.Guid toUnitId, double value);
    }
}
