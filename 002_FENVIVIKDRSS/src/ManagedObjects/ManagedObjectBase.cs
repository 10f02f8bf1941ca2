/*
 * Base for objects that carry an identity: each instance holds one ManagedObjectInformation, built
 * in the constructor and exposed read-only, and ToString prints that information.
 */
using System;

namespace FENVIVIK.DRSS.ManagedObjects
{
	/// <summary>
	/// Summary description for ManagedObjectBase.
	/// </summary>
	[Serializable]
	public abstract class ManagedObjectBase : ManagedObject
	{
		#region Private Data Members

		private ManagedObjectInformation moiObjectInformation;

		#endregion



		#region Constructors

		public ManagedObjectBase(Guid guiObjectID, String strName, String strDescription, Object objSpecification)
		{
			moiObjectInformation = new ManagedObjectInformation(guiObjectID, strName, strDescription, objSpecification);
		}

		public ManagedObjectBase(String strName, String strDescription, Object objSpecification)
		{
			// With no ID given a fresh Guid is generated, so two objects built this way with the
			// same name and description still differ.
			moiObjectInformation = new ManagedObjectInformation(Guid.NewGuid(), strName, strDescription, objSpecification);
		}

		#endregion



		#region ManagedObject Members

		public ManagedObjectInformation ObjectInformation
		{
			get
			{
				return moiObjectInformation;
			}
		}

		#endregion
		
		
		#region Object Overriden Methods
		
		public override String ToString()
		{
			return moiObjectInformation.ToString();
		}
		
		#endregion


	}
}
