/*
 * Keeps, per target object ID, the call entries logged against that target and notifies
 * subscribers after each one. Logging, listing IDs and removing entries all lock on the instance,
 * so several interceptors can log while a reader drains one target's entries at a time. As a
 * MarshalByRefObject, callers in other application domains reach it through a proxy.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

using FENVIVIK.DRSS;

namespace FENVIVIK.CallTracking
{
	public class CallLog : MarshalByRefObject
	{
		#region Fields

		/// <summary>
		/// Maps a target ObjectID Guid to an ArrayList of its entries in logging order; a key
		/// appears with its first entry and leaves when RemoveLogEntries takes it.
		/// </summary>
		private Hashtable			htIDToLogMap;

		#endregion

		#region Constructors

		public CallLog ()
		{
			this.htIDToLogMap = new Hashtable();
		}

		#endregion

		#region Properties

		public Guid[] TargetIDs
		{
			get
			{
				Guid[]	guiResult;

				lock(this)
				{
					guiResult = new Guid[this.htIDToLogMap.Count];

					this.htIDToLogMap.Keys.CopyTo(guiResult, 0);

					return guiResult;
				}
			}
		}

		#endregion
	
		#region Methods

		public void LogCall (CallLogEntry cleLogEntry)
		{
			lock(this)
			{
				if (!this.htIDToLogMap.ContainsKey(cleLogEntry.TargetAddress.ObjectID))
				{
					this.htIDToLogMap.Add(cleLogEntry.TargetAddress.ObjectID, new ArrayList());
				}

				((ArrayList)(this.htIDToLogMap[cleLogEntry.TargetAddress.ObjectID])).Add(cleLogEntry);
			}

			// The event is raised outside the lock so slow or remote handlers do not block other
			// loggers; the handlers are read once, so one removed meanwhile cannot leave null.
			CallLoggedEventDelegate evtHandlers = this.evtCallLoggedEvent;
			if (evtHandlers != null)
			{
				evtHandlers(this, new CallLoggedEventArgs(cleLogEntry));
			}
		}

		public ICollection RemoveLogEntries (Guid guiTargetID)
		{
			ICollection		icResult;

			lock(this)
			{
				if (this.htIDToLogMap.ContainsKey(guiTargetID))
				{
					icResult = (ICollection)(this.htIDToLogMap[guiTargetID]);

					// The caller gets the list itself, and the next call logged for this ID starts
					// a new one.
					this.htIDToLogMap.Remove(guiTargetID);

					return icResult;
				}
				else
				{
					return new ArrayList(0);
				}
			}
		}

		#endregion

		#region Events

		private CallLoggedEventDelegate		evtCallLoggedEvent;
		public event CallLoggedEventDelegate CallLoggedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.evtCallLoggedEvent += value;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.evtCallLoggedEvent -= value;
			}
		}

		#endregion
	}
}
