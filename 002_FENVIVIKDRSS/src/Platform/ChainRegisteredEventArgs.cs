/*
 * Carries the information of a newly registered chain to event handlers; the reference is set once
 * in the constructor and read through a get-only property.
 */
using System;

using FENVIVIK.DRSS.ManagedObjects;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Summary description for ChainRegisteredEventArgs.
	/// </summary>
	[Serializable]
	public class ChainRegisteredEventArgs : System.EventArgs
	{
		#region Fields
		ManagedObjectInformation moiChainInformation;
		
		#endregion
		
		#region Constructors
		public ChainRegisteredEventArgs(ManagedObjectInformation moiChainInformation)
		{
			this.moiChainInformation = moiChainInformation;
		}

		#endregion
		
		#region Properties
		public ManagedObjectInformation ChainInformation
		{
			get { return moiChainInformation; }
		}
		
		#endregion
		
		#region Methods
		public override String ToString()
		{
			// A null information object concatenates as an empty string, giving "Registered Chain:
			// []".
			return "Registered Chain: [" + moiChainInformation + "]";
		}
		
		#endregion
	}
}
