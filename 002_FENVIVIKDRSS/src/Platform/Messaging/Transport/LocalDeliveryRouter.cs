using System;
using System.Collections;
using System.Threading;

namespace FENVIVIK.DRSS.Platform.Messaging.Transport
{
	/// <summary>
	/// Summary description for LocalDeliveryRouter.
	/// </summary>
	public class LocalDeliveryRouter : MessageReceiver
	{
		/// <summary>
		/// Maps a destination ObjectID to its MessageReceiver. Hashtable.Add throws on an existing
		/// key, so an ID must be unregistered before it is registered again.
		/// </summary>
		private Hashtable htRoutingTable;
		private ReaderWriterLock rwlLock;


		public LocalDeliveryRouter()
		{
			htRoutingTable = new Hashtable();
			rwlLock = new ReaderWriterLock();
		}


		#region IMessageReceiver Members

		public void ReceiveMessage(Message msg)
		{
			rwlLock.AcquireReaderLock(Timeout.Infinite);

			Boolean bDelivered = false;
			MessageReceiver mr = null;

			// Only the destination's ObjectID is looked up. The endpoint part of the address plays
			// no part here.
			if (htRoutingTable.Contains(msg.DestinationAddress.ObjectID))
			{
				mr = (MessageReceiver)htRoutingTable[msg.DestinationAddress.ObjectID];
				
				bDelivered = true;
			}

			rwlLock.ReleaseReaderLock();

			// A destination with no registered receiver makes this throw
			// MessageUndeliverableException, carrying the message.
			if (!bDelivered)
			{
				throw new MessageUndeliverableException(msg);
			}

			// The receiver is called after the lock is released: a call that runs long, throws, or
			// registers or unregisters a receiver itself holds up no registration.
			mr.ReceiveMessage(msg);
		}

		#endregion

		public void RegisterMessageReceiver(Guid guiObjectID, MessageReceiver mrReceiver)
		{
			rwlLock.AcquireWriterLock(Timeout.Infinite);

			try
			{
				htRoutingTable.Add(guiObjectID, mrReceiver);
			}
			finally
			{
				rwlLock.ReleaseWriterLock();
			}
		}

		public void UnregisterMessageReceiver(Guid guiObjectID)
		{
			rwlLock.AcquireWriterLock(Timeout.Infinite);

			// Removing an ID that is not registered does nothing.
			htRoutingTable.Remove(guiObjectID);

			rwlLock.ReleaseWriterLock();
		}
	}
}
