using BasicTools.Logging;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CPTools.Pools.Pools
{
  /// <summary>
  /// Handles the available rule set templates for Standard proofing
  /// </summary>
  public class RuleSetTemplatePool : IRuleSetTemplatePool
  {

    /// <summary>
    /// Holds all Rule Set Templates
    /// </summary>
    private readonly Dictionary<RuleSetTemplate, string> _ruleSetTemplateList = new Dictionary<RuleSetTemplate, string>();

    /// <summary>
    /// Constructor
    /// </summary>
    public RuleSetTemplatePool()
    {
      try
      {
        // get all files in the rule template directory
        string[] ruleTemplatesFiles = Directory.GetFiles(Path.Combine(QUARORIO.BasicTools.SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ProofControlAddOnData\\RuleTemplates"), "*.xml");

        foreach (string ruleTemplateFileName in ruleTemplatesFiles)
        {
          string loadError = string.Format("Rule Template ({0}): ", Path.GetFileName(ruleTemplateFileName));
          try
          {
            string errorMessage;
            RuleSetTemplate ruleSetTemplate = RuleSetTemplate.LoadTemplate(ruleTemplateFileName, out errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
            {
              // check the checksum
              if (ruleSetTemplate != null && ruleSetTemplate.CheckChecksum())
              {
                // Throws on a duplicate template; the inner catch logs it and skips that file.
                _ruleSetTemplateList.Add(ruleSetTemplate, ruleTemplateFileName);
              }
              else
              {
                Logging.LogMessage(loadError + "Invalid checksum (CRC Error).");
              }
            }
            else
              Logging.LogMessage(loadError + errorMessage);
          }
          catch (Exception ex)
          {
            Logging.LogException(ex);
          }
        }
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }
    }

    /// <summary>
    /// Returns a list of all RuleSetTemplates
    /// </summary>
    /// <returns> List of all rule set templates.</returns>
    public List<RuleSetTemplate> GetAllRuleSetTemplates()
    {
      return _ruleSetTemplateList.Keys.ToList();
    }


    /// <summary>
    /// Saves a rule set template in the cache.
    /// </summary>
    /// <param name="newRuleSetTemplate">The RuleSetTemplate to be saved</param>
    public void SaveRuleSetTemplate(RuleSetTemplate newRuleSetTemplate)
    {
      this.SaveRuleSetTemplateInternal(newRuleSetTemplate, string.Empty);
    }

    private void SaveRuleSetTemplateInternal(RuleSetTemplate newRuleSetTemplate, string path)
    {
      // only if we really need a new file path...
      if (string.IsNullOrEmpty(path))
      {
        // Only new templates get a fresh name; an update keeps its earlier path.
        path = this.GetUniqueRuleSetTemplatePath(newRuleSetTemplate.Name);
      }

      try
      {
        string serializationError;

        // save the file
        newRuleSetTemplate.SaveTemplate(path, out serializationError);
        // The template is only registered when SaveTemplate reports no error in
        // serializationError.
        if (!string.IsNullOrEmpty(serializationError))
        {
          Logging.LogMessage(string.Format("Rule Template ({0}): ", Path.GetFileName(path)) + serializationError);
          return;
        }
        _ruleSetTemplateList.Add(newRuleSetTemplate, path);
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }
    }

    /// <summary>
    /// Generates a new and unique template path by trying the template name first 
    /// and then adding some numbers if the path is already used.
    /// </summary>
    /// <param name="ruleSetTemplateName">The basis for the file name.</param>
    /// <returns>The path to a non-existing file.</returns>
    private string GetUniqueRuleSetTemplatePath(string ruleSetTemplateName)
    {
      // replace all invalid chars by underscores
      foreach(char invalidFileNameCharacter in Path.GetInvalidFileNameChars())
      {
        ruleSetTemplateName = ruleSetTemplateName.Replace(invalidFileNameCharacter, '_');
      }

      string templateDirectory = Path.Combine(QUARORIO.BasicTools.SoftwareSuiteEnvironment.GetAppDataPathForSuite(), "ProofControlAddOnData\\RuleTemplates");
      string path = Path.Combine(templateDirectory, ruleSetTemplateName + ".xml");
      Directory.CreateDirectory(templateDirectory);
      string[] fileNames = Directory.GetFiles(templateDirectory, "*.xml");
      int numberOfRepeatedName = 0;
      // Contains compares the path text ignoring case, and GetFiles returns paths built on
      // templateDirectory, so the same prefix is needed for a match. Example: "A.xml" taken gives
      // "A_1.xml", then "A_2.xml".
      while (fileNames.Contains(path, StringComparer.OrdinalIgnoreCase))
      {
        path = Path.Combine(templateDirectory, ruleSetTemplateName + "_" + (++numberOfRepeatedName) + ".xml");
      }

      return path;
    }

    /// <summary>
    /// Updates and saves a rule set template in the cache.
    /// </summary>
    /// <param name="updatedRuleSetTemplate">The RuleSetTemplate to save</param>
    public void UpdateRuleSetTemplate(RuleSetTemplate updatedRuleSetTemplate)
    {
      // remember path
      string ruleTemplatePath = _ruleSetTemplateList[updatedRuleSetTemplate];

      // keep a copy of the old file until the new one is saved
      string backupPath = ruleTemplatePath + ".bak";
      bool hasBackup = false;
      try
      {
        if (File.Exists(ruleTemplatePath))
        {
          File.Copy(ruleTemplatePath, backupPath, true);
          hasBackup = true;
        }
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }

      // delete the old file
      this.DeleteRuleSetTemplate(updatedRuleSetTemplate);

      // save (with the old path)
      this.SaveRuleSetTemplateInternal(updatedRuleSetTemplate, ruleTemplatePath);

      try
      {
        if (!_ruleSetTemplateList.ContainsKey(updatedRuleSetTemplate))
        {
          // the save did not succeed: put the old file and entry back
          _ruleSetTemplateList.Add(updatedRuleSetTemplate, ruleTemplatePath);
          if (hasBackup)
            File.Copy(backupPath, ruleTemplatePath, true);
        }
        if (hasBackup)
          File.Delete(backupPath);
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }
    }

    /// <summary>
    /// Deletes the provided rule set template in the cache.
    /// </summary>
    /// <param name="ruleSetTemplate">The RuleSetTemplate to be deleted.</param>
    public void DeleteRuleSetTemplate(RuleSetTemplate ruleSetTemplate)
    {
      try
      {
        // If the delete fails, the entry stays in the pool and the error is only logged, so the
        // Add during an update then throws as well and is logged.
        File.Delete(_ruleSetTemplateList[ruleSetTemplate]);
        _ruleSetTemplateList.Remove(ruleSetTemplate);
      }
      catch (Exception ex)
      {
        Logging.LogException(ex);
      }
    }
  }
}
