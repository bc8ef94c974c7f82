using System;
using System.Collections.Generic;
using QUARORIO.CP.CaliContainers.Interfaces;
using QUARORIO.CP.SpotColors;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The spot colours of the server, by the members their callers use.
    /// </summary>
    public interface ISpotColorPool
    {
        SpotColor GetSpotColor(Guid selSpotColor);

        SpotColorDetail GetDetail(Guid id);

        List<SpotColorDetail> GetDetail();

        bool UpdateSpotColorDetail(SpotColorDetail spotColorDetail, bool updateCalibrations = true);

        /// <summary>
        /// Adds the spot colour or takes it over into the one of its ID, and saves it.
        /// </summary>
        bool UpdateSpotColorPool(SpotColor newSpotColor);

        Guid[] GetAllNonDevelopmentPrinterTypeIDs();

        ICaliContainerCollection GetCaliContainerCollection(SpotColorDetail detail);
    }
}
