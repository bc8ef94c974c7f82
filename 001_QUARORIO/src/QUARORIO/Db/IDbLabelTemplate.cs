using System;

namespace QUARORIO.Db
{
    /// <summary>
    /// The label templates.
    /// </summary>
    public interface IDbLabelTemplate
    {
        /// <summary>
        /// The template of that ID, or null.
        /// </summary>
        LabelTemplate GetSingleLabelTemplate(Guid id);

        /// <summary>
        /// Inserts the template, or updates the one of its ID.
        /// </summary>
        bool Set(LabelTemplate template);
    }
}
