using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.ProductInfo;

namespace CPTools.Pools.Pools
{
  /// <summary>
  /// Provides access to available printer types.
  /// Use PrinterTypePoolInitializer.Content to get to an instance of this.
  /// </summary>
  /// <remarks>
  /// Public instance methods are supposed to be threadsafe.
  /// </remarks>
  internal class PrinterTypePoolContent
        : IEnumerable<PrinterTypePoolEntry>
  {
    #region Indicies
    private Dictionary<Guid, PrinterTypePoolEntry> _indexByPrinterTypeID = new Dictionary<Guid, PrinterTypePoolEntry>();
    private Dictionary<string, PrinterTypePoolEntry> _indexByPrinterTypeName = new Dictionary<string, PrinterTypePoolEntry>();
    #endregion

    #region Content Manipulation

    /// <summary>
    /// Add an entry.
    /// </summary>
    /// <param name="entry">Entry to add.</param>
    public void Add(PrinterTypePoolEntry entry)
    {
      // Throws on a duplicate ID or name; if the name is a duplicate, the ID index already holds
      // the entry, so the two indexes no longer match.
      _indexByPrinterTypeID.Add(entry.PrinterTypeID, entry);
      _indexByPrinterTypeName.Add(entry.PrinterTypeName, entry);
    }

    /// <summary>
    /// Clear the content.
    /// </summary>
    public void Clear()
    {
      _indexByPrinterTypeID.Clear();
      _indexByPrinterTypeName.Clear();
    }
    #endregion

    #region Content Access
    /// <summary>
    /// Gets an entry by its PrinterTypeID.
    /// </summary>
    /// <param name="printerTypeID">PrinterTypeID to search for.</param>
    /// <param name="entry">Result entry.</param>
    /// <returns>True, if an entry for this ID was found.</returns>
    public bool TryGetByPrinterTypeID(Guid printerTypeID, out PrinterTypePoolEntry entry)
    {
      // An empty ID is treated as not found rather than looked up.
      if (printerTypeID == Guid.Empty)
      {
        entry = null;
        return false;
      }
      return _indexByPrinterTypeID.TryGetValue(printerTypeID, out entry);
    }

    /// <summary>
    /// Gets an entry by its PrinterTypeName.
    /// </summary>
    /// <param name="printerTypeName">PrinterTypeName to search for.</param>
    /// <param name="entry">Result entry.</param>
    /// <returns>True, if an entry for this name was found.</returns>
    public bool TryGetByPrinterTypeName(string printerTypeName, out PrinterTypePoolEntry entry)
    {
      if (string.IsNullOrEmpty(printerTypeName))
      {
        entry = null;
        return false;
      }
      return _indexByPrinterTypeName.TryGetValue(printerTypeName, out entry);
    }

    /// <summary>
    /// Gets an array of all Licenses.
    /// </summary>
    public Licenses[] AllInvolvedLicensesSorted
    {
      get
      {
        List<Licenses> result = new List<Licenses>();
        foreach (PrinterTypePoolEntry e in _indexByPrinterTypeID.Values)
        {
          Licenses l = e.License;
          // Entries whose licence is all bits set are left out of the list, the same value the
          // initializer treats as having no licence.
          if (l != (Licenses)(0xffffffff))
          {
            result.Add(l);
          }
        }
        Licenses[] array = result.ToArray();
        Array.Sort(array);
        return array;
      }
    }
    #endregion

    #region IEnumerable<PrinterTypePoolEntry> Members

    System.Collections.Generic.IEnumerator<PrinterTypePoolEntry> System.Collections.Generic.IEnumerable<PrinterTypePoolEntry>.GetEnumerator()
    {
      // Enumerates the live dictionary; adding or clearing entries during an enumeration makes it
      // throw.
      return _indexByPrinterTypeID.Values.GetEnumerator(); // this list is handled as if it was read-only anyway.
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _indexByPrinterTypeID.Values.GetEnumerator(); // this list is handled as if it was read-only anyway.
    }

    #endregion
  }
}
