using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

namespace FENVIVIK.Arrow.Demo
{
	/// <summary>
	/// Represents a configuration file for a node managed object.
	/// </summary>
	public class NodeFile : ConfigurationFile
	{

		/// <summary>
		/// Creates a NodeFile object.
		/// </summary>
		/// <param name="fName">Name of the file containing the configuration parameters.</param>
		public NodeFile(string fName) : base(fName)
		{
			// Slots 0 to 3 stay null when their element is missing, and callers call ToString on
			// them, so those elements are required.
			result = new object[7];
			object[] res = (object[])result;
			res[0] = null; // port
			res[1] = null; // node name
			res[2] = null; // link
			res[3] = null; // hasResource
			res[4] = new ArrayList(); // treeNeighbors
			res[5] = new Hashtable(); // ip
			res[6] = new Hashtable(); // port
		}


		/// <summary>
		/// Reads the current xml element.
		/// In all cases the reader is positioned in the start element.
		/// </summary>
		/// <param name="reader">The xml element reader.</param>
		protected override void processElement(XmlTextReader reader)
		{
			object[] res = (object[])result;            
			// Each branch reads once to reach the element's text; an empty element leaves the slot
			// unchanged.
			if (reader.Name.Equals("local-platform-port"))
			{                
				if (reader.Read())
					res[0] = reader.Value;
			}
			else if (reader.Name.Equals("name"))
			{                
				if (reader.Read())
					res[1] = reader.Value;
			}
			else if (reader.Name.Equals("link"))
			{                
				if (reader.Read())
					res[2] = reader.Value;
			}
			else if (reader.Name.Equals("has-resource"))
			{                
				if (reader.Read())
					res[3] = reader.Value.ToUpper();
			}
			else if (reader.Name.Equals("tree-neighbor"))
			{                
				// Every tree-neighbor element adds one entry, so repeated names are kept twice.
				if (reader.Read())
					((ArrayList)res[4]).Add(reader.Value);
			}
			else if (reader.Name.Equals("node"))
				addNode(reader, (Hashtable)res[5], (Hashtable)res[6]);
		}

		/// <summary>
		/// Reads the information for a node. This method is called 
		/// when the start element is 'node'
		/// </summary>
		/// <param name="reader">Xml reader.</param>
		/// <param name="ips">Hashtable containing the node's name as the key and the ip as the value.</param>
		/// <param name="ports">Hashtable containing the node's name as the key and the port as the value.</param>
		private void addNode(XmlTextReader reader, Hashtable ips, Hashtable ports)
		{
			string name="", ip="", port="";
			// A node entry must hold exactly three children (name, ip, port) in any order; each
			// pass reads the start tag, its text and the end tag.
			for (int i=0; i < 3; i++)
			{
				if (reader.Read())
				{
					if (reader.Name.Equals("name"))
					{
						reader.Read();
						name = reader.Value;
					}
					else if (reader.Name.Equals("ip"))
					{
						reader.Read();
						ip = reader.Value;
					}
					else if (reader.Name.Equals("port"))
					{
						reader.Read();
						port = reader.Value;
					}
					reader.Read();
				}

			}
			// Hashtable.Add throws on a repeated key, so two node entries with the same name stop
			// parsing.
			ips.Add(name, ip);
			ports.Add(name, port);        
		}

	}
}
