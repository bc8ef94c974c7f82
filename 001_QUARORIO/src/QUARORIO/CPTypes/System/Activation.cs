using System;
using System.Collections.Generic;
using BasicTools;
using BasicTools.Logging;
using QUARORIO.CPTypes.QuarorioResult;
using QUARORIO.CPTypes.PaperSettings;
using QUARORIO.CPTypes.Activation;
using QUARORIO.CP.CaliContainers;
using QUARORIO.CPTypes.FileLoadService;
using QUARORIO.Tools.QuarorioResult;
using QUARORIO.CP.ConsistencyCheck;
using QUARORIO.CP.Printer;

namespace QUARORIO.CPTypes.System
{
	/// <summary>
	/// Base class for activation classes.
	/// </summary>
	/// <typeparam name="T">Type of entity, that will be activated.</typeparam>
	[Log("Update")]
	public abstract class Activation<T> : TraceBase<Activation<T>>, IActivation where T : class, IEntity
	{
		#region Variables

		private IFileLoadService _fileLoadService;
		#endregion Variables

		#region Abstract Methods

		/// <summary>
		/// Gets all entities of type T
		/// </summary>
		/// <returns>All entities.</returns>
		protected abstract List<T> Get();

		/// <summary>
		/// Gets an entity by the specified id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns>The entity with an id equal to <paramref name="id"/>.</returns>
		protected abstract T Get(Guid id);

		/// <summary>
		/// Does a consistency check of a given entity without file checks.
		/// </summary>
		/// <param name="entity">Entity that will be checked.</param>
		/// <returns>IQuarorioResult indicating the success of the check.</returns>
		protected abstract IQuarorioResult CheckConsistency(T entity);

		/// <summary>
		/// Checks if an entity is able to be activated. Is checking file existence.
		/// </summary>
		/// <param name="entity">Entity that will be checked.</param>
		/// <returns>IQuarorioResult indicating the success of the check.</returns>
		protected abstract IQuarorioResult CheckForActivation(T entity);

		/// <summary>
		/// Checks if an entity is able to be actived. Only referencec on other
		/// active entities are checked.
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		protected abstract IQuarorioResult CheckConsistencyBeforeActivation(T entity);

		/// <summary>
		/// Sets the activation status of the entities.
		/// </summary>
		/// <param name="entities">Entities tu set.</param>
		/// <param name="state">Activation state to.set</param>
		protected abstract void SetActivationState(List<T> entities, ActivationStatus state);

		#endregion Abstract Methods

		/// <summary>
		/// Base activation class
		/// </summary>
		/// <param name="fileLoadService">Resolve file references</param>
		public Activation(IFileLoadService fileLoadService)
		{
			_fileLoadService = fileLoadService;
		}

		#region IActivation Members

		/// <summary>
		/// Sets the activation state of all entities given by ids.
		/// </summary>
		/// <param name="ids">List of entity ids.</param>
		/// <param name="status">Activation State to set.</param>
		public void SetActivationState(List<Guid> ids, ActivationStatus status)
		{
			// Ids that resolve to no entity are dropped silently, so unknown ids cause no error.
			List<T> entities = ids.ConvertAll(id => this.Get(id)).FindAll(e => e != null);
			SetActivationState(entities, status);
		}

		/// <summary>
		/// Tries to activate all entities of the generic type T that are not fully active.
		/// </summary>
		/// <param name="fromState">Activates all entities with the given activation state from state to active.</param>
		/// <returns>IQuarorioResult indicating the success of the activation.</returns>
		public IQuarorioResult TryActivate(ActivationStatus fromState)
		{
			// Active is the target state, so asking to activate from Active has nothing to do and
			// succeeds.
			if (fromState == ActivationStatus.Activated) return QuarorioResultFactory.GetSuccess();

			List<T> ents = Get();

			// The Active exclusion is redundant after the early return above but keeps the filter
			// correct on its own.
			ents = ents.FindAll(e => e != null && e.ActivationStatus == fromState && e.ActivationStatus != ActivationStatus.Activated);

			return TryActivate(ents, false, null);
		}

		/// <summary>
		/// Tries to activate the entity given by its guid.
		/// </summary>
		/// <param name="id">Guid of the entity.</param>
		/// <returns>IQuarorioResult indicating the success of the activation.</returns>
		public IQuarorioResult TryActivate(Guid id)
		{
			return TryActivate(new List<Guid>() { id }, false, null);
		}

