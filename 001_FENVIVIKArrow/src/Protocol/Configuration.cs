using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Configuration;

using FENVIVIK.Arrow.Protocol.Proxies;

namespace FENVIVIK.Arrow.Protocol
{
	public class Configuration
	{
		private Hashtable nodeIps;
		private Hashtable nodePorts;
		private Hashtable proxyIdentifiers;
		private string nodeName;
		private static Configuration instance=null;

		/// <summary>
		/// The first call fixes the maps for the process; later arguments are ignored.
		/// </summary>
		public static Configuration getInstance(Hashtable sIps, Hashtable sPorts, string nodeName)
		{
			if(instance==null)
			{
				instance=new Configuration(sIps, sPorts, nodeName);
			}
			return instance;
		}
		/// <summary>
		/// Returns null until the three-argument overload has run once.
		/// </summary>
		public static Configuration getInstance()
		{
			return instance;
		}	

		private Configuration(Hashtable sIps, Hashtable sPorts, string nodeName)
		{
			proxyIdentifiers=new Hashtable();
			//get the IP map
			nodeIps=new Hashtable();
			IDictionaryEnumerator de=sIps.GetEnumerator();
			while(de.MoveNext())
			{
				// An unresolvable host is stored as a null address.
				nodeIps.Add(de.Key.ToString(), getIPAddress(de.Value.ToString()));
			}
			//get the port map
			nodePorts=new Hashtable();
			de=sPorts.GetEnumerator();
			while(de.MoveNext())
			{
				// Throws FormatException on a non-numeric port.
				nodePorts.Add(de.Key.ToString(), Int32.Parse(de.Value.ToString()));
			}

			this.nodeName=nodeName;
		}

		public ProxyIdentifier getProxyIdentifier(string piName) //gets the ProxyIdentifier for name piName
		{
			ProxyIdentifier pid;

			if(proxyIdentifiers.ContainsKey(piName))
				pid=(ProxyIdentifier)proxyIdentifiers[piName];
			else
			{
				try
				{
					// An unknown name or missing port throws inside, which is caught and turned
					// into null; null results are not cached, so they are retried.
					ProxyIdentifier newProxyIdentifier=new ProxyIdentifier(piName, new IPEndPoint((IPAddress)nodeIps[piName], (int)nodePorts[piName]));
					proxyIdentifiers.Add(piName, newProxyIdentifier);
					pid=newProxyIdentifier;
				}
				catch(Exception)
				{
					pid=null;
				}
			}
			return pid;
		}

		public ProxyIdentifier getProxyIdentifier(string piName, IPAddress ipAddr, int port) //adds the map and then call the above getProxyIdentifier	
		{
			// Existing mappings are kept; the given address and port apply only to new names.
			if(!nodeIps.ContainsKey(piName) || !nodePorts.ContainsKey(piName)) //if map don't already exist
			{
				nodeIps.Add(piName, ipAddr);
				nodePorts.Add(piName, port);
			}
			return getProxyIdentifier(piName);
		}
	
		/// <summary>
		/// With several names on one endpoint, the smallest by CompareTo wins, for example "A" over
		/// "B"; no match returns "".
		/// </summary>
		public string getNodeName(IPAddress ipAddr, int port) //returns the nodeName based on ip address and port
		{
			IDictionaryEnumerator de=nodePorts.GetEnumerator();
			string retVal="";

			while(de.MoveNext()) //gets the name of the proxy
			{
				string sPort=de.Value.ToString();
				string sName=de.Key.ToString();
				// A name whose host did not resolve has a null IP and matches nothing.
				if((Int32.Parse(sPort)==port) && ipAddr.Equals(nodeIps[sName]))	
					if(retVal.Equals("") || sName.CompareTo(retVal)<0)
						retVal=sName;
			}

			return retVal;
		}

		private IPAddress getIPAddress(string hostName)
		{
			IPAddress ipAddr=null;

			try
			{
				IPHostEntry ipAddrEntry=Dns.Resolve(hostName);
				foreach(IPAddress addr in ipAddrEntry.AddressList)
				{
					// Takes only the first resolved address; the loop exits after one pass.
					ipAddr=addr;
					break;						
				} // end foreach
			} // end try
			catch(SocketException)
			{
			} // end catch

			return ipAddr;
		} // end getIPAddress
	} // end class Configuration
} // end namespace Protocol
