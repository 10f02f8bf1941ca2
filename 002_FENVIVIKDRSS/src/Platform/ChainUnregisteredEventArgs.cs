/*
 * Carries to event handlers the ID of a chain that was unregistered, holding only that Guid, which
 * is set once in the constructor.
 */
using System;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Summary description for ChainUnregisteredEventArgs.
	/// </summary>
	[Serializable]
	public class ChainUnregisteredEventArgs : System.EventArgs
	{
		#region Fields
		private Guid guiChainID;
		
		#endregion
		
		#region Constructors
		public ChainUnregisteredEventArgs(Guid guiChainID)
		{
			this.guiChainID = guiChainID;
		}
		
		#endregion
		
		#region Properties
		public Guid ChainID
		{
			get { return guiChainID; }
		}
		
		#endregion
		
		
		#region Methods
		public override String ToString()
		{
			// The ID prints in Guid's default hyphenated format inside the brackets.
			return "Unregistered Chain: [" + guiChainID + "]";
		}
		
		#endregion
	}
}
