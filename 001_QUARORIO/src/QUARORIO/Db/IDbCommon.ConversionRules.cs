namespace QUARORIO.Db
{
    public partial interface IDbCommon
    {
        /// <summary>
        /// The entity conversion rules as &lt;EntityConversionRules&gt;&lt;EntityConversionRule&gt;...
        /// </summary>
        bool GetEntityConversionRules(out string xml);

        /// <summary>
        /// The related-entity conversion rules as
        /// &lt;EntityConversionRelationRules&gt;&lt;EntityConversionRelationRule&gt;...
        /// </summary>
        bool GetEntityConversionRelationRules(out string xml);
    }
}
