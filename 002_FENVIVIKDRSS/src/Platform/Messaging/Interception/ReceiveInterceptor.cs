/*
 * Base for a step in the receive chain that may alter or drop an incoming message, tagged with the
 * ID of the content provider whose layer it consumes.
 */
using System;


namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	/// <summary>
	/// Summary description for ReceiveInterceptor.
	/// </summary>
	[Serializable]
	public abstract class ReceiveInterceptor : FENVIVIK.DRSS.ManagedObjects.ManagedObjectBase
	{
		protected Guid guiContentConsumerID;


		public ReceiveInterceptor(String strName, String strDescription, Object objSpecification) : base(strName, strDescription, objSpecification)
		{
		}


		public Guid ContentConsumerID
		{
			get
			{
				return guiContentConsumerID;
			}
		}


		/// <summary>
		/// The implementation may replace msg, or set it to null to stop the chain and drop the
		/// message.
		/// </summary>
		public abstract void InterceptMessage(ref Message msg);
	}
}
