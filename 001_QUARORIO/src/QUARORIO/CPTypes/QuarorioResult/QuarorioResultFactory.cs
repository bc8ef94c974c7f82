using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.Tools.QuarorioResult;
using BaseResult = QUARORIO.Interfaces.QuarorioResult.IQuarorioResult;

namespace QUARORIO.CPTypes.QuarorioResult
{
    /// <summary>
    /// Creates results.
    /// </summary>
    public static class QuarorioResultFactory
    {
        public static IQuarorioResult GetSuccess()
        {
            return new QuarorioResultData(false, string.Empty);
        }

        public static IQuarorioResult GetCustomError(string userMessage)
        {
            return new QuarorioResultData(true, userMessage);
        }

        public static IQuarorioResult GetErrorFromException(Exception ex)
        {
            return new QuarorioResultData(true, ex.Message) { Result = ex };
        }

        public static IQuarorioResult GetError(QuarorioResultType type)
        {
            string message = QUARORIO.Localized.Resources.Properties.Resources.ResourceManager.GetString("QuarorioResultType_" + type);
            return new QuarorioResultData(true, message ?? type.ToString());
        }

        /// <summary>
        /// Makes a result an error when one of its nested results is one; an error without a
        /// message of its own takes the messages of its failed parts.
        /// </summary>
        public static IQuarorioResult CorrectResult(IQuarorioResult result)
        {
            List<BaseResult> errors = result.NestedResults.Where(r => r.IsError).ToList();
            if (errors.Count > 0)
            {
                QuarorioResultData data = (QuarorioResultData)result;
                data.IsError = true;
                if (string.IsNullOrEmpty(data.UserMessage))
                    data.UserMessage = string.Join(Environment.NewLine, errors.Select(r => r.UserMessage));
            }
            return result;
        }
    }
}
