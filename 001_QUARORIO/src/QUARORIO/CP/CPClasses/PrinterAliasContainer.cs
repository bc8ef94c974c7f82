using System;
using System.Collections.Generic;

namespace QUARORIO.CP.CPClasses
{
    /// <summary>
    /// A printer type with the model names its printers announce on the network (the entries of
    /// PrinterTypeAliases.xml).
    /// </summary>
    public class PrinterAliasContainer
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public List<string> Aliases { get; set; }
    }
}
