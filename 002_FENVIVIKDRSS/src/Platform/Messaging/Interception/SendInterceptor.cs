/*
 * Base for a step in the send chain that may alter or drop an outgoing message, carrying the ID of
 * the content provider it stands for.
 */
using System;


namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	/// <summary>
	/// Summary description for SendInterceptor.
	/// </summary>
	[Serializable]
	public abstract class SendInterceptor : FENVIVIK.DRSS.ManagedObjects.ManagedObjectBase
	{
		protected Guid guiContentProviderID;


		public SendInterceptor(String strName, String strDescription, Object objSpecification) : base(strName, strDescription, objSpecification)
		{
		}


		public Guid ContentProviderID
		{
			get
			{
				return guiContentProviderID;
			}
		}

		
		/// <summary>
		/// Receives the sending thread's ID; setting msg to null drops the message.
		/// </summary>
		public abstract void InterceptMessage(int intThreadID, ref Message msg);
	}
}
