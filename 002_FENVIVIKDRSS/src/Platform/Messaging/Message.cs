/*
 * Carries a source address, a destination address and a stack of content layers. MessageContent
 * returns that stack itself rather than a copy, so callers push and pop layers on it directly. The
 * receive chain reads the layers from the top down.
 */
using System;
using System.Collections;

namespace FENVIVIK.DRSS.Platform.Messaging
{
	/// <summary>
	/// Summary description for Message.
	/// </summary>
	[Serializable]
	public class Message
	{
		#region Data Members

		private PlatformHostedObjectAddress phoSourceAddress;
		private PlatformHostedObjectAddress phoDestinationAddress;
		private Stack stkMessageContent;
		
		#endregion

		public Message(PlatformHostedObjectAddress phoSourceAddress, PlatformHostedObjectAddress phoDestinationAddress)
		{
			
			this.phoSourceAddress = phoSourceAddress;
			this.phoDestinationAddress = phoDestinationAddress;
			this.stkMessageContent = new Stack();
		}


		public PlatformHostedObjectAddress SourceAddress
		{
			get
			{
				return phoSourceAddress;
			}
		}

		public PlatformHostedObjectAddress DestinationAddress
		{
			get
			{
				return phoDestinationAddress;
			}
		}

		public Stack MessageContent
		{
			get
			{
				return stkMessageContent;
			}
		}


		#region Object Overriden Methods
		
		/// <summary>
		/// Stack enumeration starts at the most recently pushed item, so content prints top first:
		/// pushing L1 and then L2 gives Content: [L2, L1].
		/// </summary>
		public override String ToString()
		{
			String strResult = "Source Address: [" + phoSourceAddress + "] ; Destination Address: [" + phoDestinationAddress + "] ; ";

			strResult += "Content: [";

			IEnumerator enuContent = stkMessageContent.GetEnumerator();

			if (enuContent.MoveNext())
			{
				strResult += enuContent.Current;

				while (enuContent.MoveNext())
				{
					strResult += ", " + enuContent.Current;
				}
			}

			strResult += "]";

			return strResult;
		}
		
		#endregion
	}
}
