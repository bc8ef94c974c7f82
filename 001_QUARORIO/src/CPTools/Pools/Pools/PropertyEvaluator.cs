/*
 * Collects documentation data about printer settings and writes it to a CSV file. Evaluate takes
 * PrinterBase and each type assignable to it, resolves its IAdvancedPaper product-variant type,
 * and keeps that type's own public instance properties that carry a display, enum-group or
 * XML-serialize attribute. The results are keyed by a ClassInfo and sorted by that class's
 * inheritance chain. Dump must run after Evaluate: it opens _writer and writes a per-class view,
 * then a view of all properties ordered by UI group and category.
 */
using BasicTools.Logging;
using QUARORIO.Tools.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CPTools.Pools.Pools
{
  /// <summary>
  /// Traverses all properties of printer types.
  /// </summary>
  internal class PropertyEvaluator
  {
    /// <summary>
    /// Stored class infos and all their valid property infos.
    /// </summary>
    private SortedDictionary<ClassInfo, List<PropInfo>> _content = new SortedDictionary<ClassInfo, List<PropInfo>>();

    /// <summary>
    /// Gather all information.
    /// </summary>
    /// <param name="allPrinterTypes">All printer types to gather the information from.</param>
    public void Evaluate(IEnumerable<Type> allPrinterTypes)
    {
            // PrinterBase is evaluated explicitly, and the loop may reach it again. Repeated
            // variant types are dropped by the ContainsKey check further down.
            EvaluateType(typeof(QUARORIO.CP.Printer.PrinterBase));
            foreach (Type printerClassType in allPrinterTypes)
            {
                if (typeof(QUARORIO.CP.Printer.PrinterBase).IsAssignableFrom(printerClassType))
                {
                    EvaluateType(printerClassType);
                }
            }
    }

    /// <summary>
    /// Gathers information about certain type.
    /// </summary>
    /// <param name="printerClassType">The printer class type.</param>
    private void EvaluateType(Type printerClassType)
    {
            Guid id = QUARORIOIdAttribute.GetIdForType(printerClassType);
            // A type with no label or an empty ID counts as a dummy. That flag becomes
            // ClassInfo.IsBaseClass and shows up as a ":" prefix in the output.
            bool isDummy = (string.IsNullOrEmpty(QUARORIOLabelAttribute.GetLabelForType(printerClassType)) || id == Guid.Empty);
            Type advancedPaperType = FactoryProductVariantAttribute.GetProductVariantTypeFor<QUARORIO.CPTypes.Printer.IAdvancedPaper>(printerClassType);

            List<PropInfo> props = new List<PropInfo>();
            ClassInfo classInfo = new ClassInfo(advancedPaperType, typeof(System.Object), isDummy);
            // DeclaredOnly lists each property only under the variant type that declares it, so
            // inherited properties are not repeated for every subclass.
            foreach (PropertyInfo prop in advancedPaperType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                PropInfo propInfo = PropInfo.CreateIfQualified(classInfo, prop);
                if (propInfo != null)
                {
                    props.Add(propInfo);
                }
            }

            // The SortedDictionary matches keys through CompareTo, so two ClassInfos with the same
            // chain string count as one key and the first one wins. Variant types with no
            // qualifying property are left out entirely.
            if (props.Count > 0 && !_content.ContainsKey(classInfo))
            {
                _content.Add(classInfo, props);
            }

    }

    #region dump output to log file

    /// <summary>
    /// Target stream writer.
    /// </summary>
    private StreamWriter _writer;

    /// <summary>
    /// Dump the information to target csv file.
    /// </summary>
    public void Dump()
    {
      // The path is built by plain concatenation, matching the directory DumpProperties creates
      // before calling Evaluate and Dump. The two views share _writer only while this using block
      // is open.
      using (_writer = new StreamWriter(QUARORIO.BasicTools.SoftwareSuiteEnvironment.GetAppDataPathForSuite() + @"PrinterTypePoolInitializer\prop.csv"))
      {
        ViewByClass();
        ViewByUi();
        _writer.Close();
      }
    }

    /// <summary>
    /// View to file - by defining class.
    /// </summary>
    private void ViewByClass()
    {
      foreach (var entry in _content)
      {
        // The class line has no leading tab, and its properties follow indented below it.
        _writer.WriteLine(string.Format("{0}{1}", entry.Key.IsBaseClass ? ":" : "", entry.Key.PrinterClassType.Name));
        foreach (PropInfo prop in entry.Value)
        {
          // Fixed-width, tab-separated columns keep the name, serialization path, category and
          // group aligned in the file.
          _writer.WriteLine(string.Format("\t{0,-40}\t{1,-70}\t{2,-30}\t{3,-30}", prop.Name, prop.SerializationPath, prop.UiCategory, prop.UiGroup));
        }
      }
    }

    /// <summary>
    /// View to file - by-ui.
    /// </summary>
    private void ViewByUi()
    {
      List<PropInfo> info = new List<PropInfo>();

      foreach (var entry in _content)
      {
        foreach (PropInfo prop in entry.Value)
        {
          info.Add(prop);
        }
      }

      // List.Sort is not stable, so properties with equal group and category may appear in any
      // order.
      info.Sort(new UiComparer());

      foreach (PropInfo prop in info)
      {
        // Format index 4 puts the ClassInfo.ToString text, including the ":" dummy marker, in the
        // first column.
        _writer.WriteLine(string.Format("{4,-20}\t{0,-40}\t{1,-70}\t{2,-30}\t{3,-30}", prop.Name, prop.SerializationPath, prop.UiCategory, prop.UiGroup, prop.ClassType.ToString()));
      }
    }
      #endregion

      #region type defining classes

    /// <summary>
    /// Printer type class information entity.
    /// </summary>
    private class ClassInfo : IComparable<ClassInfo>
    {
      /// <summary>
      /// The class information is for.
      /// </summary>
      public readonly Type PrinterClassType;

      /// <summary>
      /// Indicates, if the type is just a base for other classes.
      /// </summary>
      public readonly bool IsBaseClass;

      public ClassInfo(Type printerClassType, Type rootBaseClass, bool isBaseClass)
      {
        PrinterClassType = printerClassType;
        IsBaseClass = isBaseClass;

        string result = String.Empty;
        // The walk from the type up to rootBaseClass puts the root-most name first. Example: for C
        // deriving from B deriving from Object, the loop gives "C->" and then "B->C->". Because a
        // base's string is a prefix of its subclass's string, "B->" sorts before "B->C->".
        for (Type t = printerClassType; t != rootBaseClass; t = t.BaseType)
        {
          result = t.Name + "->" + result;
        }
        sortingString = result;
      }

      public override string ToString()
      {
        return string.Format("{0}{1}", IsBaseClass ? ":" : "", PrinterClassType.Name);
      }

      /// <summary>
      /// String to use while sorting.
      /// </summary>
      private readonly string sortingString;

      #region IComparable<ClassInfo> Members

      public int CompareTo(ClassInfo other)
      {
        // string.CompareTo compares with the current culture, so the class order can differ
        // between cultures.
        return this.sortingString.CompareTo(other.sortingString);
      }

      #endregion
    }

    #endregion

    #region property info class

    /// <summary>
    /// Information about a single property.
    /// </summary>
    private class PropInfo
    {
      /// <summary>
      /// Containing type class instance representant.
      /// </summary>
      public readonly ClassInfo ClassType;

      /// <summary>
      /// Property name.
      /// </summary>
      public readonly string Name;

      public readonly bool IsSerializeable;

      public readonly bool IsUiVisible;

      public static PropInfo CreateIfQualified(ClassInfo classType, PropertyInfo prop)
      {
        object[] attributes = prop.GetCustomAttributes(true);
        if (attributes != null)
        {
          QUARORIO.Tools.Attributes.QUARORIODisplayAttribute display = Array.Find(attributes, x => x is QUARORIODisplayAttribute) as QUARORIODisplayAttribute;
          QUARORIO.Tools.Attributes.QUARORIOEnumGroupAttribute group = Array.Find(attributes, x => x is QUARORIOEnumGroupAttribute) as QUARORIOEnumGroupAttribute;
          QUARORIO.Tools.XML.QUARORIOXmlSerializePropertyAttribute serialize = Array.Find(attributes, x => x is QUARORIO.Tools.XML.QUARORIOXmlSerializePropertyAttribute) as QUARORIO.Tools.XML.QUARORIOXmlSerializePropertyAttribute;
          // A property qualifies if it has any one of the three attributes. Array.Find takes the
          // first match of each kind.
          if (display != null || group != null || serialize != null)
          {
            return new PropInfo(classType, prop.Name, display, group, serialize);
          }
        }
        return null;
      }

      public readonly string SerializationPath = String.Empty;

      public readonly string UiCategory = String.Empty;

      public readonly string UiGroup = String.Empty;


      private PropInfo(ClassInfo classType, string name, QUARORIO.Tools.Attributes.QUARORIODisplayAttribute display, QUARORIO.Tools.Attributes.QUARORIOEnumGroupAttribute group, QUARORIO.Tools.XML.QUARORIOXmlSerializePropertyAttribute serialize)
      {
        ClassType = classType;
        Name = name;

        IsSerializeable = (serialize != null);
        if (IsSerializeable)
        {
          // The serialization path is the node path and node name joined by "|".
          SerializationPath = serialize.NodePath + "|" + serialize.NodeName;
        }

        IsUiVisible = (display != null);
        if (IsUiVisible)
        {
          UiCategory = display.Category;
          // The group attribute is read only when a display attribute is present. A property with
          // a group attribute but no display attribute still qualifies, but its UiGroup stays
          // empty.
          if (group != null)
          {
            UiGroup = group.GetAllGroups();
          }
        }
      }
    }

    #endregion

    #region comparers

    /// <summary>
    /// PropInfo comparer by ui.
    /// </summary>
    private class UiComparer : IComparer<PropInfo>
    {
      public int Compare(PropInfo x, PropInfo y)
      {
        // The fields start as String.Empty, so an unset group or category sorts as empty text
        // instead of null.
        int cmpres = x.UiGroup.CompareTo(y.UiGroup);
        if (cmpres == 0)
        {
          cmpres = x.UiCategory.CompareTo(y.UiCategory);
        }
        return cmpres;
      }
    }

    #endregion
  }
}
