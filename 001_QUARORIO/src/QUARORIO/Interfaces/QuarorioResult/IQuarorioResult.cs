using System.Collections.Generic;

namespace QUARORIO.Interfaces.QuarorioResult
{
    /// <summary>
    /// The outcome of an operation: success or an error with a message for the user, with the
    /// results of its parts nested in it.
    /// </summary>
    public interface IQuarorioResult
    {
        bool Succeeded { get; }

        bool IsError { get; }

        string UserMessage { get; set; }

        ICollection<IQuarorioResult> NestedResults { get; }

        /// <summary>
        /// A longer text for the user, beside the short UserMessage.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// What the result is about, e.g. the file that is missing.
        /// </summary>
        object Result { get; set; }
    }
}
