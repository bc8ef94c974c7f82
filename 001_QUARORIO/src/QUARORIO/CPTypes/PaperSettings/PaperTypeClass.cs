using System;
using System.Collections.Generic;

namespace QUARORIO.CPTypes.PaperSettings
{
    /// <summary>
    /// A paper (media) type: its names, who made it, its activation state and the sizes it comes
    /// in. The shown name is the new name the user gave it, or else its original name.
    /// </summary>
    public class PaperTypeClass : IEntity
    {
        /// <summary>
        /// Creator of the paper types that ship with the product.
        /// </summary>
        public static readonly Guid QuarorioCreatorID = new Guid("bdea1e6e-10ca-4e1f-aa27-76d90a6c9a6b");

        /// <summary>
        /// Creator of the paper types the product builds from its own parts.
        /// </summary>
        public static readonly Guid AssemblyCreatorID = new Guid("e74c0b7e-c6a3-4ba3-8252-58db7ed5260d");

        /// <summary>
        /// A new type is activated at once, so that it can be used without a restart.
        /// </summary>
        public PaperTypeClass()
        {
            OrgPaperName = string.Empty;
            NewPaperName = string.Empty;
            ActivationStatus = ActivationStatus.Activated;
            Aliases = new List<string>();
            Sizes = new Dictionary<Guid, PaperSizeSettings>();
        }

        public Guid ID { get; set; }

        public Guid Creator { get; set; }

        public string OrgPaperName { get; set; }

        public string NewPaperName { get; set; }

        public string Name
        {
            get { return string.IsNullOrEmpty(NewPaperName) ? OrgPaperName : NewPaperName; }
        }

        public ActivationStatus ActivationStatus { get; set; }

        public List<string> Aliases { get; set; }

        public Dictionary<Guid, PaperSizeSettings> Sizes { get; set; }

        public bool ReadOnly { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// The version of the package the type was installed from; empty when made here.
        /// </summary>
        public string InstallationVersion { get; set; }

        public string AccountName { get; set; }
    }
}
