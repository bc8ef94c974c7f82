/*
 * Turns a server's JSON array of output conditions into this list type, using the shared
 * data-contract reader.
 */
using System.Collections.Generic;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// The output conditions an OpenColor server lists.
    /// </summary>
    public class OpenColorOutputConditionCollection : List<OpenColorOutputCondition>
    {
        public static OpenColorOutputConditionCollection Create(string json)
        {
            OpenColorOutputConditionCollection conditions = new OpenColorOutputConditionCollection();
            // Read returns a plain List, so its items are copied into the derived collection.
            conditions.AddRange(OpenColorProject.Read<List<OpenColorOutputCondition>>(json));
            return conditions;
        }
    }
}
