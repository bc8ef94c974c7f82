/*
 * Sends activation requests for five entity kinds to per-kind activation handlers, which it builds
 * once from one system's pools. The constructor gives the calibration and standard handlers the
 * same InternalGamut. Several handlers share the calibration, paper and printer-type pools, and
 * all five get the same file load service. The generic methods pick a handler from the type
 * argument through a private lookup and forward the call. Activate(IEntity) picks one from the
 * object's runtime type instead. The two events fire only when a caller invokes the matching Send
 * method.
 */
using QUARORIO.CP;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CP.SpotColors;
using QUARORIO.CP.Standard;
using QUARORIO.CPTypes;
using QUARORIO.CPTypes.Activation;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Printer;
using QUARORIO.CPTypes.System;
using QUARORIO.Caching.Interfaces;
using System;
using System.Collections.Generic;

namespace QUARORIO.CP
{
    public class EntityActivation : IEntityActivation
    {
        #region Private Fields
        /// <summary>
        /// The handlers for each entity kind are set only in the first constructor; nothing else in
        /// the class assigns them.
        /// </summary>
        private SpotColorCheck _spotActivation;
        private StandardCheck _standardActivation;
        private PaperTypeActivation _paperTypeActivation;
        private PrinterTypeActivation _printerTypeActivation;
        private CalibrationActivation _calibrationActivation;
        #endregion private Fields

        #region Getters
        /// <summary>
        /// The null check throws rather than returning null. Only the spot, standard and
        /// calibration handlers are exposed as properties; the paper-type and printer-type handlers
        /// are reached only through the generic methods.
        /// </summary>
        public ISpotColorActivation SpotActivation
        {
            get
            {
                if (_spotActivation == null)
                    throw new NullReferenceException();
                return _spotActivation;
            }
        }

        public IStandardActivation StandardActivation
        {
            get
            {
                if (_standardActivation == null)
                    throw new NullReferenceException();
                return _standardActivation;
            }
        }

        public ICalibrationActivation CalibrationActivation
        {
            get
            {
                if (_calibrationActivation == null)
                    throw new NullReferenceException();
                return _calibrationActivation;
            }
        }
        #endregion Getters

        #region Constructors

        public EntityActivation(IVisitorSystem system, IFileLoadService fileLoadService)
        {
            // Every pool is taken from the same SystemPools instance, so handlers that share a
            // pool work on the same pool object.
            ICaliContainerPool caliPool = system.SystemPools.CaliContainers;
            IPaperPool paperPool = system.SystemPools.PaperPool;
            IPrinterTypePool printerTypePool = system.SystemPools.PrinterTypePool;
            ISpotColorPool spotColorPool = system.SystemPools.SpotColorPool;
            IStandardPool stdPool = system.SystemPools.StdPool;
            // One gamut instance serves both the calibration handler and the standard check.
            InternalGamut gamut = new InternalGamut(system.PathTranslator, system.Interop);
            _calibrationActivation = new CalibrationActivation(caliPool, gamut, paperPool, printerTypePool,
                system.SystemPools.PrinterPool, system.PrinterCalibrationPool, system.SystemDB.DBGUI, fileLoadService);
            _standardActivation = new StandardCheck(stdPool, caliPool, gamut, system.Interop, system.ProductInfo, printerTypePool, paperPool, fileLoadService);
            _spotActivation = new SpotColorCheck(spotColorPool, caliPool, fileLoadService);
            _paperTypeActivation = new PaperTypeActivation(paperPool, fileLoadService);
            _printerTypeActivation = new PrinterTypeActivation(printerTypePool, fileLoadService);
        }

        /// <summary>
        /// Runs the first constructor on the CP system's VisitorSystem, so both constructors build
        /// the same set of handlers.
        /// </summary>
        public EntityActivation(ICPSystem cpSystem, IFileLoadService fileLoadService)
            : this(cpSystem.VisitorSystem, fileLoadService)
        {
        }

        #endregion Constructors

        #region Methods Public

