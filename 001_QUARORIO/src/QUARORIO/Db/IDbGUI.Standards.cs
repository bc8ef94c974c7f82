using System;
using QUARORIO.CP.Standard;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// Stores the standard with its details, replacing the stored one of its ID.
        /// </summary>
        bool SetStandard(QUARORIO.CP.Standard.Standard standard);

        /// <summary>
        /// Removes the standards that have no detail left.
        /// </summary>
        bool RemoveStandardWithNoDetails();

        /// <summary>
        /// Stores the detail in its stored parent standard; false when that is not stored.
        /// </summary>
        bool SetStandardDetail(StandardDetail standardDetail, bool updateCalibrations);

        bool RemoveStandardDetailWithoutValidation(Guid standardDetailID);

        /// <summary>
        /// Removes the detail; false with a message when there is none of that ID.
        /// </summary>
        bool RemoveStandardDetail(Guid standardDetailID, out string message);
    }
}
