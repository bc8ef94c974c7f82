using QUARORIO.CPTypes.Interfaces.ConversionRules;
using QUARORIO.CPTypes.JobTemplate;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// The pools of a running server, by the names the code reads them under.
    /// </summary>
    public interface ISystemPools
    {
        IInfoTablePool InfoTablePool { get; }

        IUnitPool Units { get; }

        IPaperPool PaperPool { get; }

        IPrinterPool PrinterPool { get; }

        IJobTemplatePool JobTemplatePool { get; }

        IRuleSetTemplatePool RuleSetTemplatePool { get; }

        IEntityConversionPool EntityConversionPool { get; }

        ICaliContainerPool CaliContainers { get; }

        IStandardPool StdPool { get; }

        ISpotColorPool SpotColorPool { get; }

        IPrinterTypePool PrinterTypePool { get; }

        IRemoteSitePool RemoteSitePool { get; }
    }
}
