/*
 * Keeps an in-memory map from job template ID to job template XML, loaded from the files named by
 * the DefaultJobTemplates and CalibrationJobTemplates config entries. Callers can read a
 * template's JobTemplateParams or JobElementDefaults node and change the defaults stored in the
 * default-jobs file. The setters take the writer lock and start from a cached copy of the default
 * template's node, filling that cache from the map on first use. They edit it as an XmlDocument
 * and hand it to SetJobElementDefaults or SetJobTemplateDefaults, which write it into the file and
 * refresh the cache when it is already filled. UpdateTemplatePool clears the map and both caches
 * and reloads them; the constructor runs it, so the pool is filled before any getter is called.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

using QUARORIO.BasicTypes.Types;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Helpers;
using QUARORIO.CPTypes.Image;
using QUARORIO.CPTypes.JobTemplate;
using QUARORIO.CPTypes.System;
using QUARORIO.Caching.Interfaces;
using QUARORIO.Tools.XML;
using QUARORIO.Util.Interfaces;

#endregion Using

namespace QUARORIO.CP.JobTemplate
{
    /// <summary>
    /// JobTemplate Pool implementation.
    /// </summary>
    public class JobTemplatePool: IJobTemplatePool
    {
        #region Member Variables

        /// <summary>
        /// Milliseconds to wait for either lock. AcquireReaderLock and AcquireWriterLock throw
        /// ApplicationException when this runs out, and the public methods that lock catch and log
        /// it.
        /// </summary>
        private const int _lockTimeOut = 60000;
        /// <summary>
        /// Guards the template map, both cached default strings and the file writes. Getters take
        /// the reader lock; setters and UpdateTemplatePool take the exclusive writer lock. Each
        /// method that acquires a lock releases it with ReleaseLock in its finally block.
        /// </summary>
        private ReaderWriterLock _rwLock = new ReaderWriterLock();
        /// <summary>
        /// Maps a job template ID to a job template XML str.
        /// </summary> 
        private SortedList<Guid, string> _jobTemplateXmlIDMap = new SortedList<Guid, string>();
        /// <summary>
        /// Passed to ReplaceAbsolutePathWithRelativePath by the two label setters.
        /// </summary>
        private ICPDatabase _systemDB;
        /// <summary>
        /// Source of the DefaultJobTemplates and CalibrationJobTemplates config values. They are
        /// read both when loading and on every save, so a changed setting takes effect on the next
        /// write.
        /// </summary>
        private ICPSystemDefaults _cpSystemDefaults;

        /// <summary>
        /// Turns config paths into absolute file paths and label image paths into relative ones.
        /// </summary>
        private readonly IPathTranslate _pathTranslate;

        /// <summary>
        /// Cached JobTemplateParams XML of the default job template. Empty means not loaded yet;
        /// the setters then fill it from the map before editing.
        /// </summary>
        private string _curJobDefaultParams = string.Empty;
        /// <summary>
        /// Cached JobElementDefaults XML of the default job template. Empty means not loaded yet;
        /// the setters then fill it from the map before editing.
        /// </summary>
        private string _curJobElementDefaults = string.Empty;
        /// <summary>
        /// Cap on SpotColorSetPriority entries for SetJobSpotColorPriorityDefaults. When its scan
        /// reaches index 19, that entry is removed before the new one is prepended, so a list of 20
        /// stays at 20 when a new set is added.
        /// </summary>
        private int MAXIMUM_NUMBER_OF_SAVED_DEFAULT_SPOT_COLOR_SETS = 20;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Stores the collaborators and loads the pool at once. A failure during that load is
        /// logged by UpdateTemplatePool rather than thrown, leaving whatever templates had been
        /// read up to that point.
        /// </summary>
        public JobTemplatePool(ICPDatabase systemDB, ICPSystemDefaults cpSystemDefaults, IPathTranslate pathTranslate)
        {
            _systemDB = systemDB;
            _cpSystemDefaults = cpSystemDefaults;
            _pathTranslate = pathTranslate;

            // initialise pool
            UpdateTemplatePool();
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the JobTemplateParams node of the given template as outer XML. It returns an
        /// empty string when the ID is not in the map or the node is missing. It reads the map, not
        /// the cache, so edits saved by the setters are only seen here after UpdateTemplatePool
        /// reloads the files.
        /// </summary>
        public string GetJobTemplateParams(Guid jobTemplateID)
        {
            string xmlStr = string.Empty;

            try
            {
                if (GetReadAccess())
                {
                    xmlStr = GetJobDefaultsNodeIntern(jobTemplateID, "JobTemplateParams");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "GetJobTemplateParams", "GetJobTemplateParams error: " + ex.Message);
                // A failure also discards the cached params, so the next setter rebuilds them from
                // the map.
                _curJobDefaultParams = string.Empty;
            }
            finally
            {
                // Releases the reader lock on every path out of the try, including the error path.
                _rwLock.ReleaseLock();
            }

            return xmlStr;
        }

        /// <summary>
        /// Same as GetJobTemplateParams but for the JobElementDefaults node. On failure it clears
        /// the element-defaults cache instead of the params cache.
        /// </summary>
        public string GetJobElementDefaults(Guid jobTemplateID)
        {
            string xmlStr = string.Empty;

            try
            {
                if (GetReadAccess())
                {
                    xmlStr = GetJobDefaultsNodeIntern(jobTemplateID, "JobElementDefaults");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "GetJobElementDefaults", "GetJobElementDefaults error: " + ex.Message);
                _curJobElementDefaults = string.Empty;
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return xmlStr;
        }

        /// <summary>
        /// Returns the text of JobScreensetDefaultSelectionParams from the default template's
        /// params, or an empty string if that node is absent. It fills the params cache on first
        /// use. The cached or mapped string must be non-empty XML, because LoadXml rejects an empty
        /// string.
        /// </summary>
        public string GetScreensetComboboxDefaultSelection()
        {
            string defaultSelection = string.Empty;

            string xmlStr = _curJobDefaultParams;
            if (string.IsNullOrEmpty(xmlStr))
            {
                xmlStr = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                _curJobDefaultParams = xmlStr;
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlStr);

            XmlNode selectionNode = XmlTool.GetXmlNode(doc.DocumentElement, "JobScreensetDefaultSelectionParams");
            if (selectionNode != null)
            {
                defaultSelection = selectionNode.InnerText;
            }

            return defaultSelection;
        }

        /// <summary>
        /// Rebuilds the pool under the writer lock by clearing both caches and the map, then
        /// loading the default templates file followed by the calibration templates file.
        /// LoadJobTemplates keeps the first entry for an ID, so a template present in both files
        /// comes from the default file. A missing config entry or a failed path translation just
        /// skips that file.
        /// </summary>
        public void UpdateTemplatePool()
        {
            try
            {
                if (GetWriteAccess())
                {   // clear current defaults
                    // Clearing the caches forces the next setter to re-read its node from the
                    // freshly loaded map.
                    _curJobDefaultParams = string.Empty;
                    _curJobElementDefaults = string.Empty;
                    _jobTemplateXmlIDMap.Clear();

                    // read new default information
                    string filePathName = string.Empty;
                    object appConfigValue = null;
                    PathType pathType = PathType.FileSystem;

                    // read default job template file
                    if (_cpSystemDefaults.GetAppConfigObject("DefaultJobTemplates", out appConfigValue))
                    {
                        // filePathName and pathType are passed by ref and reused for the
                        // calibration file, so the second translation call starts with the values
                        // left by the first.
                        if (_pathTranslate.TranslateToAbsolutePath((string)appConfigValue, ref filePathName, ref pathType))
                        {   // read job templates
                            LoadJobTemplates(filePathName);
                        }
                    }

                    if (_cpSystemDefaults.GetAppConfigObject("CalibrationJobTemplates", out appConfigValue))
                    {
                        if (_pathTranslate.TranslateToAbsolutePath((string)appConfigValue, ref filePathName, ref pathType))
                        {   // read job templates
                            LoadJobTemplates(filePathName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType(), "UpdateTemplatePool", "UpdateTemplatePool error: " + ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }
        }

        /// <summary>
        /// Stores the job-level default label. The cached element defaults first have their label
        /// image paths made relative. With a label, the Job|Label node gets the label's inner XML,
        /// with its paths also made relative. With a null label, that node's ID becomes Guid.Empty
        /// and its LabelElements is emptied. The result is saved through SetJobElementDefaults, and
        /// cpSystem is only used when a label is given.
        /// </summary>
        public bool SetJobLabelDefaults(ICPSystem cpSystem, ILabel jobDefaultLabel)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess())
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument jobElementDefaultsDoc = new XmlDocument();
                    jobElementDefaultsDoc.LoadXml(jobElementDefaults);

                    // Both the image label and the job label sections are converted, so any
                    // absolute ImagePathName already in the cached defaults is written back in
                    // relative form.
                    ReplaceAbsolutePathWithRelativePath(jobElementDefaultsDoc,
                                                        "/JobElementDefaults/Label/LabelElements/LabelElement/ImagePathName",
                                                        _systemDB);

                    ReplaceAbsolutePathWithRelativePath(jobElementDefaultsDoc,
                                                        "/JobElementDefaults/Job/Label/LabelElements/LabelElement/ImagePathName",
                                                        _systemDB);

                    // If XmlTool finds no node for Job|Label, the following InnerXml or
                    // SelectSingleNode call throws; the catch logs it and the method returns
                    // false.
                    XmlNode node = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Job|Label");
                    if (jobDefaultLabel != null)
                    {
                        string xmlStr = cpSystem.JobAccessor.GetXmlFromLabel(jobDefaultLabel);
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(xmlStr);

                        ReplaceAbsolutePathWithRelativePath(doc,
                                                            "/Label/LabelElements/LabelElement/ImagePathName",
                                                            _systemDB);

                        // Only the inner XML is copied, so the Label element in the defaults keeps
                        // its own name and attributes while its content is replaced wholesale.
                        node.InnerXml = doc.DocumentElement.InnerXml;
                    }
                    else
                    {
                        // With no label, the existing node is kept but reset. Either child may be
                        // absent, and an absent child is simply left alone.
                        XmlNode nd = node.SelectSingleNode("ID");
                        XmlNode ndLabelElements = node.SelectSingleNode("LabelElements");
                        if (nd != null)
                        {
                            nd.InnerText = Guid.Empty.ToString();
                        }

                        if (ndLabelElements != null)
                        {
                            ndLabelElements.InnerXml = string.Empty;
                        }
                    }

                    result = SetJobElementDefaults(jobElementDefaultsDoc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobLabelDefaults", "SetJobLabelDefaults error: " + ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Like SetJobLabelDefaults, but it writes the image-level Label node. A null label skips
        /// the whole write and returns false. The label's XML replaces the node's content after its
        /// image paths are turned relative.
        /// </summary>
        public bool SetImageLabelDefaults(ICPSystem cpSystem, ILabel imageDefaultLabel)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess() && imageDefaultLabel != null)
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument jobElementDefaultsDoc = new XmlDocument();
                    jobElementDefaultsDoc.LoadXml(jobElementDefaults);

                    ReplaceAbsolutePathWithRelativePath(jobElementDefaultsDoc,
                                                        "/JobElementDefaults/Label/LabelElements/LabelElement/ImagePathName",
                                                        _systemDB);

                    ReplaceAbsolutePathWithRelativePath(jobElementDefaultsDoc,
                                                        "/JobElementDefaults/Job/Label/LabelElements/LabelElement/ImagePathName",
                                                        _systemDB);

                    XmlNode node = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Label");
                    string xmlStr = cpSystem.JobAccessor.GetXmlFromLabel(imageDefaultLabel);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    ReplaceAbsolutePathWithRelativePath(doc,
                                                        "/Label/LabelElements/LabelElement/ImagePathName",
                                                        _systemDB);

                    node.InnerXml = doc.DocumentElement.InnerXml;

                    result = SetJobElementDefaults(jobElementDefaultsDoc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetImageLabelDefaults", "SetImageLabelDefaults error: " + ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Copies the frame's mark settings into the element defaults. The inner XML of
        /// MarkDescription, PaperTint, BruttoMark, NettoMark and MiddleMark from the frame's XML
        /// replaces that of the nodes at the matching Marker paths. A null frame returns false. If
        /// any of the ten lookups comes back null, the InnerXml access throws, and the catch turns
        /// that into false with nothing saved.
        /// </summary>
        public bool SetJobMarksDefaults(ICPSystem cpSystem, IFrame jobDefaultFrame)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess() && jobDefaultFrame != null)
                {
                    string xmlStr = cpSystem.JobAccessor.GetXmlFromFrame(jobDefaultFrame);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument jobElementDefaultsDoc = new XmlDocument();
                    jobElementDefaultsDoc.LoadXml(jobElementDefaults);

                    // MarkDescription is addressed directly under Marker, whereas the four mark
                    // nodes below are addressed under Marker|Marks.
                    XmlNode jobMarks = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Marker|MarkDescription");
                    XmlNode markNode = XmlTool.GetXmlNode(doc.DocumentElement, "MarkDescription");
                    jobMarks.InnerXml = markNode.InnerXml;

                    XmlNode paperTintNode = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Marker|Marks|PaperTint");
                    XmlNode paperTintMarkNode = XmlTool.GetXmlNode(doc.DocumentElement, "PaperTint");
                    paperTintNode.InnerXml = paperTintMarkNode.InnerXml;

                    XmlNode brutoNode = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Marker|Marks|BruttoMark");
                    XmlNode brutoMarkNode = XmlTool.GetXmlNode(doc.DocumentElement, "BruttoMark");
                    brutoNode.InnerXml = brutoMarkNode.InnerXml;

                    XmlNode nettoNode = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Marker|Marks|NettoMark");
                    XmlNode nettoMarkNode = XmlTool.GetXmlNode(doc.DocumentElement, "NettoMark");
                    nettoNode.InnerXml = nettoMarkNode.InnerXml;

                    XmlNode middleNode = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Marker|Marks|MiddleMark");
                    XmlNode middleMarkNode = XmlTool.GetXmlNode(doc.DocumentElement, "MiddleMark");
                    middleNode.InnerXml = middleMarkNode.InnerXml;

                    result = SetJobElementDefaults(jobElementDefaultsDoc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobMarksDefaults", "SetJobMarksDefaults error: " + ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Writes the job strip list into the consecutive JobStrip nodes found for Job|JobStrip.
        /// Each strip that is not one-bit fills one node with its name, position, device,
        /// processing type and default type, and enables it. Nodes left over are disabled, and an
        /// empty list disables every JobStrip node. Any failed AddOrReplaceNode returns false
        /// without saving.
        /// </summary>
        public bool SetJobStripDefaults(ICPSystem cpSystem, List<IJobStrip> strips)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess())
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument jobElementDefaultsDoc = new XmlDocument();
                    jobElementDefaultsDoc.LoadXml(jobElementDefaults);

                    XmlNode node = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Job|JobStrip");

                    // Special case swap strips if header order looks like this
                    // 20-20_Waterline, 20-1_Image
                    // 20-(20-1)_Image
                    // 20
                    int lastRelevantStrip = 0;
                    int currStrip = 0;
                    int countStrip = 0;
                    // Two strips with a full-width mono strip first are reversed in place, which
                    // also reorders the caller's list. For example, [A, B] with A FullWidthMono
                    // writes B to the first node and A to the second.
                    if (strips.Count == 2 && strips[0].TypeOfStripProcessing == StripProcessingType.FullWidthMono)
                    {
                        strips.Reverse();
                    }
                    else if (strips.Count == 1 && strips[0].TypeOfStripProcessing == StripProcessingType.FullWidthMono)
                    {
                        // A single full-width mono strip is shifted down one node. With
                        // lastRelevantStrip set to 1, the first JobStrip node (countStrip 0) is
                        // disabled and the strip goes into the second.
                        lastRelevantStrip = 1;
                    }
                    else if (strips.Count == 0)
                    {
                        // With no strips, every consecutive JobStrip node is disabled and the
                        // result is saved at once. The walk stops at the first sibling with
                        // another name.
                        while (node != null && node.Name == "JobStrip")
                        {
                            if (!AddOrReplaceNode(jobElementDefaultsDoc, node, "Enable", false.ToString().ToLower(), true))
                            {
                                return false;
                            }

                            node = node.NextSibling;
                        }

                        return SetJobElementDefaults(jobElementDefaultsDoc);
                    }

                    while (node != null && node.Name == "JobStrip")
                    {
                        // A node is written only once countStrip has reached lastRelevantStrip and
                        // strips remain; otherwise it is disabled. Example with three nodes and
                        // strips [S0, S1]: node 0 gets S0, node 1 gets S1, and node 2 is disabled.
                        if (lastRelevantStrip <= countStrip && currStrip < strips.Count)
                        {
                            // A one-bit strip is consumed without writing. The node it would have
                            // used keeps its current content and is not disabled, and the next
                            // strip goes to the next node.
                            if (strips[currStrip].IsOneBit)
                            {
                                // skip unused strips
                                ++currStrip;
                            }
                            else
                            {
                                // The && chain stops at the first failed write and returns false
                                // before saving. The partly edited document is discarded.
                                if (!(AddOrReplaceNode(jobElementDefaultsDoc, node, "Name", strips[currStrip].Name, true) &&
                                      AddOrReplaceNode(jobElementDefaultsDoc, node, "Enable", true.ToString().ToLower(), true) &&
                                      AddOrReplaceNode(jobElementDefaultsDoc, node, "Position", strips[currStrip].Position.ToString(), true) &&
                                      AddOrReplaceNode(jobElementDefaultsDoc, node, "MeasurementDevice", strips[currStrip].MeasurementDevice.ToString(), true) &&
                                      AddOrReplaceNode(jobElementDefaultsDoc, node, "TypeOfStripProcessing", strips[currStrip].TypeOfStripProcessing.ToString(), true) &&
                                      AddOrReplaceNode(jobElementDefaultsDoc, node, "StripDefaultType", strips[currStrip].StripDefaultType.ToString(), true)))
                                {
                                    return false;
                                }
                                ++currStrip;
                            }
                        }
                        else
                        {
                            if (!AddOrReplaceNode(jobElementDefaultsDoc, node, "Enable", false.ToString().ToLower(), true))
                            {
                                return false;
                            }
                        }

                        node = node.NextSibling;
                        ++countStrip;
                    }

                    // This line is reached when the list had more strips than JobStrip nodes. The
                    // extra strips are dropped, only this trace line records it, and the save
                    // still goes ahead.
                    Trace.WriteLineIf(currStrip < strips.Count, "Internal Error: SetJobStripDefaults - more job strips than job template XML supports");

                    result = SetJobElementDefaults(jobElementDefaultsDoc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobStripDefaults", "SetJobStripDefaults error: " + ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Image-level counterpart of SetJobStripDefaults over consecutive Strip nodes: strip i
        /// goes to node i. Enable is taken from the strip instead of being forced to true. There is
        /// no reordering and no disabling of leftover nodes. An empty list returns false, and
        /// one-bit strips leave their node unchanged.
        /// </summary>
        public bool SetImageStripDefaults(ICPSystem cpSystem, List<IStrip> strips)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess() && strips.Count > 0)
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument jobElementDefaultsDoc = new XmlDocument();
                    jobElementDefaultsDoc.LoadXml(jobElementDefaults);

                    XmlNode node = XmlTool.GetXmlNode(jobElementDefaultsDoc.DocumentElement, "Strip");

                    int countStrip = 0;
                    // The walk ends at whichever runs out first, the Strip siblings or the strips,
                    // so nodes past the last strip keep their old values.
                    while (node != null && node.Name == "Strip" && countStrip < strips.Count)
                    {
                        // skip unused strips
                        if (!strips[countStrip].IsOneBit)
                        {
                            if (!(AddOrReplaceNode(jobElementDefaultsDoc, node, "Name", strips[countStrip].Name, true) &&
                                  AddOrReplaceNode(jobElementDefaultsDoc, node, "Enable", strips[countStrip].Enable.ToString().ToLower(), true) &&
                                  AddOrReplaceNode(jobElementDefaultsDoc, node, "Position", strips[countStrip].Position.ToString(), true) &&
                                  AddOrReplaceNode(jobElementDefaultsDoc, node, "MeasurementDevice", strips[countStrip].MeasurementDevice.ToString(), true) &&
                                  AddOrReplaceNode(jobElementDefaultsDoc, node, "StripDefaultType", strips[countStrip].StripDefaultType.ToString(), true)))
                            {
                                return false;
                            }
                        }

                        node = node.NextSibling;
                        ++countStrip;
                    }

                    // countStrip below strips.Count means the Strip siblings ran out first. The
                    // message text is shared with SetJobStripDefaults.
                    Trace.WriteLineIf(countStrip < strips.Count, "Internal Error: SetJobStripDefaults - more job strips than job template XML supports");

                    result = SetJobElementDefaults(jobElementDefaultsDoc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetImageStripDefaults", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Writes Priority and Copies as text children of the params root, replacing existing ones
        /// or appending them, and saves via SetJobTemplateDefaults. The values go in as their
        /// ToString form; for example, priority 3 and copies 2 become
        /// &lt;Priority&gt;3&lt;/Priority&gt; and &lt;Copies&gt;2&lt;/Copies&gt;.
        /// </summary>
        public bool SetJobPriorityAndCopies(int priority, int copies)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = _curJobDefaultParams;
                    if (string.IsNullOrEmpty(xmlStr))
                    {
                        xmlStr = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                        _curJobDefaultParams = xmlStr;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "Priority", priority.ToString(), true))
                    {
                        return false;
                    }

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "Copies", copies.ToString(), true))
                    {
                        return false;
                    }

                    result = SetJobTemplateDefaults(doc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobPriorityAndCopies", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Serializes the image's cleanup and backup parameters and puts the resulting element
        /// under the params root. It replaces an existing CleanupBackupParams child, or appends the
        /// element when none exists. Only a child literally named CleanupBackupParams is replaced,
        /// so the serializer's root element name decides whether later calls replace or add.
        /// </summary>
        public bool SetJobCleanupParams(ICPSystem cpSystem, IImage img)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = GenericXmlTypeClassSerializer.SaveXmlToString(img.ImageFileCleanupBackupParams);

                    string jobDefaultParams = _curJobDefaultParams;
                    if (string.IsNullOrEmpty(jobDefaultParams))
                    {
                        jobDefaultParams = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                        _curJobDefaultParams = jobDefaultParams;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(jobDefaultParams);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "CleanupBackupParams", xmlStr, false))
                    {
                        return false;
                    }

                    result = SetJobTemplateDefaults(doc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobCleanupParams", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Same pattern as SetJobCleanupParams, applied to the image's sharpening parameters. They
        /// are stored under the element-defaults root and matched by the name Sharpening.
        /// </summary>
        public bool SetSharpnessDefaults(ICPSystem cpSystem, IImage img)
        {
            bool result = false;

            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = GenericXmlTypeClassSerializer.SaveXmlToString(img.SharpeningParameters);
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(jobElementDefaults);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "Sharpening", xmlStr, false))
                    {
                        return false;
                    }

                    result = SetJobElementDefaults(doc);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetSharpnessDefaults", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Stores the flag as lower-case text, so true is written as "true" and false as "false".
        /// result starts true but is set to false when the lock is not held or an exception occurs.
        /// </summary>
        public bool SetPaperTintSimulationDefault(bool paperTintSimulation)
        {
            bool result = true;

            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = _curJobDefaultParams;
                    if (string.IsNullOrEmpty(xmlStr))
                    {
                        xmlStr = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                        _curJobDefaultParams = xmlStr;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "PaperTintSimulation", paperTintSimulation.ToString().ToLower(), true))
                    {
                        return false;
                    }

                    result = SetJobTemplateDefaults(doc);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetPaperTintSimulationDefault", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Same as SetPaperTintSimulationDefault, but for the GaplessPaperTintSimulation node.
        /// </summary>
        public bool SetGaplessPaperTintDefault(bool gaplessPaperTintSimulation)
        {
            bool result = true;
            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = _curJobDefaultParams;
                    if (string.IsNullOrEmpty(xmlStr))
                    {
                        xmlStr = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                        _curJobDefaultParams = xmlStr;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "GaplessPaperTintSimulation", gaplessPaperTintSimulation.ToString().ToLower(), true))
                    {
                        return false;
                    }

                    result = SetJobTemplateDefaults(doc);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetGaplessPaperTintDefault", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Records the image's RIP resolution and antialiasing settings per printer type. An image
        /// that ImageTool does not accept as a RIP candidate leaves the defaults untouched and the
        /// method returns true. Otherwise the printer's type is looked up, and an empty type ID or
        /// a null image returns false. Under the writer lock, a RipResParams entry under Job with a
        /// matching PrinterType is updated in place. If none matches, a new serialized entry is
        /// appended to Job.
        /// </summary>
        public bool SetPrinterTypeRipProperties(ICPSystem cpSystem, IImage img, Guid printer)
        {
            bool result = true;
            try
            {
                if (ImageTool.IsRipCandidate(img))
                {
                    Guid printerTypeID = cpSystem.SystemPools.PrinterPool.GetPrinterTypeID(printer);

                    if (printerTypeID != Guid.Empty && img != null)
                    {
                        if (GetWriteAccess())
                        {
                            string jobElementDefaults = _curJobElementDefaults;
                            if (string.IsNullOrEmpty(jobElementDefaults))
                            {
                                jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                                _curJobElementDefaults = jobElementDefaults;
                            }

                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(jobElementDefaults);

                            XmlNode jobNode = XmlTool.GetXmlNode(doc.DocumentElement, "Job");
                            // Without a Job node nothing is written and the method returns false.
                            // The finally block still releases the writer lock.
                            if (jobNode == null)
                            {
                                return false;
                            }
                            XmlNode ripResParamListNode = XmlTool.GetXmlNode(jobNode, "RipResParams");
                            bool isEmpty = true;
                            // The scan covers only consecutive siblings named RipResParams,
                            // starting at the first one found. A PrinterType text that is not a
                            // valid GUID throws in the Guid constructor and ends the call with
                            // false.
                            while ((ripResParamListNode != null) && (ripResParamListNode.Name == "RipResParams"))
                            {
                                string ripResParamGuid = XmlTool.ReadXmlNode(ripResParamListNode, "PrinterType");

                                Guid previousPrinterType = new Guid(ripResParamGuid);

                                if (previousPrinterType == printerTypeID)
                                {
                                    isEmpty = false;
                                    // PrinterType is rewritten with the value it already had, so
                                    // only the five RIP values actually change.
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "PrinterType", previousPrinterType.ToString(), true))
                                    {
                                        return false;
                                    }
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "Resolution", img.RipProperties.Resolution.ToString(), true))
                                    {
                                        return false;
                                    }
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "ResolutionUnit", img.RipProperties.ResoulutionUnit.ToString(), true))
                                    {
                                        return false;
                                    }
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "Antialiasing", img.RipProperties.Antialiasing.ToString().ToLower(), true))
                                    {
                                        return false;
                                    }
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "AntialiasingFilter", img.RipProperties.AntialiasingFilter.ToString(), true))
                                    {
                                        return false;
                                    }
                                    if (!AddOrReplaceNode(doc, ripResParamListNode, "AntialiasingQuality", img.RipProperties.AntialiasingQuality.ToString(), true))
                                    {
                                        return false;
                                    }
                                    // Only the first matching entry is updated.
                                    break;

                                }
                                ripResParamListNode = ripResParamListNode.NextSibling;
                            }
                            if (isEmpty)
                            {
                                // Builds the entry from the printer type and the image's current
                                // RIP properties. An empty serialization result returns false.
                                string ripResParamString = GenericXmlTypeClassSerializer.SaveXmlToStringWithoutBody(new RipResParams(printerTypeID, img.RipProperties.Resolution, img.RipProperties.ResoulutionUnit, img.RipProperties.Antialiasing, img.RipProperties.AntialiasingFilter, img.RipProperties.AntialiasingQuality));
                                if (string.IsNullOrEmpty(ripResParamString))
                                {
                                    return false;
                                }

                                // Unless Job has a child named "x", the lookup in AddOrReplaceNode
                                // finds nothing, so the parsed RipResParams element is appended
                                // rather than replacing anything.
                                if (!AddOrReplaceNode(doc, jobNode, "x", ripResParamString, false))
                                {
                                    return false;
                                }
                            }
                            result = SetJobElementDefaults(doc);
                        }
                    }
                    else
                    {
                        result = false;
                    }

                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetPrinterTypeRipProperties", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Stores the given string as the text of JobScreensetDefaultSelectionParams, which
        /// GetScreensetComboboxDefaultSelection reads back. The value is set as escaped text, so
        /// any markup in it is kept literally.
        /// </summary>
        public bool SetScreensetComboboxDefaultSelection(string defaultSelection)
        {
            bool result = true;

            try
            {
                if (GetWriteAccess())
                {
                    string xmlStr = _curJobDefaultParams;
                    if (string.IsNullOrEmpty(xmlStr))
                    {
                        xmlStr = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobTemplateParams");
                        _curJobDefaultParams = xmlStr;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlStr);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "JobScreensetDefaultSelectionParams", defaultSelection, true))
                    {
                        return false;
                    }

                    result = SetJobTemplateDefaults(doc);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "JobScreenSerDefaultSelectionParams", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Keeps a most-recent-first list of spot colour sets under SpotColorSetPriorityDefaults in
        /// the element defaults, keyed by calibration container and paper type. An empty XML
        /// argument returns false before any lock is taken. The new entry is always prepended.
        /// Before that, an existing entry with the same pair is removed, or the entry at index 19
        /// if the scan gets that far.
        /// </summary>
        public bool SetJobSpotColorPriorityDefaults(string spotSetItemsXml, Guid calibrationContainerID, Guid paperTypeID)
        {
            bool result = false;

            if (string.IsNullOrEmpty(spotSetItemsXml))
            {
                return result;
            }

            try
            {
                if (GetWriteAccess())
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(jobElementDefaults);

                    XmlNode node = XmlTool.GetXmlNode(doc.DocumentElement, "SpotColorSetPriorityDefaults");

                    XmlNode thisNode = null;
                    bool spotSetItemsEmpty = false;

                    // A missing list node is created as the last child of the root and fetched
                    // again before use.
                    if (node == null)
                    {
                        doc.DocumentElement.AppendChild(doc.CreateNode(XmlNodeType.Element, "SpotColorSetPriorityDefaults", null));
                        node = XmlTool.GetXmlNode(doc.DocumentElement, "SpotColorSetPriorityDefaults");
                    }

                    if (node.HasChildNodes)
                    {
                        thisNode = node.FirstChild;
                    }
                    else
                    {
                        // An empty list just receives the new entry. spotSetItemsEmpty then skips
                        // both the scan and the later prepend.
                        this.SetSpotColorSetNode(doc, node, thisNode, calibrationContainerID, paperTypeID, spotSetItemsXml);
                        spotSetItemsEmpty = true;
                    }

                    int index = 0;
                    bool isTheHighestPriority = false;
                    // Example with entries [A, B, C] and a new set matching B: the scan stops at
                    // index 1, removes B and prepends the new one, giving [new, A, C]. With 20
                    // entries and no match, index 19 removes the last entry, keeping the count at
                    // 20.
                    while ((!spotSetItemsEmpty) && (thisNode != null) && (thisNode.Name == "SpotColorSetPriority"))
                    {
                        // The IDs are compared as text written by Guid.ToString in
                        // SetSpotColorSetNode. An entry lacking either child throws here, and the
                        // call returns false.
                        var calibContainerBindingIdFromNode = thisNode.SelectSingleNode("CalibrationContainerID").InnerText;
                        var paperTypeIdFromNode = thisNode.SelectSingleNode("PaperTypeID").InnerText;

                        if ((calibrationContainerID.ToString() == calibContainerBindingIdFromNode && paperTypeID.ToString() == paperTypeIdFromNode)
                            || index == MAXIMUM_NUMBER_OF_SAVED_DEFAULT_SPOT_COLOR_SETS - 1)
                        {
                            // the previous calibration with the highest priority is being used again
                            // or the nodes already reached the maximum number of set items. we must get rid of the oldest set item               
                            node.RemoveChild(thisNode);
                            this.SetSpotColorSetNode(doc, node, thisNode, calibrationContainerID, paperTypeID, spotSetItemsXml);
                            isTheHighestPriority = true;
                            break;
                        }

                        thisNode = thisNode.NextSibling;
                        index++;
                    }

                    // Reached when the scan found no match and stopped before index 19, for
                    // example with fewer than 20 entries. The new set is prepended and the list
                    // grows by one.
                    if (!isTheHighestPriority && !spotSetItemsEmpty)
                    {
                        // add new spot set param with the highest priority
                        this.SetSpotColorSetNode(doc, node, thisNode, calibrationContainerID, paperTypeID, spotSetItemsXml);
                    }

                    // Replaces the list element under the root with a parsed copy of its own outer
                    // XML before the document is saved.
                    this.AddOrReplaceNode(doc, doc.DocumentElement, node.Name, node.OuterXml, false);
                    result = SetJobElementDefaults(doc);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "SetJobSpotColorPriorityDefaults", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        /// <summary>
        /// Stores the channel ordering method's enum name as the text of
        /// ImageChannelsPrintOrderMethodDefaults under the element-defaults root. result is false
        /// when the lock is not held or on failure.
        /// </summary>
        public bool SetJobImageChannelPrintOrderDefaults(ChannelOrder.Method channelOrderingMethod)
        {
            bool result = true;
            try
            {
                if (GetWriteAccess())
                {
                    string jobElementDefaults = _curJobElementDefaults;
                    if (string.IsNullOrEmpty(jobElementDefaults))
                    {
                        jobElementDefaults = GetJobDefaultsNodeIntern(JobTemplateIDs.DefaultJobTID, "JobElementDefaults");
                        _curJobElementDefaults = jobElementDefaults;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(jobElementDefaults);

                    if (!AddOrReplaceNode(doc, doc.DocumentElement, "ImageChannelsPrintOrderMethodDefaults",
                                          channelOrderingMethod.ToString(), true))
                    {
                        return false;
                    }

                    result = SetJobElementDefaults(doc);
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Trace.TraceError("{0}: {1}: {2}", GetType().ToString(), "ImageChannelsPrintOrderMethodDefaults", ex.Message);
            }
            finally
            {
                _rwLock.ReleaseLock();
            }

            return result;
        }

        #region Helper Methods

        /// <summary>
        /// Blocks up to _lockTimeOut for the exclusive writer lock. A timeout throws rather than
        /// returning, so the return value reports IsWriterLockHeld after a successful acquire.
        /// </summary>
        private bool GetWriteAccess()
        {
            _rwLock.AcquireWriterLock(_lockTimeOut);
            return _rwLock.IsWriterLockHeld;
        }

        /// <summary>
        /// Reader counterpart of GetWriteAccess. Several readers may hold the lock together, but
        /// not while a writer holds it.
        /// </summary>
        private bool GetReadAccess()
        {
            _rwLock.AcquireReaderLock(_lockTimeOut);
            return _rwLock.IsReaderLockHeld;
        }

        /// <summary>
        /// Adds each JobTemplate element of the file to the map, keyed by its ID child parsed as a
        /// GUID. The first element for an ID is kept and later duplicates are ignored. A missing
        /// file adds nothing. Every sibling after the first JobTemplate is read the same way, so a
        /// sibling without a valid ID child throws and stops the load, leaving earlier templates in
        /// the map.
        /// </summary>
        private void LoadJobTemplates(string filePathName)
        {
            if (!File.Exists(filePathName))
            {
                return;
            }

            XmlDocument jobTemplateDoc = new XmlDocument();
            jobTemplateDoc.Load(filePathName);

            XmlNode jobTemplateNode = XmlTool.GetXmlNode(jobTemplateDoc.DocumentElement, "JobTemplate");
            while (jobTemplateNode != null)
            {
                string idStr = XmlTool.GetXmlNode(jobTemplateNode, "ID").InnerText;
                Guid jobTemplateID = new Guid(idStr);

                if (!_jobTemplateXmlIDMap.ContainsKey(jobTemplateID))
                {
                    _jobTemplateXmlIDMap.Add(jobTemplateID, jobTemplateNode.OuterXml);
                }

                jobTemplateNode = jobTemplateNode.NextSibling;
            }
        }

        /// <summary>
        /// Writes the given document's JobElementDefaults content into the file named by
        /// DefaultJobTemplates. After a successful save, the cache takes the passed node's outer
        /// XML, but only if the cache is non-empty, so an unloaded cache stays unloaded. Returns
        /// false when the config entry, the path translation or the save fails.
        /// </summary>
        private bool SetJobElementDefaults(XmlNode jobElementDefaultsNode)
        {
            bool result = false;

            string filePathName = string.Empty;
            object appConfigValue = null;

            PathType pathType = PathType.FileSystem;
            if (_cpSystemDefaults.GetAppConfigObject("DefaultJobTemplates", out appConfigValue))
            {
                if (_pathTranslate.TranslateToAbsolutePath((string)appConfigValue, ref filePathName, ref pathType))
                {
                    result = SaveJobDefaultsNode(filePathName, "JobElementDefaults", jobElementDefaultsNode);

                    if (result && !string.IsNullOrEmpty(_curJobElementDefaults))
                    {
                        _curJobElementDefaults = jobElementDefaultsNode.OuterXml;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same as SetJobElementDefaults, but for the JobTemplateParams section and the params
        /// cache.
        /// </summary>
        private bool SetJobTemplateDefaults(XmlNode jobTemplateParamsNode)
        {
            bool result = false;

            string filePathName = string.Empty;
            object appConfigValue = null;

            PathType pathType = PathType.FileSystem;
            if (_cpSystemDefaults.GetAppConfigObject("DefaultJobTemplates", out appConfigValue))
            {
                if (_pathTranslate.TranslateToAbsolutePath((string)appConfigValue, ref filePathName, ref pathType))
                {
                    result = SaveJobDefaultsNode(filePathName, "JobTemplateParams", jobTemplateParamsNode);

                    if (result && !string.IsNullOrEmpty(_curJobDefaultParams))
                    {
                        _curJobDefaultParams = jobTemplateParamsNode.OuterXml;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites each node matched by the XPath to a relative path. Values containing the
        /// "*FileSystem*" token are left as they are. A value is replaced only when
        /// TranslateToRelativePath succeeds, so untranslatable paths stay absolute. pathType is
        /// shared across iterations by ref.
        /// </summary>
        private void ReplaceAbsolutePathWithRelativePath(XmlDocument doc, string xpath, ICPDatabase sysDB)
        {
            PathType pathType = PathType.FileSystem;

            XmlNodeList nodeList = doc.SelectNodes(xpath);
            if (nodeList != null)
            {
                for (int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++)
                {
                    XmlNode node = nodeList[nodeIndex];
                    string absolutePath = node.InnerText;
                    if (!absolutePath.Contains("*FileSystem*"))
                    {
                        string relativePath = string.Empty;
                        if(_pathTranslate.TranslateToRelativePath(absolutePath, ref relativePath, ref pathType))
                        {
                            node.InnerText = relativePath;
                        }
                    }  
                }
            }
        }

        /// <summary>
        /// Loads the file and finds every template whose ID matches the fixed GUID below. It copies
        /// the inner XML of the nodeName node from jobDefaultsNode into that template's same-named
        /// node, then saves the file. Returns false when the file is missing or no template
        /// matches; in the latter case the file is still rewritten.
        /// </summary>
        private bool SaveJobDefaultsNode(string filePathName, string nodeName, XmlNode jobDefaultsNode)
        {
            bool result = false;

            if (!File.Exists(filePathName))
            {
                return result;
            }

            XmlDocument jobTemplateDoc = new XmlDocument();
            jobTemplateDoc.Load(filePathName);

            XmlNode jobTemplateNode = XmlTool.GetXmlNode(jobTemplateDoc.DocumentElement, "JobTemplate");
            while (jobTemplateNode != null)
            {
                string idStr = XmlTool.GetXmlNode(jobTemplateNode, "ID").InnerText;
                Guid jobTemplateID = new Guid(idStr);

                // Every template with this ID is updated, not only the first.
                if (jobTemplateID == new Guid("851F111B-B772-479a-8836-5BEC66779BB0"))
                {
                    XmlNode node = XmlTool.GetXmlNode(jobTemplateNode, nodeName);
                    XmlNode defaultsNode = XmlTool.GetXmlNode(jobDefaultsNode, nodeName);
                    // If either side lacks the node, this line throws NullReferenceException,
                    // which reaches the calling setter's catch.
                    node.InnerXml = defaultsNode.InnerXml;
                    result = true;
                }

                jobTemplateNode = jobTemplateNode.NextSibling;
            }

            jobTemplateDoc.Save(filePathName);

            return result;
        }

        /// <summary>
        /// Returns the outer XML of the named node of a mapped template, or an empty string when
        /// the ID is unknown or the node is not found. The stored string is parsed anew on each
        /// call, and callers can edit the returned string without affecting the map.
        /// </summary>
        private string GetJobDefaultsNodeIntern(Guid jobTemplateID, string xmlNodeName)
        {
            string xmlStr = string.Empty;

            if (_jobTemplateXmlIDMap.ContainsKey(jobTemplateID))
            {
                string templateStr = _jobTemplateXmlIDMap[jobTemplateID];
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(templateStr);

                XmlNode node = XmlTool.GetXmlNode(doc.DocumentElement, xmlNodeName);
                if (node != null)
                {
                    xmlStr = node.OuterXml;
                }
            }
            return xmlStr;
        }

        /// <summary>
        /// Puts a child named nodeName under parentNode. With innerText true the new node is an
        /// element holding value as escaped text; otherwise value is parsed as an XML document and
        /// its root is deep-imported. The first direct child named nodeName is replaced, or the new
        /// node is appended when there is none. Invalid XML in value throws from LoadXml. Example:
        /// ("Copies", "2", true) turns &lt;Copies&gt;1&lt;/Copies&gt; into
        /// &lt;Copies&gt;2&lt;/Copies&gt;.
        /// </summary>
        private bool AddOrReplaceNode(XmlDocument doc, XmlNode parentNode, string nodeName, string value, bool innerText)
        {
            // The child:: axis limits the lookup to direct children, so same-named descendants
            // deeper down are ignored.
            XmlNode oldNode = parentNode.SelectSingleNode("child::" + nodeName);
            XmlNode newNode = null;
            if (innerText)
            {
                newNode = doc.CreateElement(nodeName);
                newNode.InnerText = value;
            }
            else
            {
                XmlDocument secDoc = new XmlDocument();
                secDoc.LoadXml(value);
                // ImportNode is needed because a node owned by secDoc cannot be inserted into doc
                // directly. The imported node keeps the parsed root's name, which need not equal
                // nodeName.
                newNode = doc.ImportNode(secDoc.DocumentElement, true);
            }

            if (newNode == null)
            {
                return false;
            }

            if (oldNode == null)
            {
                XmlNode res = parentNode.AppendChild(newNode);
                if (res == null)
                {
                    return false;
                }
            }
            else
            {
                parentNode.ReplaceChild(newNode, oldNode);
            }

            return true;
        }

        /// <summary>
        /// Builds a SpotColorSetPriority element holding CalibrationContainerID and PaperTypeID as
        /// GUID text, followed by the given items XML. It prepends the element to rootNode so the
        /// newest entry comes first. The spotSetPriorityItem argument is overwritten at once, so
        /// what a caller passes there has no effect.
        /// </summary>
        private void SetSpotColorSetNode(XmlDocument document, XmlNode rootNode, XmlNode spotSetPriorityItem, Guid caliContainerBindingId, Guid paperTypeId, string spotSetItemsCollectionXml)
        {
            spotSetPriorityItem = document.CreateNode(XmlNodeType.Element, "SpotColorSetPriority", null);
            spotSetPriorityItem.AppendChild(document.CreateNode(XmlNodeType.Element, "CalibrationContainerID", null));
            spotSetPriorityItem.AppendChild(document.CreateNode(XmlNodeType.Element, "PaperTypeID", null));
            spotSetPriorityItem.SelectSingleNode("CalibrationContainerID").InnerText = caliContainerBindingId.ToString();
            spotSetPriorityItem.SelectSingleNode("PaperTypeID").InnerText = paperTypeId.ToString();

            // Appending through InnerXml re-parses the existing children together with
            // spotSetItemsCollectionXml, so that string must be a well-formed fragment or this
            // line throws.
            spotSetPriorityItem.InnerXml += spotSetItemsCollectionXml;

            rootNode.PrependChild(spotSetPriorityItem);
        }

        #endregion Helper Methods
        #endregion Methods
    }
}
