using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Threading;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;

using FENVIVIK.Arrow.Protocol;
using FENVIVIK.Arrow.Protocol.Proxies;


namespace FENVIVIK.Arrow.Protocol
{
	public class Node : MarshalByRefObject
	{	
		private event RsReceiveEventHandler RsReceiveEvent;
		private event RsFreeEventHandler RsFreeEvent;
		private event RequestEventHandler RequestEvent;
		
		/// <summary>
		/// Points toward the current holder; equal to name when this node is the root of the tree.
		/// </summary>
		private string link;
		/// <summary>
		/// "" means nobody is queued; only one waiter is kept, so a second queued requester
		/// replaces the first.
		/// </summary>
		private string nextInQueue;
		private bool hasResource;
		private bool isResourceFree;
		private bool isRequesting;
		private string name;

		private Configuration config;
		private ArrayList treeNeighbors;
		private Platform localPla;

		private NodeForm frm;
		
		// for debugging
		private DebugLog LOG;
		private bool DEBUGGING=false;

		public Node(string name, string linkName, ArrayList treeNeighbors, Configuration config, Boolean hasResource, ref NodeForm frm, DebugLog log) : this(name, linkName, treeNeighbors, config, hasResource, ref frm)
		{
			LOG=log;
			DEBUGGING=true;
		}

