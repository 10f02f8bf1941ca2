/*
 * Name plus endpoint that ProxyCache and Configuration use as the key of a remote object.
 */
using System;
using System.Net;

namespace FENVIVIK.Arrow.Protocol.Proxies
{
	[Serializable]
	public class ProxyIdentifier
	{
		private string name;
		private IPEndPoint endPoint;

		public ProxyIdentifier(string name, IPEndPoint endPoint)
		{
			this.name=name;
			this.endPoint=endPoint;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public IPEndPoint EndPoint
		{
			get
			{
				return endPoint;
			}
		}

		/// <summary>
		/// Overload only, not Object.Equals, so ProxyCache scans its table with this instead of
		/// hashing.
		/// </summary>
		public bool Equals(ProxyIdentifier other)
		{
			if(other==null)
				return false;
			else
				return((name.Equals(other.name)) && (endPoint.Equals(other.endPoint)));
		}
	} // end ProxyIdentifier class
}
