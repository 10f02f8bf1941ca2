using System.Xml;
using FENVIVIK.Arrow.Demo;

namespace FENVIVIK.Arrow.Interception.FaultInjection
{
	/// <summary>
	/// Configuration file for the fault injector.
	/// </summary>
	public class FaultInjectorFile : ConfigurationFile
	{
		public FaultInjectorFile(string fName):base(fName){}

		/// <summary>
		/// No element is read, so readConfigFile returns null for this file.
		/// </summary>
		protected override void processElement(XmlTextReader elem)
		{
		
		}
	}
}
