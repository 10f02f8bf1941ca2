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
			rwlLock.AcquireReaderLock(0);

			Boolean bDelivered = false;

			if (htRoutingTable.Contains(msg.DestinationAddress.ObjectID))
			{
				MessageReceiver mr = (MessageReceiver)htRoutingTable[msg.DestinationAddress.ObjectID];

				mr.ReceiveMessage(msg);
				
				bDelivered = true;
			}

			rwlLock.ReleaseReaderLock();

			if (!bDelivered)
			{
				throw new MessageUndeliverableException(msg);
			}
		}

		#endregion

		public void RegisterMessageReceiver(Guid guiObjectID, MessageReceiver mrReceiver)
		{
			htRoutingTable.Add(guiObjectID, mrReceiver);
		}

		public void UnregisterMessageReceiver(Guid guiObjectID)
		{
			rwlLock.AcquireWriterLock(0);

			htRoutingTable.Remove(guiObjectID);

			rwlLock.ReleaseWriterLock();
		}
	}
}
