using System;
using System.Collections;

namespace FENVIVIK.Arrow.Interception.Stabilization
{
	/// <summary>
	/// Stores find and observer counters and requester names of the tree neighbors.
	/// </summary>
	public class MessageHistory
	{
		/// <summary>
		/// Number of finds received from parent.
		/// </summary>
		private int parentRcv;
		/// <summary>
		/// Contains key-value pairs (childName, numberOfFindsSent).
		/// </summary>
		private Hashtable childSnd;
		/// <summary>
		/// Contains key-value pairs (childName, numberOfObsSent).
		/// </summary>
		private Hashtable childObs;

		/// <summary>
		/// Maps each neighbor name to the requester name last seen for it; all entries start as
		/// empty strings.
		/// </summary>
		private Hashtable requesterNms;


		/// <summary>
		/// Constructor for MessageHistory class.
		/// </summary>
		/// <param name="childNames">The names of the children.</param>
		/// <param name="localName">Local node's name.</param>
		/// <param name="parentName">Local node's parent's name.</param>
		public MessageHistory(ArrayList childNames, string localName, string parentName)
		{
			parentRcv = 0;
			childSnd = new Hashtable();
			childObs = new Hashtable();
			requesterNms = new Hashtable();
			foreach (string name in childNames)
			{
				childSnd.Add(name, 0);
				childObs.Add(name, 0);
				requesterNms.Add(name, "");
			}
			// A null or empty parent marks the root, so no entry is added for it.
			if (parentName != null && !parentName.Equals(""))
				requesterNms.Add(parentName, "");
		}

		/// <summary>
		/// Child received observer, reset the number of finds received from local node.
		/// </summary>
		/// <param name="name">Child's name.</param>
		public void resetChildObs(string name)
		{
			// The same lock as incrChildSnd and decrChildSnd, which change childObs too.
			lock(childSnd)
			{
				childObs[name] = 0;
			}
		}

		/// <summary>
		/// Child sent find.
		/// </summary>
		/// <param name="name">Child's name.</param>
		public void incrChildSnd(string name)
		{
			// Unknown names are ignored, so calls for non-children change nothing.
			if (childSnd.ContainsKey(name))
				lock(childSnd)
				{                
					// Send and observer counters move together; only resetChildObs separates them.
					childSnd[name] = int.Parse(childSnd[name].ToString()) + 1;
					childObs[name] = int.Parse(childObs[name].ToString()) + 1;
				}
		}

		/// <summary>
		/// Child cancels find.
		/// </summary>
		/// <param name="name">Child's name.</param>
		public void decrChildSnd(string name)
		{
			if (childSnd.ContainsKey(name))
				lock(childSnd)
				{
					// There is no floor, so more cancels than sends make the counters negative.
					childSnd[name] = int.Parse(childSnd[name].ToString()) - 1;
					childObs[name] = int.Parse(childObs[name].ToString()) - 1;
				}
		}

		/// <summary>
		/// Parent sent find.
		/// </summary>
		public void incrParentRcv() { parentRcv++; }

		/// <summary>
		/// Gets number of children finds where local node continues the recovery
		/// for requester determined by this information.
		/// </summary>
		/// <param name="name">Child's name.</param>
		/// <returns>The married find count.</returns>
		public int getChildSnd(string name) { return int.Parse(childSnd[name].ToString());}
		
		/// <summary>
		/// Gets number of child finds that are to be returned to child containing
		/// the local observer.
		/// </summary>
		/// <param name="name">Child's name.</param>
		/// <returns>The unmarried find count.</returns>
		public int getChildObs(string name) { return int.Parse(childObs[name].ToString());}

		/// <summary>
		/// Gets the number of parent finds to be sent to the child corresponding
		/// to local node.
		/// </summary>
		/// <returns>The unmarried find count.</returns>
		public int getParentRcv() { return parentRcv;}

		/// <summary>
		/// Sets the requesterName for this node.
		/// </summary>
		/// <param name="nodeName">The name of the node.</param>
		/// <param name="requesterName">The name of the node's requester.</param>
		public void setRequesterName(string nodeName, string requesterName)
		{
			requesterNms[nodeName] = requesterName;
		}

		/// <summary>
		/// Gets the requesterName for the given node.
		/// </summary>
		/// <param name="nodeName">The name of the node.</param>
		/// <returns>The name of the node's requester.</returns>
		public string getRequesterName(string nodeName)
		{
			// Returns null for a name that was never a neighbor.
			return (string)requesterNms[nodeName];
		}

		/// <summary>
		/// Gets a string representation of this object, showing the 
		/// state of the variables containing information about find and observer
		/// counts.
		/// </summary>
		/// <returns>The string representation of the object.</returns>
		public string printForDebug()
		{
			string str="";

			foreach (System.Collections.DictionaryEntry de in childSnd)
				str+=de.Key + "-" + de.Value + " ";
			foreach (System.Collections.DictionaryEntry de in childObs)
				str+=de.Key + "-" + de.Value + " ";
			return str;
		}
	}
}
