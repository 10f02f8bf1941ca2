using System;
using System.Xml;
using System.Collections;


namespace FENVIVIK.Arrow.Demo
{
	/// <summary>
	/// Encapsulates an xml configuration file for StabRInterceptor.
	/// </summary>
	public class StabRInterceptorFile : ConfigurationFile
	{
		/// <summary>
		/// Creates a StabRInterceptorFile.
		/// </summary>
		/// <param name="fName">Name of the configuration file.</param>
		public StabRInterceptorFile(string fName):base(fName)
		{
			result = new object[2];
			object[] res = (object[])result;
			// The parent stays null when the element is missing; the driver turns that into an
			// empty string for the stabilizer.
			res[0] = null; // parent
			res[1] = new ArrayList(); // children
		}

		/// <summary>
		/// Reads the configuration parameters from the xml configuration file.
		/// In all cases the reader is positioned in the start element.
		/// </summary>
		/// <param name="reader">The xml object reader.</param>
		protected override void processElement(XmlTextReader reader)
		{
			object[] res = (object[])result;
			if (reader.Name.Equals("parent"))
			{                
				if (reader.Read())
					res[0] = reader.Value;
			}
			else if(reader.Name.Equals("child"))
			{                
				// Children are kept in file order, with duplicates kept too.
				if (reader.Read())
					((ArrayList)res[1]).Add(reader.Value);
			}
		}

	}
}
