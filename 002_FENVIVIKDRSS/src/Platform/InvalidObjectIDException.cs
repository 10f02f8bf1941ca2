using System;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Indicates that the system could not resolve a particular ID number to a local message handler.
	/// </summary>
	[Serializable]
	public class InvalidObjectIDException : Exception
	{
		#region Fields
		private Guid guiObjectID;
		
		#endregion
		
		#region Constructors
		/// <summary>
		/// Keeps the ID that could not be resolved so handlers can read it from ObjectID.
		/// </summary>
		public InvalidObjectIDException(Guid guiObjectID)
			: base("The specified object ID could not be associated with an object instance.")
		{
			this.guiObjectID = guiObjectID;
		}
		
		public InvalidObjectIDException(Guid guiObjectID, String strMessage)
			: base(strMessage)
		{
			this.guiObjectID = guiObjectID;
		}

		#endregion
		
		#region Properties
		public Guid ObjectID
		{
			get { return guiObjectID; }
		}
		
		#endregion
	}
}
