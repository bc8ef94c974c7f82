/*
 * Builds an editable copy of one paper's settings on one printer, and exposes that copy's advanced
 * settings as named properties. Init first looks in the printer-paper pool for a stored paper for
 * the printer. Failing that, it builds a new paper from the printer type's settings, which come
 * from the pool or are loaded from the printer-type pool. Either way the result is a clone, so
 * edits stay local until Save writes them back through the pool. The access right decides which
 * property provider is built, and so which values can be read, copied or reset. Media calibration
 * mode is kept in a flag, and Save and Reset re-begin calibration on both settings objects while
 * it is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Printer;
using BasicTools.Logging;
using QUARORIO.Tools.Attributes;
using QUARORIO.CPInterop;

namespace QUARORIO.CP.Printer
{
	[ComVisible(false)]
	public class PrinterPaperController : IPrinterPaper, IAdvancedPaperSettingsProvider, IPropertyProviderBuilder, IPropertyInstanceProvider
	{
		/// <summary>
		/// Supplies stored printer papers and printer-type settings, and receives updates from
		/// Save.
		/// </summary>
		private IPrinterPaperPool _printerPaperPool;
		/// <summary>
		/// Used to load printer-type settings and to create the media configuration for
		/// calibration.
		/// </summary>
		private IPrinterTypePool _printerTypePool;

		/// <summary>
		/// Starts as All_Configurable. It picks the property provider branch, so any right not
		/// handled in that switch makes every property lookup throw.
		/// </summary>
		private PrinterPaperAccessRight _right;
		private PrinterPaper _printerPaper;
		private bool _isMediaCalibrationMode;

		// this allows a SET of printerType, paperType, printer while not loaded, to allow a valid printerpaper to be selected on init
		private Guid _printerTypeID = Guid.Empty;
		private Guid _printerID = Guid.Empty;
		private Guid _paperTypeID = Guid.Empty;

		/// <summary>
		/// The constructor only stores the pools; Init must run before any property or method that
		/// reads _printerPaper.
		/// </summary>
		internal PrinterPaperController(IPrinterPaperPool printerPaperPool, IPrinterTypePool printerTypePool)
		{
			this._printerPaperPool = printerPaperPool;
			this._printerTypePool = printerTypePool;

			this._right = PrinterPaperAccessRight.All_Configurable;
		}

		/// <summary>
		/// Prefers a stored paper for this paper type and printer. Otherwise it builds one from the
		/// type-level settings for this paper type and printer type, cloning pool data so the
		/// pool's objects are never edited in place. The three IDs are then taken from the result,
		/// so later ID setters start from what was actually loaded.
		/// </summary>
		internal void Init(Guid paperType, Guid printerType, Guid printer)
		{
            _printerPaper = _printerPaperPool.GetPrinterPaper(paperType, printer);
            if (_printerPaper == null)
            {
                PrinterTypePaper printerTypePaper = _printerPaperPool.GetAdvancedPaperSettings(paperType, printerType);
                if (printerTypePaper == null)
                {
                    // No type-level settings are stored for this pair, so they are loaded fresh
                    // from the printer-type pool.
                    GenericTrace.StaticTrace("PrinterPaper", TraceLevels.Usage, "Need to create PrinterTypePaper!");
                    printerTypePaper = PrinterTypePaper.Load(printerType, paperType, this._printerTypePool);
                }
                else
                {
                    printerTypePaper = (PrinterTypePaper)printerTypePaper.Clone();
                }

                _printerPaper = PrinterPaper.CreatePrinterPaper(printerTypePaper, printer);
            }
            else
            {
                _printerPaper = (PrinterPaper)_printerPaper.Clone(); // Clone so we don't change the original
            }

            // If no paper came back, the cached IDs keep their earlier values and a later Reload
            // retries with them.
            if (_printerPaper != null)
            {
                _paperTypeID = _printerPaper.PaperTypeID;
                _printerTypeID = _printerPaper.PrinterTypeID;
                _printerID = _printerPaper.PrinterID;
            }
		}

		/// <summary>
		/// Rebuilds the paper from the cached IDs, which replaces the current clone and drops any
		/// unsaved edits on it.
		/// </summary>
		private void Reload()
		{
			Init(this._paperTypeID, this._printerTypeID, this._printerID);
		}

		/// <summary>
		/// Copies every provider-listed property value from settings onto this controller, reading
		/// and writing through the same property info.
		/// </summary>
		private void SetAdvancedPaper(IAdvancedPaper settings)
		{
			foreach (IBasicPropertyInfo pi in GetProperties())
			{
				object value = pi.GetValue(settings);
                pi.SetValue(this, value);
			}
		}

        /// <summary>
        /// The property set depends on _right, because it comes from the explicit provider builder
        /// called with a null default provider.
        /// </summary>
        private IList<IBasicPropertyInfo> GetProperties()
        {
            return ((IPropertyProviderBuilder)this).GetPropertyProvider(null).GetPropertyInfoFor(this);
        }

        /// <summary>
        /// Searches by exact, case-sensitive name. It returns null when nothing matches, and the
        /// callers treat that as a silent no-op.
        /// </summary>
        public IBasicPropertyInfo GetProperty(string name)
        {
            foreach (IBasicPropertyInfo pi in GetProperties())
            {
                if (pi.Name == name)
                    return pi;
            }

            return null;
        }

		#region IPrinterPaper Members

		public PrinterPaper PrinterPaper
		{
			get { return this._printerPaper; }
		}

		public IAdvancedPaper PrinterTypeAdvancedPaper
		{
			get { return this._printerPaper.PrinterTypePaper.AdvancedSettings; }
		}

		public PrinterTypePaper PrinterTypePaper
		{
			get { return this._printerPaper.PrinterTypePaper; }
		}

		public string AdvancedSettingsXml
		{
            get { return _printerPaper.AdvancedXml; }
        }

		public Guid ID
		{
			get { return _printerPaper.ID; }
		}

		/// <summary>
		/// Each ID setter records the new value first, so Reload combines it with the other two
		/// cached IDs. Example: setting PrinterID to a different printer calls Init(paper type,
		/// printer type, new printer).
		/// </summary>
		public Guid PrinterTypeID
		{
			get { return this._printerPaper.PrinterTypeID; }
			set 
			{
				this._printerTypeID = value;

				if (this._printerPaper.PrinterTypeID != value)
				{
					Reload();
				}
			}
		}

		public Guid PrinterID
		{
			get { return _printerPaper.PrinterID; }
			set
			{
				this._printerID = value;

				if (this._printerPaper.PrinterID != this._printerID)
				{
					Reload();
				}
			}
		}

		public Guid PaperTypeID
		{
			get { return this._printerPaper.PaperTypeID; }
			set
			{
				this._paperTypeID = value;

				if (this._printerPaper.PaperTypeID != value)
				{
					Reload();
				}
			}
		}

		/// <summary>
		/// Assigning settings copies them in value by value rather than replacing the object.
		/// </summary>
		public IAdvancedPaper AdvancedSettings
		{
			get
			{
                return _printerPaper.AdvancedSettings;
			}
			set
			{
				this.SetAdvancedPaper(value);
			}
		}

		public bool IsMediaCalibrationMode
		{
			get { return this._isMediaCalibrationMode; }
			set { this._isMediaCalibrationMode = value; }
		}

		public PrinterPaperAccessRight AccessRight
		{
			get { return this._right; }
			set { this._right = value; }
		}

		/// <summary>
		/// Queries the controller to determine if Reset is going to do anything
		/// <para>Will check to see if any IAdvancedPaper properties are different</para>
		/// </summary>
		/// <returns>True if Reset is useful</returns>
		public bool IsResetAvailable()
		{
			// Returns false for every right except Printer_Only and All_Configurable, the rights
			// Reset acts on.
			if (_right != PrinterPaperAccessRight.Printer_Only && _right != PrinterPaperAccessRight.All_Configurable)
				return false;

			foreach (IBasicPropertyInfo pi in GetProperties())
			{
				IList<Attribute> attribs = new List<Attribute>(pi.AllAttributes);
				object curValue = pi.GetValue(this);
				object defValue = pi.GetValue(_printerPaper.PrinterTypePaper.AdvancedSettings);
				if (!object.Equals(curValue, defValue))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Save returns false as soon as the pool update fails, without restarting calibration. On
		/// success, a controller still in calibration mode begins media configuration again.
		/// </summary>
		public bool Save()
		{
			if (!_printerPaperPool.UpdatePrinterPaper(_printerPaper, true))
			{
				return false;
			}

			if (_isMediaCalibrationMode)
			{
				BeginMediaConfiguration();
			}

			return true;
		}

		/// <summary>
		/// Determines if the printer is in a valid state as far as the user is concerned
		/// </summary>
		/// <returns>True if valid</returns>
		public bool IsValid()
		{
			if (this._printerPaper == null)
			{
				return false;
			}

			if (this._printerPaper.PaperTypeID == Guid.Empty)
			{
				return false;
			}

			if (this._printerPaper.PrinterTypePaperID == Guid.Empty)
			{
				return false;
			}

			if (this._printerPaper.PrinterTypePaper == null)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Printer_Only copies a clone of the type defaults onto this controller. All_Configurable
		/// first clears the type's settings, then clones whatever AdvancedSettings returns after
		/// that. Any other right changes no values but still restarts calibration if it is on.
		/// </summary>
		public void Reset()
		{
            if (this._right == PrinterPaperAccessRight.Printer_Only)
			{
                SetAdvancedPaper((this._printerPaper.PrinterTypePaper.AdvancedSettings.Clone() as IAdvancedPaper)); // copy the default settings
			}
            else if (this._right == PrinterPaperAccessRight.All_Configurable)
            {
                _printerPaper.PrinterTypePaper.AdvancedSettings = null;
                SetAdvancedPaper((this._printerPaper.PrinterTypePaper.AdvancedSettings.Clone() as IAdvancedPaper));
            }

            if (_isMediaCalibrationMode)
            {
                BeginMediaConfiguration();
            }
		}

		/// <summary>
		/// Unknown names are ignored, so a misspelt setting name fails silently.
		/// </summary>
		public void SetAdvancedSetting(string name, object value)
		{
            IBasicPropertyInfo pi = GetProperty(name);
            if (pi == null)
                return;

            pi.SetValue(this, value);
		}

		public object GetAdvancedSetting(string name)
		{
            IBasicPropertyInfo pi = GetProperty(name);
            if (pi == null)
                return null;

            return pi.GetValue(this);
		}

		/// <summary>
		/// Builds the media configuration from the cached printer type ID, then hands it to both
		/// the paper's and the type's settings if they take part in media editing.
		/// </summary>
		public void BeginMediaConfiguration()
		{
			this._isMediaCalibrationMode = true;

            PrinterBase.MediaConfiguration mCfg = _printerTypePool.CreatePrinterMediaConfigFromType(_printerTypeID).Media;

			if (_printerPaper.AdvancedSettings != null && 
                _printerPaper.AdvancedSettings is INeedsMediaConfigDuringEditing)
            {
                (_printerPaper.AdvancedSettings as INeedsMediaConfigDuringEditing).Begin(mCfg);
            }

            if (_printerPaper.PrinterTypePaper.AdvancedSettings != null && 
                _printerPaper.PrinterTypePaper.AdvancedSettings is INeedsMediaConfigDuringEditing)
            {
                (_printerPaper.PrinterTypePaper.AdvancedSettings as INeedsMediaConfigDuringEditing).Begin(mCfg);
            }
		}

		/// <summary>
		/// Clears the flag and ends editing on both settings objects, skipping any that do not take
		/// part.
		/// </summary>
		public void EndMediaConfiguration()
		{
            this._isMediaCalibrationMode = false;

            INeedsMediaConfigDuringEditing provider = _printerPaper.AdvancedSettings as INeedsMediaConfigDuringEditing;
            if (provider != null)
            {
                provider.End();
            }

            provider = _printerPaper.PrinterTypePaper.AdvancedSettings as INeedsMediaConfigDuringEditing;
            if (provider != null)
            {
                provider.End();
            }
		}

		#endregion

        #region IPropertyInstanceProvider Members

        public Type InstanceType
        {
            get
            {
                object instance = GetDefaultPropertyInstance();
                if (instance == null)
                    return null;
                else
                    return instance.GetType();
            }
        }

        /// <summary>
        /// Returns null when the paper, its type paper or its settings are missing; InstanceType
        /// relies on this to report null.
        /// </summary>
        public object GetDefaultPropertyInstance()
        {
            if (_printerPaper == null ||
                _printerPaper.PrinterTypePaper == null ||
                _printerPaper.AdvancedSettings == null)
            {
                return null;
            }

            return _printerPaper.AdvancedSettings;
        }

        /// <summary>
        /// "PrinterPaper" yields the paper's settings. "PrinterTypePaper" yields the paper's
        /// settings and then the type's. Any other name throws.
        /// </summary>
        public List<object> GetPropertyInstances(string name)
        {
            List<object> result = new List<object>();

            switch (name)
            {
                case "PrinterPaper":
                    result.Add(_printerPaper.AdvancedSettings);
                    break;

                case "PrinterTypePaper":
                    result.Add(_printerPaper.AdvancedSettings);
                    result.Add(_printerPaper.PrinterTypePaper.AdvancedSettings);
                    break;

                default:
                    throw new NotImplementedException();
            }

            return result;
        }

        #endregion

		#region IPropertyProviderBuilder Members

		/// <summary>
		/// Each right that is handled sets at most one of the two type lists, then jumps to
		/// All_Configurable so that all of them share a single constructor call. Example:
		/// Printer_Only passes a null must-copy list and allow-copy {PrinterTypePaper}, while
		/// All_Configurable passes both lists as null.
		/// </summary>
		IPropertyProvider IPropertyProviderBuilder.GetPropertyProvider(IPropertyProvider defaultProvider)
		{
            List<Type> mustCopyFromBaseTypes = null;
            List<Type> allowCopyFromBaseTypes = null;

			switch (_right)
			{
                case PrinterPaperAccessRight.ReadOnly:
                    mustCopyFromBaseTypes = new List<Type> { typeof(PrinterTypePaper) };
                    goto case PrinterPaperAccessRight.All_Configurable;

                case PrinterPaperAccessRight.Read:
                    mustCopyFromBaseTypes = new List<Type> { typeof(PrinterPaper) };
                    goto case PrinterPaperAccessRight.All_Configurable;

                case PrinterPaperAccessRight.Printer_Only:
                    allowCopyFromBaseTypes = new List<Type> { typeof(PrinterTypePaper) };
                    goto case PrinterPaperAccessRight.All_Configurable;

                case PrinterPaperAccessRight.Printer_Type_Only:
                    allowCopyFromBaseTypes = new List<Type> { typeof(PrinterPaper) };
                    goto case PrinterPaperAccessRight.All_Configurable;

                case PrinterPaperAccessRight.None:
                    allowCopyFromBaseTypes = new List<Type> { typeof(PrinterPaper), typeof(PrinterTypePaper) };
                    goto case PrinterPaperAccessRight.All_Configurable;

                case PrinterPaperAccessRight.All_Configurable:
                    return new InstancePropertyProvider(defaultProvider, mustCopyFromBaseTypes, allowCopyFromBaseTypes);
				
				default:
					throw new NotImplementedException();
			}
		}

		#endregion
	}
}
