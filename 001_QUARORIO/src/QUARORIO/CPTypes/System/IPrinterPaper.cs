/*
 * Settings can be read or replaced whole through AdvancedSettings, or one by one by name through
 * SetAdvancedSetting and GetAdvancedSetting with values typed as object. Save, IsValid, Reset and
 * IsResetAvailable act on the edit as a whole. Media configuration is opened by
 * BeginMediaConfiguration and closed by EndMediaConfiguration.
 */
using System;
using QUARORIO.CPTypes.Printer;

namespace QUARORIO.CPTypes.System
{
    /// <summary>
    /// An editor of one printer's settings for one paper type, beside the printer type's settings
    /// for it.
    /// </summary>
    public interface IPrinterPaper
    {
        PrinterPaper PrinterPaper { get; }

        IAdvancedPaper PrinterTypeAdvancedPaper { get; }

        PrinterTypePaper PrinterTypePaper { get; }

        string AdvancedSettingsXml { get; }

        Guid ID { get; }

        Guid PrinterTypeID { get; set; }

        Guid PrinterID { get; set; }

        Guid PaperTypeID { get; set; }

        IAdvancedPaper AdvancedSettings { get; set; }

        bool IsMediaCalibrationMode { get; set; }

        PrinterPaperAccessRight AccessRight { get; set; }

        bool IsResetAvailable();

        bool Save();

        bool IsValid();

        void Reset();

        void SetAdvancedSetting(string name, object value);

        object GetAdvancedSetting(string name);

        void BeginMediaConfiguration();

        void EndMediaConfiguration();
    }
}
