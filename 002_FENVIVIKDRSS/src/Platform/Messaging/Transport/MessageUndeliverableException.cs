/*
 * Raised by LocalDeliveryRouter when no receiver is registered under a message's destination
 * object ID; it keeps the message for the handler.
 */
using System;

namespace FENVIVIK.DRSS.Platform.Messaging.Transport
{
	/// <summary>
	/// Summary description for MessageUndeliverableException.
	/// </summary>
	[Serializable]
	public class MessageUndeliverableException : Exception
	{
		private Message msgUndeliverableMessage;


		public MessageUndeliverableException(Message msgUndeliverableMessage) : base("The specified message could not be delivered.")
		{
			this.msgUndeliverableMessage = msgUndeliverableMessage;
		}

		public MessageUndeliverableException(Message msgUndeliverableMessage, String strMessage) : base(strMessage)
		{
			this.msgUndeliverableMessage = msgUndeliverableMessage;
		}


		/// <summary>
		/// Returns the message given to the constructor, as the router received it.
		/// </summary>
		public Message UndeliverableMessage
		{
			get
			{
				return msgUndeliverableMessage;
			}
		}
	}
}
