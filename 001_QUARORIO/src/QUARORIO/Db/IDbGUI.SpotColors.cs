using System;
using QUARORIO.CP.SpotColors;

namespace QUARORIO.Db
{
    public partial interface IDbGUI
    {
        /// <summary>
        /// Stores the spot colour with its details, replacing the stored one of its ID.
        /// </summary>
        bool SetSpotColor(SpotColor spotColor);

        /// <summary>
        /// Stores the detail in its stored spot colour; false when that is not stored.
        /// </summary>
        bool SetSpotColorDetail(SpotColorDetail spotColorDetail, bool updateCalibrations);

        /// <summary>
        /// Removes the detail, and its spot colour with its last detail; false with a message when
        /// there is no detail of that ID.
        /// </summary>
        bool RemoveSpotColorDetail(Guid spotColorDetailID, out string errorMsg);
    }
}
