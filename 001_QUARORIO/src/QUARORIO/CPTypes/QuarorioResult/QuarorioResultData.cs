/*
 * Holds a result's error flag and message, both settable after construction, plus a list of nested
 * results. Succeeded is derived from IsError on every read, so the two never disagree.
 */
using System.Collections.Generic;
using BaseResult = QUARORIO.Interfaces.QuarorioResult.IQuarorioResult;

namespace QUARORIO.CPTypes.QuarorioResult
{
    /// <summary>
    /// The result object that QuarorioResultFactory hands out.
    /// </summary>
    public class QuarorioResultData : IQuarorioResult
    {
        /// <summary>
        /// Readonly, so NestedResults always hands out this same list, and callers add to it in
        /// place.
        /// </summary>
        private readonly List<BaseResult> _nestedResults = new List<BaseResult>();

        public QuarorioResultData(bool isError, string userMessage)
        {
            IsError = isError;
            UserMessage = userMessage;
        }

        public bool Succeeded
        {
            get { return !IsError; }
        }

        public bool IsError { get; set; }

        public string UserMessage { get; set; }

        public ICollection<BaseResult> NestedResults
        {
            get { return _nestedResults; }
        }

        public object Tag { get; set; }

        public object Result { get; set; }

        /// <summary>
        /// For example, "Error: Disk full", or "Success: " when the message is empty.
        /// </summary>
        public override string ToString()
        {
            return (IsError ? "Error: " : "Success: ") + UserMessage;
        }
    }
}