		/// <summary>
		/// Tries to activate the entities given by their guids.
		/// </summary>
		/// <param name="ids">Guids of the entities.</param>
		/// <param name="eventHandler">Event handler with information about the progress.</param>
		/// <returns>IQuarorioResult indicating the success of the activation.</returns>
		public IQuarorioResult TryActivate(List<Guid> ids, EventHandler<ActivationProgressChangedEventArgs> eventHandler)
		{
			return TryActivate(ids, false, eventHandler);
		}

		/// <summary>
		/// Tries to activate the given entity.
		/// </summary>
		/// <param name="entity">Entity to activate.</param>
		/// <returns>IQuarorioResult indicating the success of the activation.</returns>
		public IQuarorioResult TryActivate(IEntity entity)
		{
			if (!(entity is T)) return QuarorioResultFactory.GetCustomError("Wrong entity type");

			return TryActivate(new List<Guid>() { entity.ID }, false, null);
		}

		/// <summary>
		/// Tries to activate the given entity in passive mode. Passive
		/// mode means no resolving of file references is applied.
		/// </summary>
		/// <param name="id">Id of the entity.</param>
		/// <returns>IQuarorioResult indicating the success of the activation.</returns>
		public IQuarorioResult ActivatePassive (Guid id)
		{
			return TryActivate(new List<Guid>() { id }, true, null);
		}

		/// <summary>
		/// Checks all active entities and sets those that fail the checks
		/// back to not downloaded.
		/// </summary>
		public void CheckActivation()
		{
			// Only fully active entities are rechecked; those in any other state are left
			// untouched.
			List<T> entities = Get().FindAll(e => e != null && e.ActivationStatus == ActivationStatus.Activated);

			List<T> toSetErrorState = new List<T>();

			foreach (T ent in entities)
			{
				// Consistency is checked first; file checks run only when it passes, because ||
				// short-circuits.
				if (!CheckConsistency(ent).Succeeded || !CheckForActivation(ent).Succeeded)
				{
					toSetErrorState.Add(ent);
				}
			}

			// Failing entities are demoted to NotDownloaded rather than a separate error state, so
			// a later TryActivate(NotDownloaded) picks them up again.
			SetActivationState(toSetErrorState, ActivationStatus.NotDownloaded);
		}

		#endregion IActivation Members

		#region Activation

		private IQuarorioResult TryActivate(List<Guid> entityIds, bool passive, EventHandler<ActivationProgressChangedEventArgs> eventHandler)
		{
			// Entities already active are filtered out here, so activating an active id is a
			// silent no-op.
			List<T> copies = entityIds.ConvertAll(id => this.Get(id)).FindAll(e => e != null && e.ActivationStatus != ActivationStatus.Activated);

			return TryActivate(copies, passive, eventHandler);
		}

		/// <summary>
		/// Two-phase activation: first move eligible entities to NotDownloaded, then promote
		/// NotDownloaded ones to Active. The second phase runs on the same list, so entities moved
		/// in phase one are reconsidered in phase two.
		/// </summary>
		IQuarorioResult TryActivate(List<T> copies, bool passive, EventHandler<ActivationProgressChangedEventArgs> eventHandler)
		{
			try
			{
				IQuarorioResult result = TrySetNotDownloaded(copies, eventHandler);

				// The first phase only fails if CorrectResult turns nested check failures into a
				// failed result; in that case nothing is activated.
				if (!result.Succeeded) return result;

				IQuarorioResult nested = ActivateNotDownloaded(copies, passive, eventHandler);

				result.NestedResults.Add(nested);

				// CorrectResult is expected to fold the nested activation result into the overall
				// success flag.
				return QuarorioResultFactory.CorrectResult(result);
			}
			catch (Exception ex)
			{
				// Any exception, including from the file load service or database, is turned into
				// an error result instead of propagating.
				return QuarorioResultFactory.GetErrorFromException(ex);
			}
		}
		private IQuarorioResult TrySetNotDownloaded(List<T> entities, EventHandler<ActivationProgressChangedEventArgs> eventHandler)
		{
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			List<T> toSet = new List<T>();

			foreach (T entity in entities)
			{
				// Active and NotDownloaded entities need no transition; only other states are
				// checked and moved.
				if (entity.ActivationStatus == ActivationStatus.Activated) continue;
				if (entity.ActivationStatus == ActivationStatus.NotDownloaded) continue;

				IQuarorioResult check = CheckConsistency(entity);

				if (!check.Succeeded)
				{
					// An inconsistent entity keeps its current state and its check result is
					// reported; the others still proceed.
					result.NestedResults.Add(check);
					continue;
				}

				Trace(TraceLevels.Verbose, $"{entity.ID} will be set to NotDownloaded");

				toSet.Add(entity);
			}

			// Progress 0-10 covers this phase: 5 after checking, 10 after the state is stored.
			SendProgressEvent(eventHandler, 5);

			SetActivationState(toSet, ActivationStatus.NotDownloaded);

			SendProgressEvent(eventHandler, 10);

			return QuarorioResultFactory.CorrectResult(result);
		}

