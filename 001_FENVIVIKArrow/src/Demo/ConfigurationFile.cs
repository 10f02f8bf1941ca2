using System;
using System.Xml;

namespace FENVIVIK.Arrow.Demo
{
	/// <summary>
	/// Base class for parsing configuration files for managed objects and interceptors.
	/// </summary>
	public abstract class ConfigurationFile
	{	
		/// <summary>
		/// Contains the result of parsing the configuration file.
		/// </summary>
		protected object result;
		/// <summary>
		/// The name of the file.
		/// </summary>
		private string fileName;

		/// <summary>
		/// Creates a ConfigurationFile object.
		/// </summary>
		/// <param name="fName">Name of the configuration file.</param>
		public ConfigurationFile(string fName)
		{
			fileName = fName;
			result = null;
		}


		/// <summary>
		/// Reads a configuration file for a managed object or interceptor.
		/// </summary>        
		/// <returns>The result of parsing the configuration file.</returns>
		public object readConfigFile()
		{
			XmlTextReader reader=null;
			string startEl;
			bool res;            

			try
			{
				reader = new XmlTextReader(fileName);
				// Clearing the resolver means no external entities or DTDs are fetched.
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				startEl = "";
				for(res= reader.Read();res; res = reader.Read())
				{
					if(reader.NodeType == XmlNodeType.Element)
					{                        
						startEl = reader.Name;
						// The root elements xml and app-properties are skipped, and the parsing
						// continues into their children.
						if (!startEl.ToLower().Equals("xml") && !startEl.ToLower().Equals("app-properties") 
							&& !startEl.Equals("") && startEl != null)
						{                            
							processElement(reader);
							// This read steps past the value processElement left the reader on, so
							// the loop's own read moves on to the next node.
							res = reader.Read();
						}
					}
				}
			}

			catch(System.IO.FileNotFoundException) 
			{ 
				// Both IO errors become a plain Exception, so callers cannot tell them apart by
				// type.
				throw new Exception("Config file " + fileName + " does not exist in directory " +
					System.Environment.CurrentDirectory + "."); 
			}
			catch(System.IO.IOException)
			{
				throw new Exception("Error reading file " + fileName + "."); 
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
			return result;
		}

		/// <summary>
		/// Reads the current xml element.
		/// In all cases the reader is positioned in the start element.
		/// </summary>
		/// <param name="reader">Xml element reader.</param>
		protected abstract void processElement(XmlTextReader reader);	

	}
}
