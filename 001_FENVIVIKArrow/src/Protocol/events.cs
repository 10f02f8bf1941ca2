/*
 * Event argument types for the protocol: RequestEventArgs carries a request's destination node,
 * source, requester and mutex name as read-only values, while RsFreeEventArgs and
 * RsReceiveEventArgs carry no data and only signal that their event happened.
 */
using System;

namespace FENVIVIK.Arrow.Protocol
{
	public class RequestEventArgs : EventArgs
	{
		private Node destination;
		private String source;
		private String requester;
		private String mutexName;
		
		/// <summary>
		/// Values are stored as given, with no null checks.
		/// </summary>
		public RequestEventArgs (Node dest, String src, String req, String mtx)
		{
			destination = dest;
			source = src;
			requester = req;
			mutexName = mtx;
		}
		
		public Node Destination
		{
			get { return destination;}
		}

		public String Source
		{
			get { return source;}
		}
		
		public String Requester
		{
			get { return requester;}
		}
		
		public String MutexName
		{
			get { return mutexName;}
		}
	}

	public class RsFreeEventArgs : EventArgs
	{
		public RsFreeEventArgs ()
		{
		}
	}

	public class RsReceiveEventArgs : EventArgs
	{
		public RsReceiveEventArgs ()
		{
		}

	}
}
