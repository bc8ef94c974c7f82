using System;
using System.Collections.Generic;
using QUARORIO.BasicTypes.Types;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CP.SystemImpl
{
    /// <summary>
    /// The length units, each with its id in the database and its length in millimetres. The
    /// default length unit is the one the system settings name at the time of asking.
    /// </summary>
    public class UnitPool : IUnitPool
    {
        public static readonly Guid CentimetreID = new Guid("1dc32292-abb0-4646-a556-a7f6907ccdf8");

        public static readonly Guid InchID = new Guid("78d37d9a-997a-44cb-bfc4-119ea1fb6d9b");

        private static readonly Dictionary<LengthUnit, Guid> _ids = new Dictionary<LengthUnit, Guid>
        {
            { LengthUnit.CM, CentimetreID },
            { LengthUnit.INCH, InchID },
        };

        private static readonly Dictionary<LengthUnit, double> _millimetres = new Dictionary<LengthUnit, double>
        {
            { LengthUnit.CM, 10.0 },
            { LengthUnit.INCH, 25.4 },
        };

        private readonly ICPSystemDefaults _defaults;

        public UnitPool(ICPSystemDefaults defaults)
        {
            _defaults = defaults;
        }

        public Guid DefaultLengthUnitID
        {
            get { return GetLengthUnitID(_defaults.DefaultUnit); }
        }

        public Guid GetLengthUnitID(LengthUnit unit)
        {
            return _ids[unit];
        }

        /// <summary>
        /// An id that names no unit throws KeyNotFoundException.
        /// </summary>
        public LengthUnit GetLengthUnit(Guid unitId)
        {
            foreach (KeyValuePair<LengthUnit, Guid> pair in _ids)
            {
                if (pair.Value == unitId)
                    return pair.Key;
            }
            throw new KeyNotFoundException("Unknown length unit " + unitId);
        }

        public double ConvertLength(LengthUnit from, LengthUnit to, double value)
        {
            return value * _millimetres[from] / _millimetres[to];
        }

        public double ConvertLength(Guid fromUnitId, Guid toUnitId, double value)
        {
            return ConvertLength(GetLengthUnit(fromUnitId), GetLengthUnit(toUnitId), value);
        }
    }
}
