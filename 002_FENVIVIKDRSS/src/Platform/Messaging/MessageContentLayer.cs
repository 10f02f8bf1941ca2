/*
 * Pairs one layer of message content with the ID of the provider that produced it.
 */
using System;

namespace FENVIVIK.DRSS.Platform.Messaging
{
	/// <summary>
	/// Summary description for MessageContentLayer.
	/// </summary>
	[Serializable]
	public class MessageContentLayer
	{
		#region Data Members

		private Object objLayerContent;
		/// <summary>
		/// Compared by value with ReceiveInterceptor.ContentConsumerID, layer by layer from the top
		/// of the stack, when the receive chain checks a message.
		/// </summary>
		private System.Guid guiContentProviderID;

		#endregion

		public MessageContentLayer(Object objLayerContent, Guid guiContentProviderID)
		{
			this.objLayerContent = objLayerContent;
			this.guiContentProviderID = guiContentProviderID;
		}


		public Object LayerContent
		{
			get
			{
				return objLayerContent;
			}
		}

		public Guid ContentProviderID
		{
			get
			{
				return guiContentProviderID;
			}
		}


		#region Object Overriden Methods
		
		public override String ToString()
		{
			return "Content: [" + objLayerContent + "] ; Provider ID: [" + guiContentProviderID + "]";
		}
		
		#endregion
	}
}
