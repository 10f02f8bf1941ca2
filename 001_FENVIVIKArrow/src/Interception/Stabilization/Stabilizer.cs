using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Net;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;
using FENVIVIK.DRSS.Util;

using FENVIVIK.Arrow.Protocol;
using FENVIVIK.Arrow.Protocol.Proxies;


namespace FENVIVIK.Arrow.Interception.Stabilization
{
	public partial class Stabilizer : MarshalByRefObject
	{
		private event RequestEventHandler RequestEvent;
		private Node localNode;
		private string parentName;
		private ArrayList childNode;
		private MessageHistory mHist;

		/// <summary>
		/// One slot per entry of childNode, indexed by the position getChildIndex returns.
		/// </summary>
		private bool[] state;
		private int[] sent;
		private int[] received;
		private long[] epoch;

		//for debugging
		private DebugLog LOG;
		private bool DEBUGGING=false;

        private bool[] firstTime;

		/// <summary>
		/// Same as the four-argument constructor, but also writes debug lines to log.
		/// </summary>
		public Stabilizer(Node localNode, String parentName, ArrayList childNode, MessageHistory mh, DebugLog log) : this(localNode, parentName, childNode, mh)
		{
			LOG=log;
			DEBUGGING=true;
		}

		public Stabilizer(Node localNode, String parentName, ArrayList childNode, MessageHistory mh)
		{
			// All per-child arrays are sized once from the child count; children added to the list
			// later have no slot.
			int cSize=childNode.Count;
			this.localNode=localNode;
			this.parentName=parentName;
			this.childNode=childNode;
			this.mHist=mh;

			state=new bool[cSize];
			epoch=new long[cSize];
			sent=new int[cSize];
			received=new int[cSize];
            firstTime=new bool[cSize];
			

			// create and init
			for(int i=0;i<cSize;i++)
			{
				state[i]=false;
				epoch[i]=0;
				sent[i]=0;
				received[i]=0;
                firstTime[i]=true;
			}

			// register for RequestEvent
			RequestEvent+=new RequestEventHandler(requestEventHandler);

			// Runs schedule on a lowest-priority background thread, so it never keeps the process
			// alive on exit.
			Thread schedThread=new Thread(new ThreadStart(schedule));
			schedThread.IsBackground=true;
			schedThread.Priority=ThreadPriority.Lowest;
			schedThread.Start();
		}

		private Stabilizer()
		{
		}

		public bool nodeIsWaiting()
		{
			return localNode.IsRequesting;
		}

		/// <summary>
		/// Called by StabRInterceptor for every incoming requestResource. A find from the parent is
		/// counted; returns false when the node already points back at the sender, because that
		/// find repeats one that already arrived.
		/// </summary>
		public bool receiveFind(string sourceName, string requesterName)
		{
			if(DEBUGGING) LOG.write("Stabilizer.receiveFind("+sourceName+","+requesterName+")");
			if(sourceName.Equals(parentName))
			{
				mHist.incrParentRcv();
				mHist.setRequesterName(sourceName, requesterName);
			}
			return !sourceName.Equals(localNode.Link);
		}

		/// <summary>
		/// Called by the parent's stabilizer; answers with the number of finds received from the
		/// parent.
		/// </summary>
		public int receiveObserver(string senderName)
		{
			return mHist.getParentRcv();
		}

		/// <summary>
		/// Every few seconds compares, for each child, the finds sent to it with the finds its
		/// stabilizer has received. A find in flight is missing for one round at most, so a
		/// shortfall that stays unchanged for two rounds is a lost find, and it is sent again once.
		/// </summary>
		private void schedule()
		{
			while(true)
			{
				Thread.Sleep(2000);
				for(int i=0;i<childNode.Count;i++)
				{
					string child=(string)childNode[i];
					try
					{
						int rcv=getStabProxy(child).receiveObserver(localNode.Name);
						int snd=mHist.getChildSnd(child);
						if(DEBUGGING && firstTime[i]) LOG.write("Stabilizer.schedule child="+child+" answers");
						firstTime[i]=false;
						epoch[i]++;
						if(snd>rcv && state[i] && sent[i]==snd && received[i]==rcv)
						{
							if(DEBUGGING) LOG.write("Stabilizer.schedule round="+epoch[i]+" lost find to "+child+", sending again");
							state[i]=false;
							OnRequestEvent(new RequestEventArgs(getNodeProxy(child), localNode.Name,
								mHist.getRequesterName(child), localNode.Name+"_"+child));
						}
						else
						{
							state[i]=snd>rcv;
							sent[i]=snd;
							received[i]=rcv;
						}
					}
					catch(Exception ex)
					{
						if(DEBUGGING) LOG.write("Stabilizer.schedule child="+child+" "+ex.Message);
					}
				}
			}
		}

		protected void OnRequestEvent(RequestEventArgs e)
		{
			if(RequestEvent!=null) 
				RequestEvent(this, e);
		}

		//returns the position of the child named name, or -1 if it is not a child
		private int getChildIndex(string name)
		{
			for(int i=0;i<childNode.Count;i++)
				if(((string)childNode[i]).Equals(name))
					return i;
			return -1;
		}

		//returns the proxy for the node identified by nodeName
		private Node getNodeProxy(string nodeName)
		{
			ProxyIdentifier proxyId=Configuration.getInstance().getProxyIdentifier(nodeName);
			return (Node)ProxyCache.getProxy(proxyId);
		}

		//returns the proxy for the stabilizer hosted with the node identified by nodeName
		private Stabilizer getStabProxy(string nodeName)
		{
			ProxyIdentifier nodeId=Configuration.getInstance().getProxyIdentifier(nodeName);
			// The stabilizer proxy is registered under the node name plus "Stab" at that node's
			// own endpoint, so the node must already be configured.
			ProxyIdentifier stabId=Configuration.getInstance().getProxyIdentifier(nodeName+"Stab", nodeId.EndPoint.Address, nodeId.EndPoint.Port);
			return (Stabilizer)ProxyCache.getProxy(stabId);
		}

		// called when RequestEvent is fired
		private void requestEventHandler(object sender, RequestEventArgs e)
		{
			Node destNode=e.Destination;
			string sourceName=e.Source;
			string requesterName=e.Requester;
			string mtxName=e.MutexName;
			if(DEBUGGING) LOG.write("Stabilizer.requestEventHandler dest="+destNode.Name+" source="+sourceName+" requester="+requesterName+" mtxName="+mtxName);
			// Named mutexes are shared across processes on the machine, so one name per sender and
			// destination pair serializes requests along that link.
			Mutex nodeMutex=new Mutex(false, mtxName);
			try
			{
				// A request that waits over 60 seconds is dropped without being sent and without
				// touching the message history.
				if(!nodeMutex.WaitOne(60000, true)) //time-out after 60 seconds
				{
					if(DEBUGGING) LOG.write("Stabilizer.requestEventHandler BUSY_mutex="+mtxName);
					return;
				}
				//Proceed after obtaining mutex:
				try
				{
					destNode.requestResource(sourceName, requesterName);
				}
				catch(Exception ex) 
				{
					if(DEBUGGING) LOG.write("Stabilizer.requestEventHandler "+ex.Message+" "+ex.StackTrace);
				}
				nodeMutex.ReleaseMutex();

				// Reached even when the remote call threw, because that exception is caught above.
				mHist.decrChildSnd(destNode.Name); //transmit successful
			}
			finally //always executed, even on exception
			{
				if(nodeMutex != null) //if not disposed already
					nodeMutex.Dispose();
			}
		}
	} // end class Stabilizer
} // end namespace
