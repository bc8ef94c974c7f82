/*
 * Turns a server's JSON array of projects into this list type. The plain list the reader returns
 * is copied in, since it is not this subclass.
 */
using System.Collections.Generic;

namespace QUARORIO.CP.Dialogs
{
    /// <summary>
    /// The projects an OpenColor server lists.
    /// </summary>
    public class OpenColorProjectCollection : List<OpenColorProject>
    {
        public static OpenColorProjectCollection Create(string json)
        {
            OpenColorProjectCollection projects = new OpenColorProjectCollection();
            projects.AddRange(OpenColorProject.Read<List<OpenColorProject>>(json));
            return projects;
        }
    }
}
