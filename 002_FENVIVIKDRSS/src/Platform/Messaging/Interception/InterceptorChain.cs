/*
 * Keeps an ordered list of interceptors behind a reader-writer lock: registering and removing take
 * the writer lock, while the subclasses run messages through the list under the reader lock, so
 * several messages may pass at once and changes wait for them. Enumerating yields each
 * interceptor's ManagedObjectInformation, not the interceptor itself.
 */
using System;
using System.Collections;
using FENVIVIK.DRSS.ManagedObjects;
using System.Threading;

namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	public abstract class InterceptorChain : ManagedObjectBase, IEnumerable
	{
		protected ArrayList alInterceptors;
		protected ReaderWriterLock rwlLock;


		public InterceptorChain(String strName, String strDescription, Object objSpecification) : base(strName, strDescription, objSpecification)
		{
			alInterceptors = new ArrayList();
			rwlLock = new ReaderWriterLock();
		}


		public int InterceptorCount
		{
			get
			{
				rwlLock.AcquireReaderLock(Timeout.Infinite);

				int intCount = alInterceptors.Count;

				rwlLock.ReleaseReaderLock();

				return intCount;
			}
		}

		/// <summary>
		/// intIndex is the place in run order, from 0 to InterceptorCount; the entry there and
		/// those after it each move one place later.
		/// </summary>
		public void RegisterInterceptor(int intIndex, Object objInterceptor)
		{
			rwlLock.AcquireWriterLock(Timeout.Infinite);

			try
			{
				alInterceptors.Insert(intIndex, objInterceptor);
			}
			finally
			{
				rwlLock.ReleaseWriterLock();
			}
		}

		public void UnregisterInterceptor(int intIndex)
		{
			rwlLock.AcquireWriterLock(Timeout.Infinite);

			try
			{
				alInterceptors.RemoveAt(intIndex);
			}
			finally
			{
				rwlLock.ReleaseWriterLock();
			}
		}


		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return MOIEnumeratorFactory.GetMOIEnumerator(alInterceptors);
		}

		#endregion


	}
}