		private IQuarorioResult ActivateNotDownloaded(List<T> entities, bool passive, EventHandler<ActivationProgressChangedEventArgs> eventHandler)
		{
			IQuarorioResult result = QuarorioResultFactory.GetSuccess();

			List<IEntity> toResolve = new List<IEntity>();
			List<T> toActivate = new List<T>();

			int i = 0;

			foreach (T entity in entities)
			{
				// Entities not moved to NotDownloaded in the first phase end here with a
				// wrong-state error.
				if (entity.ActivationStatus != ActivationStatus.NotDownloaded)
				{
					IQuarorioResult error = QuarorioResultFactory.GetCustomError("Entity has wrong state.");
					result.NestedResults.Add(error);
					continue;
				}

				IQuarorioResult check = CheckConsistencyBeforeActivation(entity);

				if (!check.Succeeded)
				{
					// Entities whose referenced paper or printer types are not active are skipped
					// with only a trace; no nested result is added.
					Trace(TraceLevels.Error, $"{entity.ID}: Inconsistent entity cannot be activated.");
					continue;
				}

				check = CheckForActivation(entity);

				// Checking maps to progress 10-25. Example: with 4 entities, the 2nd reports 10 +
				// (2/4)*15 = 17. The counter only advances for entities that reach this point, so
				// the range may not reach 25.
				SendProgressEvent(eventHandler, 10 + (int)(((double)++i / entities.Count) * 15));

				if (!check.Succeeded)
				{
					// Passive mode never fetches files: the first entity with missing files aborts
					// the whole pass and returns its check result, and entities already collected
					// are not activated.
					if (passive) return check;

					toResolve.Add(entity);
					Trace(TraceLevels.Verbose, $"{entity.ID} will be resolved");
					continue;
				}

				toActivate.Add(entity);

				Trace(TraceLevels.Verbose, $"{entity.ID} will be activated");
			}

			// Fetch progress 0-100 from the service is mapped onto 25-95. Example: 50% reports 25
			// + 0.5*70 = 60. The service is called even when the list is empty.
			if (!_fileLoadService.ResolveFileReferences(toResolve, (s, e) => this.SendProgressEvent(eventHandler, 25 + (int)((e.ProgressPercent / 100d) * 70d))))
			{
				string message = $"Entity file references could not be resolved.{Environment.NewLine}";

				// On failure every entity handed over is listed, because the service reports only
				// overall success.
				toResolve.ForEach(e => message += e.ID.ToString() + " " + e.GetType().Name + " " + e.ToString() + Environment.NewLine);

				Trace(TraceLevels.Critical, message);
				result.NestedResults.Add(QuarorioResultFactory.GetCustomError(message));
			}

			

			SendProgressEvent(eventHandler, 95);

			// Only entities whose files were already present are activated here; resolved entities
			// stay NotDownloaded until a later activation pass rechecks them.
			SetActivationState(toActivate, ActivationStatus.Activated);

			SendProgressEvent(eventHandler, 100);

			// Fails when an entity had the wrong state or its files could not be resolved.
			return QuarorioResultFactory.CorrectResult(result);
		}

		private void SendProgressEvent(EventHandler<ActivationProgressChangedEventArgs> eventHandler, int i)
		{
			// Progress events are raised synchronously on the calling thread, or inside the file
			// service callback.
			if (eventHandler != null) eventHandler(this, new ActivationProgressChangedEventArgs(i));
		}

		#endregion Activation

	}
}
