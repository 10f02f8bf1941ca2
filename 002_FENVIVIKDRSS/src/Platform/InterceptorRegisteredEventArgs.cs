/*
 * Reports that an interceptor was registered, naming the chain by its ID, the position within that
 * chain, and the interceptor's information. All three values are set once in the constructor and
 * only read afterwards.
 */
using System;

using FENVIVIK.DRSS.ManagedObjects;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Indicates that an interception chain has registered an interceptor at a particular location.
	/// </summary>
	[Serializable]
	public class InterceptorRegisteredEventArgs : System.EventArgs
	{
		#region Fields
		private Guid guiChainID;
		/// <summary>
		/// Position of the interceptor in the chain as passed by the caller; no range check is made
		/// here.
		/// </summary>
		private int  intIndex;
		private ManagedObjectInformation moiInterceptorInformation;

		#endregion
		
		#region Constructors
		public InterceptorRegisteredEventArgs(Guid guiChainID, int intIndex, ManagedObjectInformation moiInterceptorInformation)
		{
			this.guiChainID			   = guiChainID;
			this.intIndex			   = intIndex;
			this.moiInterceptorInformation = moiInterceptorInformation;
		}
		
		#endregion
		
		#region Properties
		public Guid ChainID
		{
			get { return guiChainID; }
		}
		
		public int Index
		{
			get { return intIndex; }
		}
		
		public ManagedObjectInformation InterceptorInformation
		{
			get { return moiInterceptorInformation; }
		}
			
		#endregion

		#region Methods
		public override String ToString()
		{
			// Gives, for example, "Interceptor Registered: [info]; Chain: [id]; Index: [2]".
			return "Interceptor Registered: [" + moiInterceptorInformation +
				   "]; Chain: [" + guiChainID + "]; Index: [" + intIndex + "]";
		}

		#endregion
	}
}