        public IQuarorioResult ActivatePassive<T>(Guid id) where T : IEntity
        {
            return Activation<T>().ActivatePassive(id);
        }

        public IQuarorioResult Activate<T>(Guid id) where T : IEntity
        {
            return Activation<T>().TryActivate(id);
        }

        /// <summary>
        /// The event handler is passed unchanged to the selected handler's TryActivate together
        /// with the id list.
        /// </summary>
        public IQuarorioResult Activate<T>(List<Guid> ids, EventHandler<ActivationProgressChangedEventArgs> eventHandler) where T : IEntity
        {
            return Activation<T>().TryActivate(ids, eventHandler);
        }

        /// <summary>
        /// Deactivate and SetNotDownloaded are fixed-state shortcuts for SetActivationState.
        /// </summary>
        public void Deactivate<T>(List<Guid> ids) where T : IEntity
        {
            Activation<T>().SetActivationState(ids, ActivationStatus.Deactivated);
        }

        public void SetNotDownloaded<T>(List<Guid> ids) where T : IEntity
        {
            Activation<T>().SetActivationState(ids, ActivationStatus.NotDownloaded);
        }

        public void SetActivationState<T>(List<Guid> ids, ActivationStatus state) where T : IEntity
        {
            Activation<T>().SetActivationState(ids, state);
        }

        public IQuarorioResult ActivateNotDownloaded<T>() where T : IEntity
        {
            return Activation<T>().TryActivate(ActivationStatus.NotDownloaded);
        }

        public void CheckActivation<T>() where T : IEntity
        {
            Activation<T>().CheckActivation();
        }

        /// <summary>
        /// The runtime type of entity chooses the handler, so a PaperTypeClass passed as IEntity
        /// reaches the paper-type handler. Any other type yields the "Wrong entity type" error
        /// result, and so does null, because every is test is false for it.
        /// </summary>
        public IQuarorioResult Activate(IEntity entity)
        {
            if (entity is PaperTypeClass)
            {
                return Activation<PaperTypeClass>().TryActivate(entity);
            }
            else if (entity is StandardDetail)
            {
                return Activation<StandardDetail>().TryActivate(entity);
            }
            else if (entity is SpotColorDetail)
            {
                return Activation<SpotColorDetail>().TryActivate(entity);
            }
            else if (entity is CaliContainer)
            {
                return Activation<CaliContainer>().TryActivate(entity);
            }
            else if (entity is PrinterTypeSettings)
            {
                return Activation<PrinterTypeSettings>().TryActivate(entity);
            }
            return QuarorioResultFactory.GetCustomError("Wrong entity type");
        }

        #endregion Methods Public

        #region Events
        public event EventHandler<EventArgs> ActivationStarted;

        /// <summary>
        /// The event is raised only when there are subscribers; with none the call does nothing.
        /// </summary>
        public void SendActivationStartedNotification()
        {
            if (ActivationStarted != null)
                ActivationStarted(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> ActivationEnded;

        public void SendActivationEndedNotification()
        {
            if (ActivationEnded != null)
                ActivationEnded(this, EventArgs.Empty);
        }

        #endregion Events

        #region Methods Private

        /// <summary>
        /// The type argument must equal one of the five entity classes exactly. A type derived from
        /// one of them, or any other IEntity, gets null.
        /// </summary>
        private IActivation Activation<T>() where T : IEntity
        {
            if (typeof(T) == typeof(PaperTypeClass))
            {
                return _paperTypeActivation;
            }
            else if (typeof(T) == typeof(StandardDetail))
            {
                return _standardActivation;
            }
            else if (typeof(T) == typeof(SpotColorDetail))
            {
                return _spotActivation;
            }
            else if (typeof(T) == typeof(CaliContainer))
            {
                return _calibrationActivation;
            }
            else if (typeof(T) == typeof(PrinterTypeSettings))
            {
                return _printerTypeActivation;
            }
            return null;
        }
        #endregion Methods Private
    }
}
