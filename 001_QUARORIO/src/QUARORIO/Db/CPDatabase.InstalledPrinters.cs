/*
 * Keeps the installed printers, the printer actions and the label templates in memory under _lock,
 * saving the whole database after each change. Changing methods raise their notification through
 * the UpdatesCollector only after the lock is released, naming the row's ID and whether it was
 * inserted, updated or changed status. Label templates are copied on the way in and on the way
 * out, so a caller never holds the stored object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARORIO.BasicTypes.States;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.Db
{
    /// <summary>
    /// The installed printers (each one's Printer element, printer type, queue status and status
    /// message; a new printer's queue runs), the printer actions asked of the print service and
    /// the label templates; and the change notifications of the database.
    /// </summary>
    public partial class CPDatabase : IDbPrinterAction, IDbLabelTemplate
    {
        private readonly UpdatesCollector _updates = new UpdatesCollector();

        private readonly Dictionary<Guid, PrinterRow> _installedPrinters = new Dictionary<Guid, PrinterRow>();

        private readonly List<PrinterAction> _printerActions = new List<PrinterAction>();

        private readonly Dictionary<Guid, LabelTemplate> _labelTemplates = new Dictionary<Guid, LabelTemplate>();

        /// <summary>
        /// The notifications of the rows this database changes.
        /// </summary>
        public UpdatesCollector UpdatesCollector
        {
            get { return _updates; }
        }

        public bool GetPrinters(ref string xml)
        {
            lock (_lock)
            {
                // Joins the stored printer elements in dictionary order inside one Printers root;
                // with no printers the result is "<Printers></Printers>".
                xml = "<Printers>" + string.Concat(_installedPrinters.Values.Select(p => p.Xml)) + "</Printers>";
                return true;
            }
        }

        public bool SetOutputStatus(Guid printerId, int status, string message)
        {
            lock (_lock)
            {
                PrinterRow row;
                // An unknown printer returns false with no save and no notification.
                if (!_installedPrinters.TryGetValue(printerId, out row))
                    return false;
                // The int is cast without a range check, so any value is stored as a QueueStatus.
                row.Status = (QueueStatus)status;
                row.Message = message;
                Save();
            }
            _updates.OnPrintStatus(new UpdateItem(printerId, UpdateItem.ActionFlags.StatusChange));
            return true;
        }

        public PrinterProperties[] GetPrinterStatus()
        {
            lock (_lock)
            {
                // Builds fresh status objects, so later changes to the rows don't show in the
                // returned array.
                return _installedPrinters.Select(p => new PrinterProperties { id = p.Key, status = p.Value.Status, message = p.Value.Message }).ToArray();
            }
        }

        public PrinterProperties GetPrinterStatus(Guid printerId)
        {
            // Builds the full snapshot and picks the matching ID; an unknown ID gives
            // FirstOrDefault's default.
            return GetPrinterStatus().FirstOrDefault(p => p.id == printerId);
        }

        public bool SetPrinter(Guid printerId, Guid printerTypeId, string xml, bool insert)
        {
            // Parsing happens before the lock is taken, and malformed XML throws from LoadXml.
            // Only the first child of the root is stored, e.g. "<Root><Printer/></Root>" stores
            // "<Printer/>", and a root without children returns false.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode printer = doc.DocumentElement.FirstChild;
            if (printer == null)
                return false;

            bool inserted;
            lock (_lock)
            {
                PrinterRow row;
                inserted = !_installedPrinters.TryGetValue(printerId, out row);
                // A printer not yet in the table is added only when insert is true, starting with
                // a Running queue and an empty message. An existing row keeps its status and
                // message and has only its type and XML replaced.
                if (inserted)
                {
                    if (!insert)
                        return false;
                    row = new PrinterRow { Status = QueueStatus.Running, Message = string.Empty };
                    _installedPrinters.Add(printerId, row);
                }
                row.Type = printerTypeId;
                row.Xml = printer.OuterXml;
                Save();
            }
            _updates.OnPrinter(new UpdateItem(printerId, inserted ? UpdateItem.ActionFlags.Insert : UpdateItem.ActionFlags.Update));
            return true;
        }

        /// <summary>
        /// Both IDbEntities accessors return this object, so the printer action and label template
        /// interfaces share its tables and lock.
        /// </summary>
        IDbPrinterAction IDbEntities.PrinterAction
        {
            get { return this; }
        }

        PrinterAction[] IDbPrinterAction.Get()
        {
            lock (_lock)
            {
                return _printerActions.ToArray();
            }
        }

        bool IDbPrinterAction.Set(Guid printerId, Guid workQueueId, PrinterActionType action, string actionXml)
        {
            lock (_lock)
            {
                // Actions are accepted only for installed printers. Each call adds a row with a
                // fresh ID, so repeated requests queue separate actions, and no notification is
                // raised for them.
                if (!_installedPrinters.ContainsKey(printerId))
                    return false;
                _printerActions.Add(new PrinterAction { ID = Guid.NewGuid(), PrinterId = printerId, WorkQueueId = workQueueId, Action = action, ActionXml = actionXml });
                Save();
                return true;
            }
        }

        IDbLabelTemplate IDbEntities.LabelTemplates
        {
            get { return this; }
        }

        LabelTemplate IDbLabelTemplate.GetSingleLabelTemplate(Guid id)
        {
            lock (_lock)
            {
                LabelTemplate row;
                return _labelTemplates.TryGetValue(id, out row) ? new LabelTemplate { Id = row.Id, LabelTemplateXml = row.LabelTemplateXml, LabelDesignerFilepath = row.LabelDesignerFilepath } : null;
            }
        }

        bool IDbLabelTemplate.Set(LabelTemplate template)
        {
            bool inserted;
            lock (_lock)
            {
                // Inserts or replaces by Id; because a copy is stored, later changes to the
                // caller's template leave the table alone.
                inserted = !_labelTemplates.ContainsKey(template.Id);
                _labelTemplates[template.Id] = new LabelTemplate { Id = template.Id, LabelTemplateXml = template.LabelTemplateXml, LabelDesignerFilepath = template.LabelDesignerFilepath };
                Save();
            }
            _updates.OnLabelTemplate(new UpdateItem(template.Id, inserted ? UpdateItem.ActionFlags.Insert : UpdateItem.ActionFlags.Update));
            return true;
        }

        /// <summary>
        /// A row of the printer table.
        /// </summary>
        private class PrinterRow
        {
            /// <summary>
            /// SetOutputStatus and SetPrinter change these fields in place, so the dictionary keeps
            /// the same object for the printer.
            /// </summary>
            public Guid Type;

            /// <summary>
            /// The printer's own element as XML text, which GetPrinters concatenates.
            /// </summary>
            public string Xml;

            public QueueStatus Status;

            public string Message;
        }
    }
}
