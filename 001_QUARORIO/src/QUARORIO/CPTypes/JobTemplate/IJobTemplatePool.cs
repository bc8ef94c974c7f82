/*
 * Lets callers read a job template's parameters and job-element defaults by template Guid, and
 * write one kind of default at a time through the Set methods, each of which returns a bool. Some
 * Set methods take the ICPSystem together with the object whose values they store; others take
 * plain values or XML.
 */
using System;
using System.Collections.Generic;
using QUARORIO.Caching.Interfaces;
using QUARORIO.CPTypes.Image;
using QUARORIO.CPTypes.System;

namespace QUARORIO.CPTypes.JobTemplate
{
    /// <summary>
    /// The job templates: their parameters and job-element defaults as XML, and the user's
    /// defaults saved into the default job template.
    /// </summary>
    public interface IJobTemplatePool
    {
        string GetJobTemplateParams(Guid jobTemplateID);

        string GetJobElementDefaults(Guid jobTemplateID);

        /// <summary>
        /// Read side of SetScreensetComboboxDefaultSelection; the selection goes in and comes out
        /// as a plain string.
        /// </summary>
        string GetScreensetComboboxDefaultSelection();

        /// <summary>
        /// Reloads the templates from their files.
        /// </summary>
        void UpdateTemplatePool();

        bool SetJobLabelDefaults(ICPSystem cpSystem, ILabel jobDefaultLabel);

        bool SetImageLabelDefaults(ICPSystem cpSystem, ILabel imageDefaultLabel);

        bool SetJobMarksDefaults(ICPSystem cpSystem, IFrame jobDefaultFrame);

        bool SetJobStripDefaults(ICPSystem cpSystem, List<IJobStrip> strips);

        bool SetImageStripDefaults(ICPSystem cpSystem, List<IStrip> strips);

        bool SetJobPriorityAndCopies(int priority, int copies);

        bool SetJobCleanupParams(ICPSystem cpSystem, IImage img);

        bool SetSharpnessDefaults(ICPSystem cpSystem, IImage img);

        bool SetPaperTintSimulationDefault(bool paperTintSimulation);

        bool SetGaplessPaperTintDefault(bool gaplessPaperTintSimulation);

        bool SetPrinterTypeRipProperties(ICPSystem cpSystem, IImage img, Guid printer);

        bool SetScreensetComboboxDefaultSelection(string defaultSelection);

        /// <summary>
        /// The spot-set items arrive already as XML, together with a calibration container ID and a
        /// paper type ID.
        /// </summary>
        bool SetJobSpotColorPriorityDefaults(string spotSetItemsXml, Guid calibrationContainerID, Guid paperTypeID);

        bool SetJobImageChannelPrintOrderDefaults(ChannelOrder.Method channelOrderingMethod);
    }
}
