/*
 * Builds the set of dictionary keys a binding is filed under: the empty key, hardware only,
 * settings only, and both together, leaving out the ones whose string is empty. Each distinct
 * hardware string and settings string gets a small integer ID, and the two IDs together pick out a
 * cached key object. Repeated strings therefore reuse one key instance within a factory. Index 0
 * in every map is reserved for the empty string.
 */
namespace QUARORIO.CP.CaliContainers
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// An factory class which tries to minimize the number of required unique
    /// xml strings which are needed to hash the given CaliContainerBindings.
    /// </summary>
    internal class CaliContXmlHashKeyFactory
    {
        /// <summary>
        /// Per-kind string-to-ID tables; hardware and settings IDs are counted separately, starting
        /// at 1.
        /// </summary>
        private Dictionary<string, int> _hardware = new Dictionary<string, int>();
        private Dictionary<string, int> _settings = new Dictionary<string, int>();
        /// <summary>
        /// Cache of created keys, indexed by the packed ID pair from Create.
        /// </summary>
        private Dictionary<long, CaliContXmlHashKey> _known = new Dictionary<long, CaliContXmlHashKey>();

        public CaliContXmlHashKeyFactory()
        {
            this._hardware.Add(string.Empty, 0);
            this._settings.Add(string.Empty, 0);
            this._known.Add(0, CaliContXmlHashKey.Empty);
        }

        public IEnumerable<CaliContXmlHashKey> CreateSet(string hardwareXml, string settingsXml)
        {
            int hardwareId = GetId(this._hardware, hardwareXml);
            int settingsId = GetId(this._settings, settingsXml);

            // Iterator body: nothing, including the GetId calls, runs until the caller starts
            // enumerating the result.
            yield return CaliContXmlHashKey.Empty;

            if (hardwareId != 0)
            {
                yield return this.Create(hardwareXml, string.Empty, hardwareId, 0);
            }

            if (settingsId != 0)
            {
                yield return this.Create(string.Empty, settingsXml, 0, settingsId);
            }

            if ((hardwareId != 0) && (settingsId != 0))
            {
                yield return this.Create(hardwareXml, settingsXml, hardwareId, settingsId);
            }
        }

        #region private

        private CaliContXmlHashKey Create(string hardwareXml, string settingsXml, int hardwareId, int settingsId)
        {
            // Settings ID goes into the upper 32 bits and hardware ID into the lower ones, e.g.
            // hardware 2 and settings 3 give 0x0000000300000002.
            long tmpId = hardwareId ^ (long)settingsId << 32;

            CaliContXmlHashKey key = null;
            if (!this._known.TryGetValue(tmpId, out key))
            {
                key = new CaliContXmlHashKey(hardwareXml, settingsXml);
                this._known.Add(tmpId, key);
            }

            return key;
        }

        private static int GetId(Dictionary<string, int> d, string s)
        {
            int id = 0;
            if (!string.IsNullOrEmpty(s) && !d.TryGetValue(s, out id))
            {
                // Null or empty stays 0. Because the empty string is preloaded, the first new
                // string gets Count 1, the next one 2, and a repeat gets its old ID back.
                id = d.Count;
                d.Add(s, id);
            }

            return id;
        }

        #endregion
    }
}
