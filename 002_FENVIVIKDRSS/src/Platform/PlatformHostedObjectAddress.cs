/*
 * Addresses an object hosted on some platform by pairing that platform's IP end point with the
 * object's Guid. Messages carry these as source and destination, and a reply swaps the two.
 */
using System;
using System.Net;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Summary description for PlatformHostedObjectAddress.
	/// </summary>
	[Serializable]
	public class PlatformHostedObjectAddress
	{
		#region Fields
		private IPEndPoint ipePlatformIPEndPoint;
		/// <summary>
		/// Identifies the object within its platform; the end point alone names only the node.
		/// </summary>
		private Guid guiObjectID;
		#endregion
		
		#region Constructors
		public PlatformHostedObjectAddress(IPEndPoint ipePlatformIPEndPoint, Guid guiObjectID)
		{
			this.ipePlatformIPEndPoint = ipePlatformIPEndPoint;
			this.guiObjectID	   = guiObjectID;
		}

		#endregion
		
		#region Properties
		public System.Net.IPEndPoint PlatformIPEndPoint
		{
			get { return ipePlatformIPEndPoint; }
		}

		public Guid ObjectID
		{
			get { return guiObjectID; }
		}

		#endregion
		
		#region Methods
		public override String ToString()
		{
			return "Platform End-Point: [" + ipePlatformIPEndPoint + "] ; Object ID: [" + guiObjectID + "]";
		}
		#endregion
	}
}
