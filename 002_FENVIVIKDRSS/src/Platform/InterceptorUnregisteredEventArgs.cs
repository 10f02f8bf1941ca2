/*
 * Reports that an interceptor was removed from a chain, identified only by chain ID and index,
 * since no interceptor information is carried; both values are set once in the constructor.
 */
using System;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Indicates that an interception chain has unregistered an interceptor from a particular location.
	/// </summary>
	[Serializable]
	public class InterceptorUnregisteredEventArgs : System.EventArgs
	{
		#region Fields
		private Guid guiChainID;
		/// <summary>
		/// The position the interceptor held in the chain; the class does not validate it.
		/// </summary>
		private int  intIndex;

		#endregion
		
		#region Constructors
		public InterceptorUnregisteredEventArgs(Guid guiChainID, int intIndex)
		{
			this.guiChainID			   = guiChainID;
			this.intIndex			   = intIndex;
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
		
		#endregion
		
		#region Methods
		public override String ToString()
		{
			return "Unregistered Interceptor: [Chain: [" + guiChainID + "]; Index: [" + intIndex + "]]";
		}
		
		#endregion
	}
}
