using System;

namespace QUARORIO.CPTypes.Interfaces.ConversionRules
{
    /// <summary>
    /// A rule that converts one entity, the source, into another.
    /// </summary>
    public interface IConversion
    {
        /// <summary>
        /// The rule's own ID.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The ID of the entity the rule converts.
        /// </summary>
        Guid SourceId { get; }
    }
}