		public Node(string name, string linkName, ArrayList treeNeighbors, Configuration config, Boolean hasResource, ref NodeForm frm)
		{
			this.frm=frm;
			this.name=name;
			this.Link=linkName;
			this.localPla=null;
			this.setInitResource(hasResource);
			this.NextInQueue="";
			this.treeNeighbors=treeNeighbors;
			this.config=config;

			// register for events
			RsReceiveEvent+=new RsReceiveEventHandler(receiveEventHandler);
			RsFreeEvent+=new RsFreeEventHandler(freeEventHandler);
			RequestEvent+=new RequestEventHandler(requestEventHandler);

			isRequesting=false;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Link
		{
			get
			{
				return link;
			}

			// Every change is mirrored to the form, so frm must be set before Link is assigned in
			// the constructor.
			set
			{
				link=value;
				frm.setLink(link);
			}
		}

		public Boolean IsRequesting
		{
			get
			{
				return isRequesting;
			}
		}

		/// <summary>
		/// Only a false-to-true change raises RsReceiveEvent, which starts consuming the resource;
		/// assigning through a remote proxy hands the resource over.
		/// </summary>
		public Boolean HasResource
		{
			set
			{
				if(DEBUGGING) LOG.write("Node.HasResource("+value+")");

				Boolean oldResource=hasResource;
				hasResource=value;
				frm.setHasRes(hasResource);
				if(hasResource && !oldResource)
					OnRsReceiveEvent(new RsReceiveEventArgs());
			}
		}


		public void setInitResource(Boolean hasRes) //sets initial state by bypassing RsReceiveEvent or RsFreeEvent
		{
			hasResource=hasRes;
			// Sets the field directly so no RsFreeEvent fires during setup.
			isResourceFree=true; //since either the node has no resource (so no resource and free), or it has the resource which is not in use (so resource is not (really) free) 
			frm.setHasRes(hasResource);
		}

		public void addTreeNeighbor(string nName) //adds a new neighbor to the list for the node
		{
			treeNeighbors.Add(nName);
		}

		public void setLocalPla(ref Platform pl)
		{
			localPla=pl;
		}
		public void requestResource(string sourceName, string requesterName)
		{
			if(DEBUGGING) LOG.write("Node.requestResource("+sourceName+","+requesterName+")");

			// Not the root: forward toward link and point link back at the sender, which reverses
			// the path.
			if(!name.Equals(link))
			{
				string mutexName=Name+"_"+link;
				// The proxy is taken before Link is changed, so the request goes to the old link.
				Node nextNodeProxy=getNodeProxy(link);
				Link=sourceName; //sets the last node that request was generated from
				OnRequestEvent(new RequestEventArgs(nextNodeProxy, name, requesterName, mutexName));
			}
			else 
			{ // if the node has the resource and the resource is free, pass it to the requester
				// The consumption thread frees the resource and serves the queue under the same lock.
				lock(this)
				{
					if(hasResource && isResourceFree)
					{
						// Returning here leaves link, hasResource and the queue unchanged.
						if(Name.Equals(requesterName)) // no need to pass the token to myself
							return;
						// Local state is given up before the remote assignment; if that assignment
						// fails, the resource is taken back and this node stays the root.
						HasResource=false;
						Link=sourceName;
						NextInQueue="";

						Node requesterNodeProxy=getNodeProxy(requesterName);

						string mutexName=Name+"_"+requesterName;
						if(DEBUGGING) LOG.write("Node.requestResource link="+Link+" mtxName="+mutexName+" ");
						try
						{
							requesterNodeProxy.HasResource=true;
						}
						catch(Exception ex)
						{
							if(DEBUGGING) LOG.write("Node.requestResource "+ex.Message+" "+ex.StackTrace);
							Link=name;
							setInitResource(true);
						}
					} 
					else // otherwise queue the request and change the link to the sender who made the request
					{
						// Busy, or holding nothing while link is self: this node becomes the root for
						// the requester, which is served when the resource is freed.
						NextInQueue=requesterName;
						Link=sourceName;
					}
				}
			}
		}

		public void startRequest() //called by window when the "request" button is clicked
		{
			if(DEBUGGING) LOG.write("Node.startRequest()");
			
			frm.setStatus("Requesting");
			if(hasResource && isResourceFree) 
			{
				isRequesting=false;
				isResourceFree=false; //the resource is no longer free
				consumeResource();
			}
			else if(!hasResource && !link.Equals(name) && !isRequesting)
			{
				Node prevNodeProxy=getNodeProxy(link);
				string mtxName=Name+"_"+link;
				isRequesting=true;
				NextInQueue="";
				// Becomes the root at once; later requests arriving here are queued behind its
				// own.
				Link=name;
				OnRequestEvent(new RequestEventArgs(prevNodeProxy, name, name, mtxName));
			}
		}

		/*******************  EVENTS  *******************/

		//raises the event signalling that the resource was received
		protected void OnRsReceiveEvent(RsReceiveEventArgs e)
		{
			if(RsReceiveEvent!=null) 
				RsReceiveEvent(this, e);
		}
		// called when the resource becomes free
		protected void OnRsFreeEvent(RsFreeEventArgs e)
		{
			if(RsFreeEvent!=null) 
				RsFreeEvent(this, e);
		}
		// called when a node sends a request for the resource with the identifying string of the requester as a parameter
		protected void OnRequestEvent(RequestEventArgs e)
		{
			if(RequestEvent!=null) 
				RequestEvent(this, e);
		}

		/*******************  END EVENTS  *******************/

		/*************************   INT PROPERTIES  *******************************/
		private string NextInQueue
		{
			set
			{
				nextInQueue=value;
				frm.setQueue(nextInQueue);
			}
		}

		private Boolean IsResourceFree
		{
			set
			{
				Boolean oldFree=isResourceFree;
				isResourceFree=value;
				if(isResourceFree && !oldFree)
					OnRsFreeEvent(new RsFreeEventArgs());
			}
		}

		/*************************   END INT PROPERTIES  *******************************/

		//returns the proxy for the node identified by pName
		private Node getNodeProxy(string pName)
		{
			try
			{
				ProxyIdentifier proxyId=config.getProxyIdentifier(pName);
				return (Node)ProxyCache.getProxy(proxyId);
			} 
			catch(Exception ex)
			{
				if(DEBUGGING) LOG.write("Node.getNodeProxy "+ex.Message+" "+ex.StackTrace);
				return null;
			} // end catch 
		} // end getNodeProxy

		private void consumeResource()
		{
			frm.setStatus("Consuming resource...");
			// Consumption runs on a separate thread so the caller returns before the 3-second
			// delay ends.
			System.Threading.Thread thr=new System.Threading.Thread(new ThreadStart(wait));
			thr.Start();
		}

		private void wait() //DELAY CONSUMPTION
		{
			System.Threading.Thread.Sleep(3000);
			// Setting this to true raises RsFreeEvent, which passes the resource to any queued
			// node; requestResource reads and queues under the same lock.
			lock(this) IsResourceFree=true;
		}


		/*************************   EVENT HANDLERS  *******************************/

		// called when RsReceiveEvent is fired
		private void receiveEventHandler(object sender, RsReceiveEventArgs e)
		{
			// The resource was just handed over, so it is marked in use before consumption starts.
			IsResourceFree=false;
			isRequesting=false;
			consumeResource();
		}

		// called when RsFreeEvent is fired
		private void freeEventHandler(object sender, RsFreeEventArgs e)
		{			
			frm.enableRequestBtn(true);
			frm.setStatus("");

			// With no waiter the resource stays here, and the next request is served in
			// requestResource.
			if(!nextInQueue.Equals("")) // if there is somebody waiting in the queue
			{
				Node qNode=getNodeProxy(nextInQueue);
				// If no proxy is found, the waiter stays queued and the resource stays here.
				if(qNode!=null)
				{
					string mtxName=Name+"_"+nextInQueue;
					if(DEBUGGING) LOG.write("Node.freeEventHandler qNode="+qNode.Name+" mtxName="+mtxName);
					// The resource is released locally before the handover; a failed remote call
					// takes it back and leaves the waiter queued.
					HasResource=false;
					try
					{
						qNode.HasResource=true;
						NextInQueue="";
					}
					catch(Exception ex)
					{
						if(DEBUGGING) LOG.write("Node.freeEventHandler "+ex.Message+" "+ex.StackTrace);
						setInitResource(true);
					}
				} // end if
			} // end if
		} // end freeEventHandler


		// called when RequestEvent is fired
		private void requestEventHandler(object sender, RequestEventArgs e)
		{
			Node destNode=e.Destination;
			string sourceName=e.Source;
			string requesterName=e.Requester;
			string mtxName=e.MutexName;
			if(DEBUGGING) LOG.write("Node.requestEventHandler dest="+(destNode==null ? "null" : destNode.Name)+" source="+sourceName+" requester="+requesterName+" mtxName="+mtxName);
			// Uses the same sender-and-destination mutex names as Stabilizer, but waits up to 5
			// minutes instead of 60 seconds.
			Mutex nodeMutex=new Mutex(false, mtxName);
			try
			{
				if(!nodeMutex.WaitOne(300000, true)) //time-out after 5 minutes
				{
					if(DEBUGGING) LOG.write("Node.requestEventHandler BUSY_mutex="+mtxName);
					return;
				}
				//Proceed after obtaining mutex:
				try
				{
					destNode.requestResource(sourceName, requesterName);
				}
				catch(Exception ex) 
				{
					if(DEBUGGING) LOG.write("Node.requestEventHandler "+ex.Message+" "+ex.StackTrace);
				}
				nodeMutex.ReleaseMutex();
			}
			finally //always executed, even on exception
			{
				if(nodeMutex != null) //if not disposed already
					nodeMutex.Dispose();
			}
		}// end requestEventHandler

	} // end class Node 
} // end namespace Protocol
