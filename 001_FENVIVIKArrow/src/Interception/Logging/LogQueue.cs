/*
 * Keeps log messages in a singly linked list with the newest at the head. addMessage pushes
 * without limit; getLastMessages copies up to the capacity, newest first, and cuts the list after
 * that.
 */
using System.Collections;

namespace FENVIVIK.Arrow.Interception.Logging
{
	/// <summary>
	/// Keeps the most recent log messages, newest first.
	/// </summary>
	public class LogQueue
	{
		private LogItem last;
		private int maxCapacity;
		private int size;

		public LogQueue(int capacity)
		{
			maxCapacity = capacity;
			size = 0;
			this.last = null;
		}

		public void addMessage(string msg)
		{
			// Counts every add and is never lowered.
			size++;            
			LogItem li = new LogItem(msg);
			li.Next = last;
			last = li;


		}

		public ArrayList getLastMessages()
		{
			ArrayList untilMax = new ArrayList();
            
			// With capacity 20 and 25 adds, 20 items are copied and the list is cut after the
			// 21st.
			int untilMaxS = maxCapacity < size ? maxCapacity : size;
			LogItem crt= last;
			for(int i=0; (i< untilMaxS) && (crt != null); 
				crt = crt.Next, i++)
				untilMax.Add(crt.Data);

			// allow gc to collect the rest
			if (crt != null && crt.Next != null)
				crt.Next = null;
			return untilMax;
		}

		public int getSize()
		{
			return size;
		}


		private class LogItem
		{
			private string data;
			private LogItem next;

			public string Data
			{
				get
				{
					return data;
				}
			}

			public LogItem Next
			{
				get
				{
					return next;
				}
				set
				{
					next = value;
				}
			}

			public LogItem(string data)
			{
				this.data = data;
				next = null;
			}

		}
	}
}
