/*
 * Loads entity conversion rules and entity conversion relation rules from XML supplied by the
 * database into two dictionaries keyed by rule id. The cache is filled on the first getter call or
 * by Refresh, both through MakeCache. The getters then copy or filter the cached objects into new
 * lists. _init records whether the last load met no failure, and a failed load makes the next
 * getter reload everything.
 */
using System;
using System.Collections.Generic;
using QUARORIO.CPTypes.ConversionRules;
using System.Xml;
using QUARORIO.CPTypes.Interfaces.ConversionRules;
using QUARORIO.CPTypes.System;

namespace CPTools.Pools.Pools
{
    /// <summary>
    /// Implements the system conversion pool. This interface is used for getting all valid conversion rules.
    /// </summary>
    public class EntityConversionPool : IEntityConversionPool
    {
        /// <summary>
        /// These paths are evaluated from the document node, so the root element of each XML string
        /// must be the named collection element.
        /// </summary>
        private const string ENTITY_CONVERSION_RULE = "EntityConversionRules/EntityConversionRule";
        private const string ENTITY_CONVERSION_RELATION_RULE = "EntityConversionRelationRules/EntityConversionRelationRule";

        /// <summary>
        /// With a null database the getters never build the cache and return empty lists.
        /// </summary>
        private ICPDatabase _db;
        // key rule id, value ConversionRule
        private Dictionary<Guid, EntityConversion> _entityConversionRules;
        // key id, value EntityConversionRelated
        private Dictionary<Guid, EntityConversionRelated> _entityConversionRelatedRules;
        /// <summary>
        /// True only after a MakeCache run that met no failure.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Constructor that initializes an System Conversion Pool for the given database.
        /// </summary>
        /// <param name="db">CPDatabase</param>
        public EntityConversionPool(ICPDatabase db)
        {
            _db = db;
           _entityConversionRules = new Dictionary<Guid, EntityConversion>();
           _entityConversionRelatedRules = new Dictionary<Guid, EntityConversionRelated>();
        }

        /// <summary>
        /// Refreshes the whole conversion pool
        /// </summary>
        public void Refresh()
        {
            // Reloads even when already initialized. With a null database the exception is caught
            // inside MakeCache and _init becomes false.
            _init = MakeCache();
        }

        /// <summary>
        /// Gets all EntityConversionRules
        /// </summary>
        /// <returns>All Entity conversion rules</returns>
        public List<IEntityConversion> GetEntityConversionRules()
        {
            // While the last load failed, every getter call re-reads both XML sources from the
            // database.
            if (!_init && _db != null)
            {
                _init = MakeCache();
            }

            // The returned list is new, so callers can change it without touching the cache,
            // though the rule objects themselves are shared.
            var rules = new List<IEntityConversion>();
            foreach (var conversionRule in _entityConversionRules.Values)
            {
                rules.Add(conversionRule);
            }

            return rules;
        }

        /// <summary>
        /// Gets all EntityConversionRelatedRules
        /// </summary>
        /// <returns>All Entity conversion related rules</returns>
        public List<IEntityConversionRelated> GetEntityConversionRelatedRules()
        {
            if (!_init && _db != null)
            {
                _init = MakeCache();
            }

            var rules = new List<IEntityConversionRelated>();
            foreach (var conversionRule in _entityConversionRelatedRules.Values)
            {
                rules.Add(conversionRule);
            }

            return rules;
        }
        
        /// <summary>
        /// Gets all conversion rules
        /// </summary>
        /// <returns>All conversion rules</returns>
        public List<IConversion> GetAllConversionRules()
        {
            if (!_init && _db != null)
            {
                _init = MakeCache();
            }

            // Entity rules come first in the result, then the relation rules.
            var rules = new List<IConversion>();
            foreach (var conversionRule in _entityConversionRules.Values)
            {
                rules.Add(conversionRule);
            }

            foreach (var conversionRelatedRule in _entityConversionRelatedRules.Values)
            {
                rules.Add(conversionRelatedRule);
            }

            return rules;
        }

        /// <summary>
        /// Gets all conversion rules for a specific source id.
        /// </summary>
        /// <param name="sourceId">The id of the source which to search for</param>
        /// <returns>All conversion rules for the specific source id</returns>
        public List<IConversion> GetConversionsForSourceId(Guid sourceId)
        {
            if (!_init && _db != null)
            {
                _init = MakeCache();
            }

            var rules = new List<IConversion>();
            foreach (var conversionRule in _entityConversionRules.Values)
            {
                // Matches on SourceId for both rule kinds; with no match the result is an empty
                // list, not null.
                if (conversionRule.SourceId == sourceId)
                {
                    rules.Add(conversionRule);
                }
            }

            foreach (var conversionRelatedRule in _entityConversionRelatedRules.Values)
            {
                if (conversionRelatedRule.SourceId == sourceId)
                {
                    rules.Add(conversionRelatedRule);
                }
            }

            return rules;
        }

        /// <summary>
        /// Clears both dictionaries first, so after a failure they hold whatever was parsed before
        /// it. A missing XML string, a null node list, a null node or a rule whose SetXml fails
        /// sets the result to false, but parsing goes on. An exception, such as malformed XML,
        /// skips everything after it, including the relation rules.
        /// </summary>
        private bool MakeCache()
        {
            var bRet = true;
            var oXml = string.Empty;

            _entityConversionRules.Clear();
            _entityConversionRelatedRules.Clear();

            try
            {
                String conversionRulesXml;
                if (_db.DBCommon.GetEntityConversionRules(out oXml))
                {
                    var oXmlDocument = new XmlDocument();
                    oXmlDocument.LoadXml(oXml);
                    var nodeList = oXmlDocument.SelectNodes(ENTITY_CONVERSION_RULE);
                    if (nodeList != null)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            if (node != null)
                            {
                                var rule = new EntityConversion();
                                if (rule.SetXml(node.OuterXml))
                                {
                                    // Add throws on a repeated rule id, which ends the whole load
                                    // through the catch below.
                                    _entityConversionRules.Add(rule.Id, rule);
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                }

                // Relation rules are still read after entity-rule failures, as long as no
                // exception was thrown.
                if (_db.DBCommon.GetEntityConversionRelationRules(out conversionRulesXml))
                {
                    var oXmlDocument = new XmlDocument();
                    oXmlDocument.LoadXml(conversionRulesXml);
                    var nodeList = oXmlDocument.SelectNodes(ENTITY_CONVERSION_RELATION_RULE);
                    if (nodeList != null)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            if (node != null)
                            {
                                var related = new EntityConversionRelated();
                                if (related.SetXml(node.OuterXml))
                                {
                                    _entityConversionRelatedRules.Add(related.Id, related);
                                }
                                else
                                {
                                    bRet = false;
                                }
                            }
                            else
                            {
                                bRet = false;
                            }
                        }
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else
                {
                    bRet = false;
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed here; callers see only the false result and the partly
                // filled cache.
                bRet = false;
            }

            return bRet;
        }
    }
}
