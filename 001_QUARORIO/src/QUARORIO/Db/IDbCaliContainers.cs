using System;
using QUARORIO.CP.CaliContainers;

namespace QUARORIO.Db
{
    /// <summary>
    /// The calibration-set table. Each read gives new objects, as a database does.
    /// </summary>
    public interface IDbCaliContainers
    {
        /// <summary>
        /// All sets, or null when the table cannot be read.
        /// </summary>
        CaliContainer[] Get();

        /// <summary>
        /// The set of that ID, or null.
        /// </summary>
        CaliContainer Get(Guid id);
    }
}
