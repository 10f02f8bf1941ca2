/*
 * Raised by the receive chain when a message's content layers do not match its interceptors; it
 * keeps the message so a handler can inspect it.
 */
using System;

namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	/// <summary>
	/// Summary description for UnrecognizedMessageContentException.
	/// </summary>
	[Serializable]
	public class UnrecognizedMessageContentException : Exception
	{
		private Message msgUnrecognizedMessage;


		public UnrecognizedMessageContentException(Message msgUnrecognizedMessage) : base("The message content could not be recognized.")
		{
			this.msgUnrecognizedMessage = msgUnrecognizedMessage;
		}

		/// <summary>
		/// Same as above, but with caller-supplied text in place of the default.
		/// </summary>
		public UnrecognizedMessageContentException(Message msgUnrecognizedMessage, String strMessage) : base(strMessage)
		{
			this.msgUnrecognizedMessage = msgUnrecognizedMessage;
		}


		public Message UnrecognizedMessage
		{
			get
			{
				return msgUnrecognizedMessage;
			}
		}
	}
}
