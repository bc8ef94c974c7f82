using System;
using System.Collections.Generic;

namespace QUARORIO.CPTypes.Interfaces.ConversionRules
{
    /// <summary>
    /// The entity conversion rules of the database.
    /// </summary>
    public interface IEntityConversionPool
    {
        /// <summary>
        /// Reloads the rules from the database.
        /// </summary>
        void Refresh();

        List<IEntityConversion> GetEntityConversionRules();

        List<IEntityConversionRelated> GetEntityConversionRelatedRules();

        List<IConversion> GetAllConversionRules();

        List<IConversion> GetConversionsForSourceId(Guid sourceId);
    }
}
