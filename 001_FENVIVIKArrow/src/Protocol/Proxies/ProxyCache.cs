using System;
using System.Collections;
using System.Net;

using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.Arrow.Protocol.Proxies
{
	public class ProxyCache
	{
		/// <summary>
		/// Process-wide cache keyed by ProxyIdentifier; searched by linear scan because
		/// ProxyIdentifier does not override Equals(object) or GetHashCode.
		/// </summary>
		private static Hashtable proxy=new Hashtable();
		private static Platform localPla;
		private static Guid sicGuid;
		private static Guid ricGuid;

		public static Platform LocalPlatform
		{
			set
			{
				localPla=value;
			}
		}
		
        public static Guid SICGuid
        {
            set
            {
                sicGuid = value;
            } // end set
        } // end SICGuid

        public static Guid RICGuid
        {
            set
            {
                ricGuid = value;
            } // end set
        } // end RICGuid

		public ProxyCache()
		{
		}

		/// <summary>
		/// Returns null when the object is not found remotely or any lookup fails; failures are not
		/// cached, so the next call retries.
		/// </summary>
		public static Object getProxy(ProxyIdentifier id)
		{
			IDictionaryEnumerator de=proxy.GetEnumerator();
			while(de.MoveNext())
				if(((ProxyIdentifier)de.Key).Equals(id))
					return de.Value;
			//if reach here, then proxy not in cache
			try
			{
				// LocalPlatform, SICGuid and RICGuid must be set before the first cache miss.
				PlatformHostedObjectAddress ssrAddr=new PlatformHostedObjectAddress(id.EndPoint, PlatformStubSkeletonRegistry.SS_REGISTRY_ID);
				PlatformStubSkeletonRegistry ssRegProxy=(PlatformStubSkeletonRegistry)localPla.StubSkeletonRegistry.GetActiveObjectProxy(ssrAddr, typeof(PlatformStubSkeletonRegistry));
				// Only the first matching object is used.
				IEnumerator enumer=ssRegProxy.GetMatchingActiveObjects(id.Name);
				if(enumer.MoveNext())
				{
					FENVIVIK.DRSS.ManagedObjects.ManagedObjectInformation moi=(FENVIVIK.DRSS.ManagedObjects.ManagedObjectInformation)enumer.Current;
					PlatformHostedObjectAddress paddr=new PlatformHostedObjectAddress(id.EndPoint, moi.ObjectID);
														
					// The first proxy only discovers the runtime type (GetType invoked through
					// reflection is sent to the remote object); the second is built with the
					// interceptor guids so calls through it pass the interceptor chain.
					object nodeProxy=localPla.StubSkeletonRegistry.GetActiveObjectProxy(paddr, typeof(MarshalByRefObject));
					nodeProxy=localPla.StubSkeletonRegistry.GetActiveObjectProxy(paddr, (Type)typeof(object).GetMethod("GetType").Invoke(nodeProxy, null), sicGuid, ricGuid); 

					proxy.Add(id, nodeProxy);
					return nodeProxy;
				}
			}
			catch(Exception)
			{
			}
			return null;
		}
	}
}
