/*
 * Keeps, as the parse result, the value of the node read right after a log-file-name start tag.
 */
using System;
using System.Xml;

namespace FENVIVIK.Arrow.Demo
{
	/// <summary>
	/// Configuration file for the log interceptor.
	/// </summary>
	public class LogInterceptorFile : ConfigurationFile
	{
		public LogInterceptorFile(string fName):base(fName){}

		public string LogFileName
		{
			get
			{
				// Empty until a log-file-name element has been found.
				return result == null ? "" : result.ToString(); 
			}
		}

		protected override void processElement(XmlTextReader reader)
		{
			if (reader.Name.Equals("log-file-name"))
				if (reader.Read())
					result = reader.Value;
		}
	}
}
