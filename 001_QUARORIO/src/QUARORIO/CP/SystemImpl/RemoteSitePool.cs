using System;
using System.Collections.Generic;
using System.Linq;
using QUARORIO.CPTypes.System;
using QUARORIO.CPTypes.Interfaces.RemoteProofing;
using QUARORIO.CPTypes.QuarorioResult;
using System.Xml;
using QUARORIO.Db;

namespace QUARORIO.CP.SystemImpl
{
	/// <summary>
	/// This is the implementation of the interface IRemoteSitePool<p/>
	/// Use it to handle RemoteSites, e.g. read - write - remove
	/// </summary>
	/// <remarks>
	/// <list type="">
	/// <listheader>
	/// <term>INTERFACES:</term>
	/// <description>none</description>
	/// </listheader>
	/// </list>
	/// </remarks>
	public class RemoteSitePool : IRemoteSitePool
	{
		#region Fields
		IDbCommon _db;
		Dictionary<Guid, IGMGRemoteSite> _list;
		#endregion

		#region setup
		#region constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db">a CPDatabaseAccessHelper instance (from CPTools)</param>
		public RemoteSitePool(IDbCommon db)
		{
			this._db = db;
			this._list = new Dictionary<Guid, IGMGRemoteSite>();
			this.InitList();
		}
		#endregion constructor
		#endregion setup

		#region IRemoteSitePool implementation
		/// <summary>
		/// This method returns all RemoteSites from the pool
		/// </summary>
		public IGMGRemoteSite[] GetAllRemoteSites()
		{
			// Callers get clones, so edits to returned sites do not change the cache.
			lock (this._list)
			{
				List<IGMGRemoteSite> retVal = new List<IGMGRemoteSite>();
				foreach (IGMGRemoteSite site in this._list.Values)
				{
					retVal.Add((IGMGRemoteSite)site.Clone());
				}
				return retVal.ToArray();
			}
		}

		/// <summary>
		/// This method returns one RemoteSite
		/// </summary>
		/// <returns>a clone of the RemoteSite, or null, if there is no RemoteSite</returns>
		public IGMGRemoteSite GetRemoteSite(Guid id)
		{
			lock (this._list)
			{
				if (this._list.ContainsKey(id))
				{
					return (IGMGRemoteSite)this._list[id].Clone();
				}
			}
			return null;
		}

		/// <summary>
		/// Matches names without regard to case or culture, and returns the first match found.
		/// </summary>
		public IGMGRemoteSite GetRemoteSiteByName(string name)
		{
			lock (this._list)
			{
				foreach (var pair in this._list)
				{
					if (pair.Value.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
					{
						return (IGMGRemoteSite)pair.Value.Clone();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// This method adds a RemoteSite to the Pool or overwrites it, if a
		/// RemoteSite with the given ID already exists.
		/// </summary>
		public IQuarorioResult UpdateRemoteSitePool(IGMGRemoteSite remoteSite)
		{
			// An empty ID is rejected because it cannot identify a stored site.
			bool overWrite = false;
			if (remoteSite == null || remoteSite.ID == Guid.Empty)
			{
				return QuarorioResultFactory.GetCustomError(Localized.Resources.Properties.Resources.Pools_NoObjectToInsert);
			}
			// The cache is updated before the database write and is not rolled back if the write
			// fails, so the two can differ until the next Refresh.
			lock (this._list)
			{
				if (this._list.ContainsKey(remoteSite.ID))
				{
					this._list[remoteSite.ID] = remoteSite;
					overWrite = true;
				}
				else
				{
					this._list.Add(remoteSite.ID, remoteSite);
				}

				if (!this._db.UpdateRemoteSite(remoteSite.GetXml(), overWrite))
				{
					return QuarorioResultFactory.GetCustomError(Localized.Resources.Properties.Resources.RemoteSitePoolWriteToDbFailed);
				}
			}

			return QuarorioResultFactory.GetSuccess();
		}

		/// <summary>
		/// This method removes a RemoteSite from the Pool
		/// </summary>
		public IQuarorioResult RemoveRemoteSite(Guid id)
		{
			if (this._db == null)
			{
				return QuarorioResultFactory.GetErrorFromException(new NullReferenceException("RemoteSitePool: No System"));
			}
			lock (this._list)
			{
				if (!this._list.ContainsKey(id))
				{
					return QuarorioResultFactory.GetCustomError(Localized.Resources.Properties.Resources.Pools_NoObjectToRemove);
				}
				else
				{
					// The cache entry is removed only after the database removal succeeds.
					if (!this._db.RemoveRemoteSite(id))
					{
						return QuarorioResultFactory.GetCustomError(Localized.Resources.Properties.Resources.RemoteSitePoolRemoveFromDbFailed);
					}
					this._list.Remove(id);
				}
			}
			return QuarorioResultFactory.GetSuccess();
		}

		/// <summary>
		/// This method refreshes the RemoteSitePool with data stored in the Database
		/// </summary>
		public IQuarorioResult Refresh()
		{
			// Always reports success, even if the database read fails and the pool is left empty.
			this.InitList();
			return QuarorioResultFactory.GetSuccess();
		}
		#endregion IRemoteSitePool implementation

		#region private methods
		/// <summary>
		/// This method initializes the RemoteSitePool member variable list with
		/// all the data stored in the QUARORIO database
		/// </summary>
		private void InitList()
		{
			if (this._db == null)
			{
				return;
			}
			lock (this._list)
			{
				// The list is cleared first, so a failed or empty database read leaves the pool
				// empty rather than stale.
				this._list.Clear();
				string xml = string.Empty;
				if (this._db.GetRemoteSites(ref xml))
				{
					if (String.IsNullOrEmpty(xml))
					{
						return;
					}
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xml);
					using (XmlNodeList rSites = doc.SelectNodes("RemoteSites/RemoteSite"))
					{
						foreach (XmlNode node in rSites)
						{
							IGMGRemoteSite newSite = new CPTypes.RemoteProofing.QUARORIORemoteSite();
							// Sites whose XML cannot be parsed are skipped. A duplicate ID would
							// make Add throw.
							if (newSite.SetXml(node.OuterXml))
							{
								this._list.Add(newSite.ID, newSite);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This is the extra check methode for CP Admin which can be open older db's.
		/// </summary>
		private IQuarorioResult ValidateRemoteSite(IGMGRemoteSite remoteSite)
		{
			return QuarorioResultFactory.GetSuccess();
		}
		#endregion private methods
	}
}
