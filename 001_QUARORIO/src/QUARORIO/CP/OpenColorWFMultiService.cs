/*
 * Keeps one OpenColor connection per connection string for the lifetime of the service and returns
 * it on later Connect calls with the same string.
 */
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Interfaces;
using QUARORIO.CPTypes.System;
using QUARORIO.Localized.Resources.Properties;
using QUARORIO.McpProxy;

namespace QUARORIO.CP
{
    public class OpenColorWFMultiService : OpenColorJobManagerService
    {
        private IDictionary<string, IOpenColorConnection> _mcpServices = new Dictionary<string, IOpenColorConnection>();
        public OpenColorWFMultiService(IWorkflowSystem wfSystem, ICPSystemDefaults systemDefaults) 
            : base(wfSystem, systemDefaults) { }

        public override IOpenColorConnection Connect(string connection, out string errorMessage)
        {
            errorMessage = string.Empty;
            // An empty string returns null with the wrong-parameters message instead of the base's
            // connection-failed message.
            if (string.IsNullOrEmpty(connection))
            {
                string message = Resources.ErrMsg_McpCreate_WrongParams;
                errorMessage = message;
                return null;
            }

            if (_mcpServices.ContainsKey(connection))
            {
                return _mcpServices[connection];
            }

            // A null result is not cached, so a later call with the same string tries again;
            // TryConnect does not pass through this cache.
            var newService = base.Connect(connection, out errorMessage);
            if (newService == null)
            {
                return null;
            }
            _mcpServices.Add(connection, newService);
            return newService;
        }
    }
}
