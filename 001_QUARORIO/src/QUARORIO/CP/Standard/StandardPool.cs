/*
 * Keeps an in-memory cache of proof standards read from the database and answers lookups from it.
 * The cache is split into two dictionaries keyed by standard ID: regular standards, whose
 * ContextID is empty, and job-context standards. The constructor subscribes to the calibration
 * container pool's Reloaded event and then fills both dictionaries; Refresh rebuilds them. Update
 * and removal methods write to the database and mirror the change into the cache, and every access
 * to the two dictionaries is taken under the single _syncObject lock. The "Context" variants also
 * look in the job-context dictionary, while most other lookups search only the regular one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using QUARORIO.CP.CaliContainers;

using QUARORIO.Db;

using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Helpers;
using QUARORIO.CPTypes.ColorProcessing;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.Types;

namespace QUARORIO.CP.Standard
{
  /// <summary>
  /// Database calls are mostly made outside the lock, so the cache and the database are updated in
  /// two separate steps rather than atomically.
  /// </summary>
  public class StandardPool : QUARORIO.CPTypes.System.IStandardPool, QUARORIO.CPTypes.System.IColorProcessRequest
  {
    public enum ReadOnlySection
    {
      none = 0,
      printer,
      all
    }

    #region Constructor

    /// <summary>
    /// When the environment is null or not valid, the constructor only logs and returns: no event
    /// subscription is made, no standards are loaded, and both dictionaries stay empty.
    /// </summary>
    public StandardPool(StandardPoolEnvironment standardPoolEnvironment)
    {
      _standardPoolEnvironment = standardPoolEnvironment;

      if (_standardPoolEnvironment == null || !_standardPoolEnvironment.IsValid)
      {
        Trace.TraceError(string.Format("{0}: {1}: {2}", GetType(), "StandardPool", "StandardPool: Invalid Environment! Unable to initialize standard pool correctly."));
        return;
      }

      // Subscribing before the first load means every standard added later gets its helper lists
      // rebuilt whenever the container pool reloads (see CaliContainerPool_Reloaded).
      _standardPoolEnvironment.CaliContainerPool.Reloaded += CaliContainerPool_Reloaded;

      LoadStandards();
    }

    #endregion

    /// <summary>
    /// Rebuilds both dictionaries from the database. If DbCommon or its result is null,
    /// LoadStandards returns early and the current cache is kept unchanged.
    /// </summary>
    public void Refresh()
    {
      LoadStandards();
    }

    #region Methods

    /// <summary>
    /// The new standard gets a fresh ID and one detail from AddNewDetail. It is not added to either
    /// dictionary here; passing it to UpdateStandardPool stores it.
    /// </summary>
    public Standard CreateStandard()
    {
      Standard result = new Standard { ID = Guid.NewGuid() };

      result.AddNewDetail(_standardPoolEnvironment.CaliContainerPool);

      return result;
    }

    /// <summary>
    /// An empty ContextID makes _standards the target dictionary, and any entry with the same ID is
    /// removed from _jobContextBasedStandards. A non-empty ContextID works the other way round. A
    /// standard whose ContextID changes therefore moves from one dictionary to the other.
    /// </summary>
    public bool UpdateStandardPool(Standard newStandard)
    {
      lock(_syncObject)
      {
        Standard changedStandard = null;

        bool isContextBasedEntryUpdate = newStandard.ContextID != Guid.Empty;

        // If the target already holds a different instance with this ID, that cached instance is
        // returned so it can be updated in place. Callers holding references to it then see the
        // new values.
        changedStandard = MaintainDictionary(_standards, !isContextBasedEntryUpdate, newStandard);

        Standard changedContextStandard = MaintainDictionary(_jobContextBasedStandards, isContextBasedEntryUpdate, newStandard);

        // The call for the non-target dictionary always returns null, so at most one of the two
        // results is non-null and this picks the target's result.
        if(changedStandard == null)
        {
          changedStandard = changedContextStandard;
        }

        if(changedStandard != null)
        {
          // If the merge fails, the method returns false before the database write. The dictionary
          // change already made by MaintainDictionary is kept.
          if(!changedStandard.UpdateFrom(newStandard, _standardPoolEnvironment.CaliContainerPool, null))
          {
            return false;
          }
        }
      }

      // The database write happens after the lock is released. Its result alone decides the return
      // value once the cache step has succeeded.
      return _standardPoolEnvironment.DbGUI.SetStandard(newStandard);
    }

    public bool RemoveStandardWithNoDetails()
    {
      return _standardPoolEnvironment.DbGUI.RemoveStandardWithNoDetails();
    }

    /// <summary>
    /// The database is written first; on failure the cache is left untouched. Only _standards is
    /// searched for the parent, so details of context standards are not mirrored. If the parent is
    /// not cached, the method still returns true.
    /// </summary>
    public bool UpdateStandardDetail(StandardDetail standardDetail, bool updateCalibrations = true)
    {
      if(!_standardPoolEnvironment.DbGUI.SetStandardDetail(standardDetail, updateCalibrations))
      {
        return false;
      }

      lock(_syncObject)
      {
        Standard destinationStandard = null;

        if(_standards.TryGetValue(standardDetail.ParentStandard.ID, out destinationStandard))
        {
          destinationStandard.UpdateDetail(_standardPoolEnvironment.CaliContainerPool, standardDetail);
        }
      }

      return true;
    }

    /// <summary>
    /// Removes one detail from the database and then from the cached regular standard. When
    /// HasDetail with two empty IDs reports false afterwards, the whole standard is dropped from
    /// the cache. It returns true even when the standard is not cached.
    /// </summary>
    public bool RemoveStandardWithoutValidation(Guid selStandard, Guid selStandardDetail)
    {
      if(!_standardPoolEnvironment.DbGUI.RemoveStandardDetailWithoutValidation(selStandardDetail))
      {
        return false;
      }
      lock(_syncObject)
      {
        Standard standardEntry = null;
        if(_standards.TryGetValue(selStandard, out standardEntry))
        {
          standardEntry.RemoveDetail(_standardPoolEnvironment.CaliContainerPool, selStandardDetail);

          if(!standardEntry.HasDetail(Guid.Empty, Guid.Empty))
          {
            _standards.Remove(selStandard);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// The detail IDs and versions are copied under the lock, and the database is then called
    /// outside it. The lock is taken again for each removal, since the pool may change in between.
    /// Nothing is removed while a version is in use. The method stops at the first detail that
    /// fails to be removed, so earlier details may already be gone. It returns false when the
    /// standard is unknown, has no details or has a version in use.
    /// </summary>
    public bool RemoveStandardWithDetails(Guid selStandard)
    {
      // result is set to true on the first detail removed from both the database and the cache,
      // and it is never reset. The break below therefore fires only when the first detail fails.
      // Example: with three details where the second database removal fails, the loop goes on to
      // the third and the method returns true.
      bool result = false;

      KeyValuePair<Guid, string>[] details = null;
      lock(_syncObject)
      {
        Standard standardEntry = null;
        if(_standards.TryGetValue(selStandard, out standardEntry))
        {
          StandardDetail[] standardDetails = standardEntry.GetDetails();
          if(standardDetails != null)
          {
            details = Array.ConvertAll(standardDetails, d => new KeyValuePair<Guid, string>(d.ID, d.Version));
          }
        }
      }

      if(details == null || details.Length == 0)
      {
        return result;
      }

      foreach(KeyValuePair<Guid, string> detail in details)
      {
        // Each version is checked before anything is deleted, so a single version in use leaves
        // every detail in place.
        if(IsInUse(selStandard, detail.Value))
        {
          Trace.TraceError(string.Format("{0}{1}{2}", GetType(), "RemoveStandardWithDetails", "Proof standard removal attempt is made while standard is in use."));
          return false;
        }
      }

      foreach(KeyValuePair<Guid, string> detail in details)
      {
        string resultMsg;
        if(_standardPoolEnvironment.DbGUI.RemoveStandardDetail(detail.Key, out resultMsg))
        {
          lock(_syncObject)
          {
            Standard standardEntry = null;
            // The standard is looked up again because the lock was released during the database
            // call; if it has meanwhile left the cache, this detail does not count as removed.
            if(_standards.TryGetValue(selStandard, out standardEntry)
              && standardEntry.RemoveDetail(_standardPoolEnvironment.CaliContainerPool, detail.Key))
            {
              result = true;

              if(!standardEntry.HasDetail(Guid.Empty, Guid.Empty))
              {
                _standards.Remove(selStandard);
              }
            }
          }
        }

        if(!result)
        {
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Always returns success. standardColorSpace stays NotDefined when the detail is not found in
    /// the regular standards or no profile is in use. Profiles are tried in a fixed priority order:
    /// MX first, then ICC, then MXN. For MX and MXN, the dot-proof profile is used when ProofStyle
    /// equals DOTPROOF; otherwise the contone profile is used.
    /// </summary>
    public IQuarorioResult GetColorSpaceOfStandard(Guid standardDetailID, out ColorSpace standardColorSpace)
    {
      standardColorSpace = ColorSpace.NotDefined;
      var sdi = TryFindDetailAndCloneIt(standardDetailID, false);

      if(sdi != null)
      {
        var mxProfile = new MxProfiles();
        var iccProfiles = new IccProfiles();
        var mxn = new MxnProfiles();

        mxProfile.SetXml(sdi.MX);
        // iccInfo is a separate parse used only to test the input profile. An ICC input profile
        // ending in ".mxn", compared case-insensitively, is handled as an MXN profile, and
        // iccProfiles is then not loaded from XML.
        IccProfiles iccInfo = new IccProfiles();
        iccInfo.SetXml(sdi.ICC);
        if(!string.IsNullOrEmpty(iccInfo.InputProfile) && iccInfo.InputProfile.ToLowerInvariant().EndsWith(".mxn"))
        {
          mxn.ContoneProfile = iccInfo.InputProfile;
          mxn.OutputProfile = iccInfo.OutputProfile;
          mxn.InUse = iccInfo.InUse;
        }
        else
        {
          iccProfiles.SetXml(sdi.ICC);

          mxn.SetXml(sdi.MXNProfile);
        }

        ProfileCOMInfo profileCOMInfo = WrapperFactorySingleton.Factory.CreateProfileCOMInfo();

        if(mxProfile.InUse)
        {
          string profile = "";
          if(sdi.ProofStyle == (int)ProofStyles.DOTPROOF)
          {
            profile = mxProfile.DotProofProfile;
          }
          else
          {
            profile = mxProfile.ContoneProfile;
          }

          profileCOMInfo.GetProfileInfo(profile);

          // The MX branch yields only CMYK or RGB. Any profile type other than CMYK is reported as
          // RGB.
          if(ImageTool.GetMxProfileTypeFromProfileInfo(profileCOMInfo) == MxProfileType.CMYK)
          {
            standardColorSpace = ColorSpace.CMYK;
          }
          else
          {
            standardColorSpace = ColorSpace.RGB;
          }
        }
        else if(iccProfiles.InUse)
        {
          string profile = iccProfiles.InputProfile;
          profileCOMInfo.GetProfileInfo(profile);
          standardColorSpace = ImageTool.GetICCColorSpaceFromProfileInfo(profileCOMInfo);
        }
        else if(mxn.InUse)
        {
          string profile = "";
          if(sdi.ProofStyle == (int)ProofStyles.DOTPROOF)
          {
            profile = mxn.DotProofProfile;
          }
          else
          {
            profile = mxn.ContoneProfile;
          }

          profileCOMInfo.GetProfileInfo(profile);
          standardColorSpace = ImageTool.GetICCColorSpaceFromProfileInfo(profileCOMInfo);
        }
        else if(string.IsNullOrEmpty(sdi.MXN))
        {
          // This is logged only when no profile is in use and the MXN field is empty. Either way,
          // the result is success.
          global::BasicTools.Logging.Logging.LogMessage(string.Format("StandardPool -> no used profile in standard detail."));
        }
      }
      return QuarorioResultFactory.GetSuccess();
    }

    /// <summary>
    /// Searches regular standards only; the context counterpart is
    /// HasContextStandardCalibrationDefintion.
    /// </summary>
    public bool HasStandardCalibrationDefintion(Guid standardID, Guid caliContainerID, Guid printerTypeID, Guid paperTypeID)
    {
      return HasStandardCalibrationDefintion(standardID, caliContainerID, printerTypeID, paperTypeID, false);
    }

    public IQuarorioResult GetStandardProfileInfo(Guid stdDetailID, bool isDotProof, out uint checksum)
    {
      return GetStandardProfileInfo(stdDetailID, isDotProof, false, out checksum);
    }

    /// <summary>
    /// Uses the detail-info lookup and drops the name, proof style, activation and version. An
    /// empty detail ID gives success with stdID left empty.
    /// </summary>
    public IQuarorioResult GetStandardIDForStdDetail(Guid stdDetailID, out Guid stdID)
    {
      string stdName = String.Empty;
      int proofStyle = -1;
      string version = String.Empty;
      ActivationStatus active = ActivationStatus.Activated;

      return GetStandardDetailInfo(stdDetailID, false, out stdID, out stdName, out proofStyle, out active, out version);
    }

    public IQuarorioResult GetStandardDetailInfo(Guid stdDetailID, out Guid stdID, out string stdName, out int proofType, out string version)
    {
        ActivationStatus sdiActive = ActivationStatus.Activated;
        return GetStandardDetailInfo(stdDetailID, false, out stdID, out stdName, out proofType, out sdiActive, out version);
    }

    public IQuarorioResult GetStandardDetailInfo(Guid stdDetailID, out Guid stdID, out string stdName, out int proofType, out ActivationStatus active, out string version)
    {
      return GetStandardDetailInfo(stdDetailID, false, out stdID, out stdName, out proofType, out active, out version);
    }

    /// <summary>
    /// Searches regular standards only. It returns the first activated detail, in the order given
    /// by GetDetailsForCaliContainer, for the container and version. A missing standard and a
    /// missing activated detail each give an error result, with standardDetailID left empty.
    /// </summary>
    public IQuarorioResult GetFirstActiveStandardDetailFromStandard(Guid stdID, Guid caliContainerID, out Guid standardDetailID, string version = "")
    {
      standardDetailID = Guid.Empty;
      var std = GetStandard(stdID, false);

      if(std == null)
      {
        return QuarorioResultFactory.GetErrorFromException(new ArgumentOutOfRangeException("No standard found"));
      }

      var sdi = std.GetDetailsForCaliContainer(caliContainerID, version).FirstOrDefault(x => x.ActivationStatus == ActivationStatus.Activated);

      if(sdi == null)
      {
        return QuarorioResultFactory.GetErrorFromException(new ArgumentOutOfRangeException("No standard detail found"));
      }

      standardDetailID = sdi.ID;

      return QuarorioResultFactory.GetSuccess();
    }

    /// <summary>
    /// Searches the regular standards first. The second call repeats that search and then also
    /// tries the context standards. The returned object is a new StandardDetail built from the
    /// cached one, not the cached instance.
    /// </summary>
    public StandardDetail GetStandardDetail(Guid standardDetailID)
    {
      var stdObjCopy = TryFindDetailAndCloneIt(standardDetailID, false);
      if(stdObjCopy == null)
      {
        stdObjCopy = TryFindDetailAndCloneIt(standardDetailID, true);
      }
      return stdObjCopy;
    }

    /// <summary>
    /// Returns null when there are no activated printer types or that lookup failed. A standard is
    /// listed when it has details for the calibration's container and any activated detail at all;
    /// that activated detail need not belong to the container.
    /// </summary>
    public GUIControlingElement[] GetStandardsForCalibration(QUARORIO.CPTypes.ColorProcessing.IColorProcessCalibration colorProcessCalibration)
    {
      Guid caliContainerID = colorProcessCalibration.CaliContainerID;
      List<GUIControlingElement> list = new List<GUIControlingElement>();
      IEnumerable<Standard> installedStandard = GetStandardsForInstalledPrinters();

      if(installedStandard == null)
      {
        return null;
      }

      foreach(Standard s in installedStandard)
      {
        if(s.HasDetailsForCaliContainer(caliContainerID))
        {
          if(s.GetDetails().Any(x => x.ActivationStatus == ActivationStatus.Activated))
          {
            GUIControlingElement control = new GUIControlingElement();
            control.id = s.ID;
            control.name = s.Name;
            control.type = GUIControlingType.SelectBox;
            control.extraParams = colorProcessCalibration.PaperTypeID.ToString();
            control.groupID = colorProcessCalibration.PrinterTypeID;
            list.Add(control);
          }
        }
      }

      return list.ToArray();
    }

    /// <summary>
    /// Lists standards that have at least one activated detail, with one entry per paper type for
    /// outputTypeID. Example: a standard with papers A and B gives two entries with the same id and
    /// name but different extraParams. With no paper types, a single entry is added with empty
    /// extraParams and groupID.
    /// </summary>
    public GUIControlingElement[] GetStandardsForInstalledPrinters(Guid outputTypeID)
    {
        List<GUIControlingElement> list = new List<GUIControlingElement>();
        IEnumerable<Standard> installedStandard = GetStandardsForInstalledPrinters();

        if(installedStandard == null)
        {
          return null;
        }

        foreach(Standard s in installedStandard)
        {
          if(s.GetDetails().Any(x => x.ActivationStatus == ActivationStatus.Activated))
          {
            List<Guid> paperTypes = s.GetPaperTypesForPrinterType(outputTypeID);
            if(paperTypes.Count == 0)
            {
              GUIControlingElement control = new GUIControlingElement();
              control.id = s.ID;
              control.name = s.Name;
              control.type = GUIControlingType.SelectBox;
              control.extraParams = string.Empty;
              control.groupID = Guid.Empty;
              list.Add(control);
            }
            else
            {
              foreach(Guid paperType in paperTypes)
              {
                GUIControlingElement control = new GUIControlingElement();
                control.id = s.ID;
                control.name = s.Name;
                control.type = GUIControlingType.SelectBox;
                control.extraParams = paperType.ToString();
                control.groupID = outputTypeID;
                list.Add(control);
              }
            }
          }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Regular standards only, with each standard appearing once even if several printer types
    /// support it.
    /// </summary>
    public IEnumerable<Standard> GetStandardsForInstalledPrinters()
    {
      return GetStandardsForInstalledPrinters(false);
    }

    /// <summary>
    /// Returns all regular standards, or null (not an empty array) when the dictionary is empty,
    /// because JoinLists returns null for a total size of zero.
    /// </summary>
    public Standard[] Get()
    {
      return GetStandards(Guid.Empty, false);
    }

    /// <summary>
    /// Returns the cached detail instance itself, unlike GetStandardDetail. Only regular standards
    /// are searched, and the first match is returned.
    /// </summary>
    public StandardDetail GetDetail(Guid id)
    {
      lock(_syncObject)
      {
        foreach(Standard s in _standards.Values)
        {
          StandardDetail d = s.GetDetail(id);
          if(d != null)
          {
            return d;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// The list is built under the lock from a snapshot of the regular standards.
    /// </summary>
    public List<StandardDetail> GetDetail()
    {
      lock(_syncObject)
      {
        List<StandardDetail> details = new List<StandardDetail>();
        var standardList = new List<Standard>(_standards.Values);
        standardList.ForEach(s => details.AddRange(s.GetDetails()));
        return details;
      }
    }

    /// <summary>
    /// Only regular standards are scanned.
    /// </summary>
    public List<Guid> GetDeactivatedDetailIDs()
    {
      lock(_syncObject)
      {
        List<Guid> result = new List<Guid>();

        var standardList = new List<Standard>(_standards.Values);

        foreach(Standard s in standardList)
        {
          foreach(StandardDetail sd in s.GetDetails())
          {
            if(sd.ActivationStatus == ActivationStatus.Deactivated)
            {
              result.Add(sd.ID);
            }
          }
        }
        return result;
      }
    }

    public Standard[] GetStandards(Guid printerTypeID)
    {
      return GetStandards(printerTypeID, false);
    }

    /// <summary>
    /// Copies from the regular dictionary only; see the private overload for the argument rules.
    /// </summary>
    public Standard GetStandardCopy(Guid standardId, bool exportedStandard)
    {
      return GetStandardCopy(_standardPoolEnvironment.CaliContainerPool, _standards, standardId, exportedStandard);
    }

    /// <summary>
    /// Wraps the single ID in a list. An empty standardDetailId makes the private overload throw
    /// ArgumentNullException.
    /// </summary>
    public Standard GetRestrictedStandardCopy(Guid standardId, Guid standardDetailId, bool exportedStandard)
    {
        var sdIdList = new List<Guid> {standardDetailId};
        return GetRestrictedStandardCopy(_standardPoolEnvironment.CaliContainerPool, _standards, standardId, sdIdList, exportedStandard);
    }

    public Standard GetRestrictedStandardCopy(Guid standardId, List<Guid> standardDetailIds, bool exportedStandard)
    {
        return GetRestrictedStandardCopy(_standardPoolEnvironment.CaliContainerPool, _standards, standardId, standardDetailIds, exportedStandard);
    }

    public Standard GetContextStandardByName(string name)
    {
      return GetStandardByName(name, true);
    }

    public Standard GetStandardByName(string name)
    {
      return GetStandardByName(name, false);
    }

    /// <summary>
    /// Names are compared with exact, case-sensitive string equality. A context call checks the
    /// context standards first and falls back to the regular ones. If names are duplicated, the
    /// first match in dictionary enumeration wins. Any exception yields null.
    /// </summary>
    Standard GetStandardByName(string name, bool isContextBasedCall)
    {
      Standard result = null;

      try
      {
        lock(_syncObject)
        {
            if (isContextBasedCall) { 
                foreach(Standard standardEntry in _jobContextBasedStandards.Values)
                {
                  if(standardEntry.Name == name)
                  {
                    result = standardEntry;
                    break;
                  }
                }
            }

            if(result == null)
            {
                foreach(Standard standardEntry in _standards.Values)
                {
                  if(standardEntry.Name == name)
                  {
                    result = standardEntry;
                    break;
                  }
                }
            }
        }
      }
      catch
      {
        result = null;
      }

      return result;
    }

    public Standard GetStandard(Guid selStandard)
    {
      return GetStandard(selStandard, false);
    }

    /// <summary>
    /// Returns the standard only if it has a detail for at least one printer type supported by
    /// active printers. It returns null when the printer pool returns null or no type matches.
    /// </summary>
    public Standard GetStandardIfSupportedByInstalledPrinters(Guid selStandard)
    {
      Standard std = GetStandard(selStandard, false);
      if(std != null)
      {
        Guid[] pts = _standardPoolEnvironment.PrinterPool.GetAllActivatedPrinterTypeIDs(QUARORIO.CPTypes.System.PrinterTypeFilter.SupportedByActivePrinters);
        if(pts != null)
        {
          foreach(Guid ptID in pts)
          {
            if(std.HasDetail(ptID, Guid.Empty))
            {
              return std;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// An empty version string is passed, as GetFirstActiveStandardDetailFromStandard does by
    /// default. Only regular standards are scanned.
    /// </summary>
    public List<StandardDetail> DetailsUseCaliContainer(Guid selectedContainerID)
    {
      var sdList = new List<StandardDetail>();
      lock(_syncObject)
      {
        foreach(var stdEntry in _standards.Values)
        {
          StandardDetail[] sdEntries = stdEntry.GetDetailsForCaliContainer(selectedContainerID, "");
          if(sdEntries != null && sdEntries.Length > 0)
          {
              sdList.AddRange(sdEntries);
          }
        }
      }
      return sdList;
    }

    /// <summary>
    /// GetDetail returns null when no regular standard holds the ID, so an unknown ID raises
    /// NullReferenceException here.
    /// </summary>
    public bool IsQuarorioDetail(Guid id)
    {
      return GetDetail(id).IsQUARORIO;
    }

    #endregion Methods

    #region Context_Standard_Methods

    /// <summary>
    /// Copies only from the context dictionary, with no fallback to regular standards, unlike
    /// GetContextStandard.
    /// </summary>
    public Standard GetContextStandardCopy(Guid standardId, bool exportedStandard)
    {
      return GetStandardCopy(_standardPoolEnvironment.CaliContainerPool, _jobContextBasedStandards, standardId, exportedStandard);
    }

    public Standard GetContextRestrictedStandardCopy(Guid standardId, Guid standardDetailId, bool exportedStandard)
    {
        var sdIdList = new List<Guid> {standardDetailId};
        return GetRestrictedStandardCopy(_standardPoolEnvironment.CaliContainerPool, _jobContextBasedStandards, standardId, sdIdList, exportedStandard);
    }

    /// <summary>
    /// An empty detail ID gives success with stdID empty. Otherwise the regular standards are
    /// searched before the context ones.
    /// </summary>
    public IQuarorioResult GetContextStandardIDForStdDetail(Guid stdDetailID, out Guid stdID)
    {
      string stdName = string.Empty;
      int proofStyle = -1;
      ActivationStatus active = ActivationStatus.Activated;
      string proofVersion = string.Empty;

      return GetStandardDetailInfo(stdDetailID, true, out stdID, out stdName, out proofStyle, out active, out proofVersion);
    }

    public IQuarorioResult GetContextStandardDetailInfo(Guid stdDetailID, out Guid stdID, out string stdName, out int proofType)
    {
        ActivationStatus active = ActivationStatus.Activated;
        string version = string.Empty;
        return GetStandardDetailInfo(stdDetailID, true, out stdID, out stdName, out proofType, out active, out version);
    }

    public IQuarorioResult GetContextStandardDetailInfo(Guid stdDetailID, out Guid stdID, out string stdName, out int proofType, out ActivationStatus active, out string version)
    {
      return GetStandardDetailInfo(stdDetailID, true, out stdID, out stdName, out proofType, out active, out version);
    }

    public IQuarorioResult GetContextStandardProfileInfo(Guid stdDetailID, bool isDotProof, out uint checksum)
    {
      return GetStandardProfileInfo(stdDetailID, isDotProof, true, out checksum);
    }

    public bool HasContextStandardCalibrationDefintion(Guid standardID, Guid caliContainerID, Guid printerTypeID, Guid paperTypeID)
    {
      return HasStandardCalibrationDefintion(standardID, caliContainerID, printerTypeID, paperTypeID, true);
    }

    public Standard[] GetContextStandards(Guid printerTypeID)
    {
      return GetStandards(printerTypeID, true);
    }

    public Standard GetContextStandard(Guid selStandard)
    {
      return GetStandard(selStandard, true);
    }

    /// <summary>
    /// IDs are collected first because RemoveContextStandardWithDetails removes entries from the
    /// dictionary being enumerated. That method is called while this lock is held, which works
    /// because C# lock re-enters on the same thread, but the database calls then run under the
    /// lock. The result reflects only the last standard processed, and it is false when none match.
    /// </summary>
    public bool RemoveContextStandardByContextID(Guid contextId)
    {
      bool result = false;
      try
      {
        lock (_syncObject)
        {
          List<Guid> standardsToRemove = new List<Guid>();
          foreach (Standard standardEntry in _jobContextBasedStandards.Values)
          {
            if (standardEntry.ContextID == contextId)
            {
              standardsToRemove.Add(standardEntry.ID);
            }
          }

          foreach (Guid id in standardsToRemove)
          {
            result = RemoveContextStandardWithDetails(id);
          }
        }
      }
      catch (Exception)
      {
        result = false;
      }

      return result;
    }
    public IEnumerable<Standard> GetContextStandardsForInstalledPrinters()
    {
      return GetStandardsForInstalledPrinters(true);
    }

    #endregion Context_Standard_Methods

    #region Event_handlers

    /// <summary>
    /// Rebuilds the helper lists of every cached standard in both dictionaries against the reloaded
    /// container pool, under the lock.
    /// </summary>
    void CaliContainerPool_Reloaded(object sender, EventArgs e)
    {
      lock (_syncObject)
      {
        foreach (Standard standardEntry in _standards.Values)
        {
          standardEntry.RefreshHelperLists(_standardPoolEnvironment.CaliContainerPool, null);
        }
        foreach (Standard standardEntry in _jobContextBasedStandards.Values)
        {
          standardEntry.RefreshHelperLists(_standardPoolEnvironment.CaliContainerPool, null);
        }
      }
    }

    #endregion Event_handlers

    #region Private Methods

    /// <summary>
    /// Same removal sequence and result semantics as RemoveStandardWithDetails, but on the context
    /// dictionary and without the in-use check. result is never reset, so only a failure on the
    /// first detail stops the loop.
    /// </summary>
    bool RemoveContextStandardWithDetails(Guid selStandard)
    {
      bool result = false;

      KeyValuePair<Guid, string>[] details = null;
      lock (_syncObject)
      {
        Standard standardEntry = null;
        if (_jobContextBasedStandards.TryGetValue(selStandard, out standardEntry))
        {
          StandardDetail[] standardDetails = standardEntry.GetDetails();
          if (standardDetails != null)
          {
            details = Array.ConvertAll(standardDetails, d => new KeyValuePair<Guid, string>(d.ID, d.Version));
          }
        }
      }

      if (details == null || details.Length == 0)
      {
        return result;
      }

      foreach (KeyValuePair<Guid, string> detail in details)
      {
        string resultMsg;
        if (_standardPoolEnvironment.DbGUI.RemoveStandardDetail(detail.Key, out resultMsg))
        {
          lock (_syncObject)
          {
            Standard standardEntry = null;
            if (_jobContextBasedStandards.TryGetValue(selStandard, out standardEntry)
              && standardEntry.RemoveDetail(_standardPoolEnvironment.CaliContainerPool, detail.Key))
            {
              result = true;

              if (!standardEntry.HasDetail(Guid.Empty, Guid.Empty))
              {
                _jobContextBasedStandards.Remove(selStandard);
              }
            }
          }
        }

        if (!result)
        {
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// An empty standard ID throws ArgumentNullException. An unknown ID returns null. The copy is
    /// made outside the lock. For non-export copies, details with an empty creator or the QUARORIO
    /// creator get an empty creator. Any exception is logged and the method returns null.
    /// </summary>
    Standard GetStandardCopy(QUARORIO.CPTypes.System.ICaliContainerPool caliContainerPool, Dictionary<Guid, Standard> pool, Guid standardId, bool exportedStandard)
    {
      if (caliContainerPool == null || pool == null || standardId == Guid.Empty)
      {
        throw new ArgumentNullException();
      }

      Standard copy = null;
      try
      {
        Standard originalStandard = null;
        lock (_syncObject)
        {
          if (!pool.TryGetValue(standardId, out originalStandard))
          {
            Trace.TraceError(string.Format("{0}: {1}: {2}", GetType(), "", "Selected standard not exist!"));
            return null;
          }
        }

        // The copy is built from an empty Standard by UpdateFrom with a null detail list, while
        // GetRestrictedStandardCopy passes its ID list.
        copy = new Standard();
        if (!copy.UpdateFrom(originalStandard, caliContainerPool, null))
        {
          return null;
        }

        if (!exportedStandard)
        {
          foreach (StandardDetail sd in copy.GetDetails())
          {
            if (sd != null)
            {
              if (sd.Creator == Guid.Empty || sd.Creator == Standard.QUARORIOCreatorID)
              {
                sd.Creator = Guid.Empty;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        global::BasicTools.Logging.Logging.LogException(ex);
        copy = null;
      }

      return copy;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null or empty ID list, or a list holding only Guid.Empty.
    /// A list with Guid.Empty among other IDs passes the check. Creator reset is applied only to
    /// the listed IDs that exist in the copy.
    /// </summary>
    Standard GetRestrictedStandardCopy(QUARORIO.CPTypes.System.ICaliContainerPool caliContainerPool, Dictionary<Guid, Standard> pool, Guid standardId, List<Guid> standardDetailIds, bool exportedStandard)
    {
        if (caliContainerPool == null || pool == null || standardId == Guid.Empty || standardDetailIds == null 
            || standardDetailIds.Count == 0 || (standardDetailIds.Count == 1 && standardDetailIds[0] == Guid.Empty))
        {
            throw new ArgumentNullException();
        }

        Standard copy = null;
        try
        {
            Standard originalStandard = null;
            lock (_syncObject)
            {
                if (!pool.TryGetValue(standardId, out originalStandard))
                {
                    Trace.TraceError(string.Format("{0}: {1}: {2}", GetType(), "", "Selected standard not exist!"));
                    return null;
                }
            }

            copy = new Standard();
            if (!copy.UpdateFrom(originalStandard, caliContainerPool, standardDetailIds))
            {
                return null;
            }

            if(!exportedStandard)
            {
                foreach(Guid id in standardDetailIds)
                {
                    StandardDetail sd = copy.GetDetail(id);
                    if(sd != null)
                    {
                        if(sd.Creator == Guid.Empty || sd.Creator == Standard.QUARORIOCreatorID)
                        {
                            sd.Creator = Guid.Empty;
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            global::BasicTools.Logging.Logging.LogException(ex);
            copy = null;
        }

        return copy;
    }

    /// <summary>
    /// An empty ID returns null without locking. Regular standards are searched first, and context
    /// standards only when isContextBasedCall is true. The new StandardDetail is built while the
    /// lock is still held.
    /// </summary>
    StandardDetail TryFindDetailAndCloneIt(Guid standardDetailID, bool isContextBasedCall)
    {
      if (standardDetailID != Guid.Empty)
      {
        lock (_syncObject)
        {
          StandardDetail sd = null;
          //check the normal standards
          foreach (Standard stdEntry in _standards.Values)
          {
            sd = stdEntry.GetDetail(standardDetailID);
            if (sd != null)
            {
              break;
            }
          }

          //check the standards mapped to job context
          if (sd == null && isContextBasedCall)
          {
            foreach (Standard stdEntry in _jobContextBasedStandards.Values)
            {
              sd = stdEntry.GetDetail(standardDetailID);
              if (sd != null)
              {
                break;
              }
            }
          }

          if (sd != null)
          {
            return new StandardDetail(sd, true);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// All outputs are first set to defaults: empty ID, empty name, proofType -1, Activated, and
    /// empty version. An empty detail ID returns success with only the name set to the localized
    /// Custom resource. An unknown detail returns an error, with the defaults left in place.
    /// </summary>
    IQuarorioResult GetStandardDetailInfo(Guid standardDetailID, bool isContextBasedCall, out Guid standardID, out string standardName,
      out int proofType, out ActivationStatus active, out string version)
    {
      standardID = Guid.Empty;
      standardName = string.Empty;
      proofType = -1;
      active = ActivationStatus.Activated;
      version = string.Empty;

      if (standardDetailID == Guid.Empty)
      {
        standardName = QUARORIO.Localized.Resources.Properties.Resources.Custom;
      }
      else
      {
        //look for standard detail object
        StandardDetail sd = TryFindDetailAndCloneIt(standardDetailID, isContextBasedCall);

        if (sd == null)
        {
          return QuarorioResultFactory.GetErrorFromException(new ArgumentOutOfRangeException("No standard detail"));
        }

        standardID = sd.ParentStandard.ID;
        standardName = sd.ParentStandard.Name;
        proofType = sd.ProofStyle;
        active = sd.ActivationStatus;
        version = sd.Version;
      }

      return QuarorioResultFactory.GetSuccess();
    }

    /// <summary>
    /// An empty or unknown detail ID gives success with checksum 0. The MX checksum takes priority
    /// over MXN; the ICC profile never supplies a checksum, and it is only used to redirect an
    /// ".mxn" input profile. Any exception while parsing gives an error result.
    /// </summary>
    IQuarorioResult GetStandardProfileInfo(Guid stdDetailID, bool isDotProof, bool isContextBasedCall, out uint checksum)
    {
      checksum = 0;
      if (stdDetailID == Guid.Empty)
      {
        return QuarorioResultFactory.GetSuccess();
      }
      StandardDetail sd = TryFindDetailAndCloneIt(stdDetailID, isContextBasedCall);

      if (sd != null)
      {
        try
        {
          var stdMxInfo = new MxProperties();
          var mxnp = new MxnProperties();
          stdMxInfo.SetXml(sd.MX);
          IccProfiles iccInfo = new IccProfiles();
          iccInfo.SetXml(sd.ICC);
          if (!string.IsNullOrEmpty(iccInfo.InputProfile) && iccInfo.InputProfile.ToLowerInvariant().EndsWith(".mxn"))
          {
            mxnp.ContoneProfile = iccInfo.InputProfile;
            mxnp.OutputProfile = iccInfo.OutputProfile;
            mxnp.InUse = iccInfo.InUse;
          }
          else
          {
            mxnp.SetXml(sd.MXNProfile);
          }

          if (stdMxInfo.InUse)
          {
            if (isDotProof)
            {
              checksum = stdMxInfo.CheckSumDotProof;
            }
            else
            {
              checksum = stdMxInfo.CheckSumContone;
            }
          }
          else if (mxnp.InUse)
          {
            if (isDotProof)
            {
              checksum = mxnp.CheckSumDotProof;
            }
            else
            {
              checksum = mxnp.CheckSumContone;
            }
          }
        }
        catch (Exception)
        {
          return QuarorioResultFactory.GetErrorFromException(new NullReferenceException(string.Format("StdPool: No ProfileInfo in DB")));
        }
      }
      return QuarorioResultFactory.GetSuccess();
    }

    /// <summary>
    /// Builds the union of standards over all activated printer types, using a dictionary keyed by
    /// ID so each standard appears once and the first instance seen is kept. Example: standard S
    /// supported by printer types P1 and P2 appears once. It returns null when there are no
    /// activated types or when any exception occurs.
    /// </summary>
    IEnumerable<Standard> GetStandardsForInstalledPrinters(bool isContextId)
    {
      Dictionary<Guid, Standard> result = new Dictionary<Guid, Standard>();

      try
      {
        Guid[] activatedPrinters = _standardPoolEnvironment.PrinterPool.GetAllActivatedPrinterTypeIDs(QUARORIO.CPTypes.System.PrinterTypeFilter.SupportedByActivePrinters);

        if (activatedPrinters == null || activatedPrinters.Length == 0)
        {
          return null;
        }

        foreach (Guid id in activatedPrinters)
        {
          // With isContextId true, GetStandards also includes context standards, which then come
          // first for each printer type.
          Standard[] std = GetStandards(id, isContextId);
          if (std != null)
          {
            foreach (Standard s in std)
            {
              if (!result.ContainsKey(s.ID))
              {
                result.Add(s.ID, s);
              }
            }
          }
        }
      }
      catch
      {
        return null;
      }

      return result.Values;
    }

    /// <summary>
    /// A context call looks in the context dictionary and then in the regular one. A non-empty
    /// caliContainerID takes priority over the printer and paper types. Otherwise both of those
    /// must be non-empty. Example: an empty container ID, a set printer type and an empty paper
    /// type give false.
    /// </summary>
    bool HasStandardCalibrationDefintion(Guid standardID, Guid caliContainerID, Guid printerTypeID, Guid paperTypeID,
      bool isContextBasedCall)
    {
      Standard std = null;
      lock (_syncObject)
      {
          if (isContextBasedCall)
          {
              if (!_jobContextBasedStandards.TryGetValue(standardID, out std))
              {
                  _standards.TryGetValue(standardID, out std);
              }
          }
          else
          {
              _standards.TryGetValue(standardID, out std);
          }
      }

      if (std == null)
      {
        return false;
      }

      if (caliContainerID != Guid.Empty)
      {
        return std.HasDetailsForCaliContainer(caliContainerID);
      }

      if (printerTypeID == Guid.Empty || paperTypeID == Guid.Empty)
      {
        return false;
      }

      return std.HasDetail(printerTypeID, paperTypeID);
    }

    #endregion

    #region helper methods

    /// <summary>
    /// Context standards are placed first, then regular ones, and contextStandards is ignored
    /// unless isContextBasedCall is true. Example: 2 context and 3 regular standards in a context
    /// call give a 5-element array with the context ones at indexes 0 and 1. Returns null when the
    /// total is zero.
    /// </summary>
    private static Standard[] JoinLists(ICollection<Standard> regularStandards, ICollection<Standard> contextStandards, bool isContextBasedCall)
    {
      Standard[] result = null;

      bool hasRegularEntries = regularStandards != null;
      bool hasContextEntries = isContextBasedCall && contextStandards != null;

      int resultSize = hasRegularEntries ? regularStandards.Count : 0;
      if (hasContextEntries)
      {
        resultSize += contextStandards.Count;
      }

      if (resultSize != 0)
      {
        result = new Standard[resultSize];

        int start = 0;
        if (hasContextEntries)
        {
          contextStandards.CopyTo(result, 0);
          start = contextStandards.Count;
        }
        if (hasRegularEntries)
        {
          regularStandards.CopyTo(result, start);
        }
      }

      return result;
    }

    /// <summary>
    /// Keeps standards that have a detail for the printer type, passing Guid.Empty as the paper
    /// type. The result is a new list, so callers do not hold the live dictionary values.
    /// </summary>
    private ICollection<Standard> FilterByPrinterType(IEnumerable<Standard> standards, Guid printerTypeID)
    {
      List<Standard> result = new List<Standard>();

      foreach (Standard std in standards)
      {
        if (std.HasDetail(printerTypeID, Guid.Empty))
        {
          result.Add(std);
        }
      }

      return result;
    }

    /// <summary>
    /// Both branches hold the lock while JoinLists reads the counts and copies. This keeps the
    /// counts and the copied contents consistent.
    /// </summary>
    Standard[] GetStandards(Guid printerTypeID, bool isContextBasedCall)
    {
      //Guid.Empty printer IDis used as wild card.
      if (printerTypeID == Guid.Empty)
      {
        lock (_syncObject)
        {
          return JoinLists(_standards.Values, _jobContextBasedStandards.Values, isContextBasedCall);
        }
      }

      lock (_syncObject)
      {
        ICollection<Standard> regularStandards = FilterByPrinterType(_standards.Values, printerTypeID);
        ICollection<Standard> contextStandards = FilterByPrinterType(_jobContextBasedStandards.Values, printerTypeID);

        return JoinLists(regularStandards, contextStandards, isContextBasedCall);
      }
    }

    /// <summary>
    /// A context call tries the context dictionary first and falls back to the regular one. A
    /// missing ID or any exception yields null.
    /// </summary>
    Standard GetStandard(Guid selStandard, bool isContextBasedCall)
    {
      Standard result = null;
      try
      {
        lock (_syncObject)
        {
          if (isContextBasedCall)
          {
            if (!_jobContextBasedStandards.TryGetValue(selStandard, out result))
            {
              _standards.TryGetValue(selStandard, out result);
            }
          }
          else
          {
            _standards.TryGetValue(selStandard, out result);
          }
        }
      }
      catch
      {
        result = null;
      }

      return result;
    }
    /// <summary>
    /// The database read runs outside the lock. Both dictionaries are then cleared and refilled
    /// inside a single lock, so readers never see a half-built cache. Standards are split by
    /// ContextID, and for a duplicate ID the first one read is kept. A null DbCommon or a null
    /// result leaves the existing cache as it is.
    /// </summary>
    void LoadStandards()
    {
      Standard[] stds;
      var dbC = _standardPoolEnvironment.DbCommon;

      if(dbC == null)
      {
        return;
      }

      stds = dbC.GetStandards();

      if(stds == null)
      {
        return;
      }

      lock(_syncObject)
      {
        _standards.Clear();
        _jobContextBasedStandards.Clear();

        foreach(Standard s in stds)
        {
          s.RefreshHelperLists(_standardPoolEnvironment.CaliContainerPool, null);
          Guid stdID = s.ID;

          if(s.ContextID == Guid.Empty)
          {
            if(!_standards.ContainsKey(stdID))
            {
              _standards.Add(stdID, s);
            }
          }
          else
          {
            if (!_jobContextBasedStandards.ContainsKey(stdID))
            {
              _jobContextBasedStandards.Add(stdID, s);
            }
          }
        }
      }
    }
    /// <summary>
    /// Returns true only when two conditions hold. First, some workflow has ProofStandardID equal
    /// to the standard and at least one printer setting with the given version. Second, a printer
    /// type bound to the default container of any detail of the standard is in use. Workflow names
    /// are added to the list before the printer check, so they can be filled in even when false is
    /// returned.
    /// </summary>
    bool IsInUse(Guid selStandard, string standardVersion, List<string> namesOfWorkflowsIfInUse = null)
    {

      var wfs = _standardPoolEnvironment.DbCommon.GetWorkflowDefsOptimized();
      if (wfs == null)
      {
        return false;
      }

      //check if the standard is used by a workflow
      // check the workflow version
      var ssn = new List<WorkflowLight>(wfs.FindAll(delegate(WorkflowLight wf)
      {
          return wf.WorkflowPrinterSettingsLight.Exists(delegate(WorkflowPrinterSettingsLight wfps)
          {
              return (wf.ProofStandardID == selStandard && wfps.StandardVersion == standardVersion);
          });
        
      }
      ));

      if (ssn.Count == 0)
      {
        return false;
      }

      if (namesOfWorkflowsIfInUse != null)
      {
        namesOfWorkflowsIfInUse.AddRange(ssn.ConvertAll(wf => wf.Name));
      }

      lock (_syncObject)
      {
        foreach (StandardDetail sd in _standards[selStandard].GetDetails())
        {
          Guid cID = sd.DefaultCaliContainerID;
          CaliContainer c = _standardPoolEnvironment.CaliContainerPool.Get(cID);

          if (c != null)
          {
            foreach (CaliContainer.Binding b in c.Bindings)
            {
              if (_standardPoolEnvironment.PrinterPool.IsPrinterTypeInUse(b.PrinterType))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// For the target dictionary it behaves as follows. If the ID is absent, the entry is added,
    /// its helper lists are refreshed, and null is returned. If the same instance is already
    /// stored, null is returned. If a different instance is stored, that cached instance is
    /// returned for merging. Example: cached object A and incoming object B with the same ID return
    /// A, and B is not stored. For the non-target dictionary, the ID is simply removed and null is
    /// returned.
    /// </summary>
    Standard MaintainDictionary(Dictionary<Guid, Standard> dic, bool isTargetDictionary, Standard standardEntry)
    {
      if (isTargetDictionary)
      {
        Standard s = null;
        if (dic.TryGetValue(standardEntry.ID, out s))
        {
          if (s == standardEntry)
          {
            return null;
          }
          else
          {
            return s;
          }
        }
        else
        {
          dic.Add(standardEntry.ID, standardEntry);
          standardEntry.RefreshHelperLists(_standardPoolEnvironment.CaliContainerPool, null);
          return null;
        }

      }
      else
      {
        dic.Remove(standardEntry.ID);
        return null;
      }
    }
    #endregion

    /// <summary>
    /// Regular standards (empty ContextID), keyed by standard ID; read and written only under
    /// _syncObject.
    /// </summary>
    Dictionary<Guid, Standard> _standards = new Dictionary<Guid, Standard>();
    /// <summary>
    /// Standards tied to a job context (non-empty ContextID), keyed by standard ID; guarded by the
    /// same lock.
    /// </summary>
    Dictionary<Guid, Standard> _jobContextBasedStandards = new Dictionary<Guid, Standard>();

    /// <summary>
    /// Stays null when the constructor receives null.
    /// </summary>
    readonly StandardPoolEnvironment _standardPoolEnvironment = null;
    /// <summary>
    /// The single lock for both dictionaries, so any change involving both of them happens
    /// atomically.
    /// </summary>
    readonly object _syncObject = new object();
  }
}
