/*
 * Gives derived classes a field-by-field snapshot and restore. Reading Representation copies each
 * instance field that reflection returns for the runtime type into a Hashtable keyed by field
 * name. Assigning a table writes each entry back into the field of that name.
 */
using System;
using System.Reflection;
using System.Collections;

namespace FENVIVIK.DRSS.ExternalizingObject
{
	/// <summary>
	/// Summary description for ExternalizingObjectBase.
	/// </summary>
	[Serializable()]
	public abstract class ExternalizingObjectBase : MarshalByRefObject, ExternalizingObject
	{
		public ExternalizingObjectBase()
		{
		}


		#region Public Externalizer Methods

		public Hashtable Representation
		{
			get
			{
				FieldInfo[] fi_EOFields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				Hashtable ht_EORepresentation = new Hashtable();

				for (int i = 0; i < fi_EOFields.Length; ++i)
					ht_EORepresentation.Add(fi_EOFields[i].Name, fi_EOFields[i].GetValue(this));

				return ht_EORepresentation;
			}
			set
			{
				foreach (DictionaryEntry de in value)
				{
					// A key that names no such field gives null here, and SetValue then throws.
					// Fields that have no entry in the table keep their values.
					FieldInfo fi_Field = GetType().GetField((String)de.Key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					fi_Field.SetValue(this, de.Value);
				}
			}
		}

		#endregion




	}
}
