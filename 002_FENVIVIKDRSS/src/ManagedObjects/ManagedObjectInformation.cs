/*
 * Holds an object's ID, name, description and specification; the fields are set only in the
 * constructor and read through getters, and this is the record ManagedObjectBase carries and the
 * interceptor chains enumerate.
 */
using System;

namespace FENVIVIK.DRSS.ManagedObjects
{
	/// <summary>
	/// Summary description for ManagedObjectInformation.
	/// </summary>
	[Serializable]
	public class ManagedObjectInformation
	{
		#region Data Members

		private Guid guiObjectID;
		private String strName;
		private String strDescription;
		private Object objSpecification;

		#endregion



		#region Constructor

		public ManagedObjectInformation(Guid guiObjectID, String strName, String strDescription, Object objSpecification)
		{
			this.guiObjectID = guiObjectID;
			this.strName = strName;
			this.strDescription = strDescription;
			this.objSpecification = objSpecification;
		}

		#endregion


		#region Public Methods

		public Guid ObjectID
		{
			get
			{
				return guiObjectID;
			}
		}

		public String Name
		{
			get
			{
				return strName;
			}
		}

		public String Description
		{
			get
			{
				return strDescription;
			}
		}

		public Object Specification
		{
			get
			{
				return objSpecification;
			}
		}


		#region Object Overriden Methods

		public override String ToString()
		{
			// A null name, description or specification prints as empty brackets, e.g. Name: [],
			// because string concatenation treats null as an empty string.
			return "Object ID: [" + guiObjectID + "] ; Name: [" + strName + "] ; Description: [" + strDescription + "] ; Specification: [" + objSpecification + "]";
		}

		#endregion


		#endregion



	}
}
