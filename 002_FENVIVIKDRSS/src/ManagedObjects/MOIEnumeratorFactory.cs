/*
 * Enumerates the ManagedObjectInformation of each ManagedObject in a collection; they are gathered
 * first into a new list, so later changes to the source leave the enumerator unaffected.
 */
using System.Collections;

namespace FENVIVIK.DRSS.ManagedObjects
{
	/// <summary>
	/// Summary description for MOIEnumeratorFactory.
	/// </summary>
	public class MOIEnumeratorFactory
	{
		private MOIEnumeratorFactory()
		{
		}


		public static IEnumerator GetMOIEnumerator(IEnumerable enuManagedObjects)
		{
			ArrayList alMOIs = new ArrayList();

			foreach (ManagedObject mo in enuManagedObjects)
				alMOIs.Add(mo.ObjectInformation);

			return alMOIs.GetEnumerator();
		}
	}
}
