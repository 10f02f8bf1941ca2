using System;
using System.Collections;
using System.Windows.Forms;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.Arrow.Demo;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.Arrow.Protocol.Proxies;
using FENVIVIK.Arrow.Interception.Logging;
using FENVIVIK.Arrow.Interception.Stabilization;
using FENVIVIK.Arrow.Interception.FaultInjection;
using FENVIVIK.DRSS.ManagedObjects;


namespace FENVIVIK.Arrow.Demo
{
	/// <summary>
	/// Driver for the DRSS example that uses arrow.
	/// </summary>
	public class NodeDriver
	{

		public static bool isRunning = true;
		public static bool DEBUGGING = false;

		public NodeDriver()
		{
		}


		/// <summary>
		/// Initializes a node and all its managed objects.
		/// </summary>
		/// <param name="args">
		///  args should contain 3 to 7 arguments:
		/// 0: x position of the node window
		/// 1: y position of the node window
		/// Required: -config:Argument, Argument is the name of an xml node config file for RI, example, -config:NodeConfig.xml
		/// Optional: specify the following arguments as -argName:Argument
		///         -stab:Argument, Argument is the name of an xml stab config file for the stabilizer
		///         -log:Argument, Argument is the name of an xml log config file for the log interceptor
		///         -faulty, enables the fault injector
		///         -debug, enables the debug log
		///</param>
		[STAThread]
		public static void Main(string[] args)
		{     
			// Exactly 3 to 7 arguments are accepted; anything else only shows a message and ends
			// without starting a node.
			if (args.Length < 3 || args.Length > 7)
				MessageBox.Show("Invalid number of arguments, should be 3-7.");
			else
			{
				// first two args are the window position
				int windowX = int.Parse(args[0]);
				// Both leading arguments must be integers, and int.Parse throws on anything else
				// before the options are read.
				int windowY = int.Parse(args[1]);                
				// the others are options and files
				string RIFName = "", SFName="", logFName="";
				bool faulty = false;
				// The loop starts at 0, so the window position is scanned too; it never
				// matches an option prefix, so it is skipped.
				for (int i = 0; i < args.Length; i++)
					if (args[i].StartsWith("-config:"))
						RIFName = args[i].Substring(8, args[i].Length - 8);
					else if (args[i].StartsWith("-stab:"))
						SFName = args[i].Substring(6, args[i].Length - 6);
					else if (args[i].StartsWith("-log:"))
						logFName = args[i].Substring(5, args[i].Length - 5);
					else if (args[i].Equals("-faulty"))
						faulty = true;
					else if (args[i].Equals("-debug"))
						DEBUGGING = true;
					
				// Without a node file there is no port, name or link to start the node with.
				if (RIFName.Equals(""))
				{
					MessageBox.Show("No node file given, should be -config:file.xml.");
					return;
				}

				#region Node & Stab initialization

				// The form exists before the node because Node, the fault injector and the log
				// interceptor all take it and hook buttons onto it.
				NodeForm frm = new NodeForm(windowX, windowY);
				// NodeFile yields a fixed array of seven entries: port, name, link, has-resource
				// flag, tree neighbors, and two name-keyed tables of ips and ports.
				object[] RIparams = (object[])new NodeFile(RIFName).readConfigFile();
				int nodePort = Convert.ToInt32(RIparams[0].ToString());
				string nodeName = RIparams[1].ToString();
				string nodeLink = RIparams[2].ToString();
				// NodeFile already upper-cases has-resource, so "y" and "Y" both count as true.
				bool hasResource = RIparams[3].ToString().Equals("Y");
				ArrayList nodeTreeNeighbors = (ArrayList)RIparams[4];
				// This is the first call, which fills the shared Configuration; later calls with
				// no arguments return that same instance.
				Configuration.getInstance((System.Collections.Hashtable)RIparams[5], 
					(System.Collections.Hashtable)RIparams[6], nodeName);
				DebugLog log = null;
				if (DEBUGGING)
					log = new DebugLog(nodeName + ".debug");
				Node node = null;
				if (DEBUGGING)
					node = new Node(nodeName, nodeLink, nodeTreeNeighbors,
						Configuration.getInstance(), hasResource, ref frm, log);
						
				else
					node = new Node(nodeName, nodeLink, nodeTreeNeighbors,
						Configuration.getInstance(), hasResource, ref frm);
				frm.setNode(ref node);
				Node localNode = node;
                

				// local platform created                
				Platform localPla;
				// A port that cannot be bound ends the program here, after the form and node are
				// built but before the form is shown.
				try
				{
					localPla = new Platform(nodePort);
				}
				catch (Exception)
				{
					MessageBox.Show("Could not initialize platform at port " + nodePort+". Exiting...");
					return;
				}				
				// ProxyCache needs the platform before any proxy is made or any registration below
				// runs.
				ProxyCache.LocalPlatform = localPla;
				node.setLocalPla(ref localPla);
					
				frm.Text = nodeName.ToUpper();
                

				// register active object
				Guid sicGuid, ricGuid;
				ricGuid = localPla.InterceptorChainRegistry.RegisterRIChain(
					"RIC",
					"Receive Interceptor Chain",
					null);

				sicGuid = localPla.InterceptorChainRegistry.RegisterSIChain(
					"SIC",
					"Send Interceptor Chain",
					null);

				// Only the first "Default" send chain is used, so one must exist; with none,
				// Current fails and the cast throws.
				IEnumerator defaultSicEnum
					= localPla.InterceptorChainRegistry.GetMatchingSIChains("Default");
				defaultSicEnum.MoveNext();
				ManagedObjectInformation defaultSic 
					= (ManagedObjectInformation)defaultSicEnum.Current;
				Guid defaultSicGuid = defaultSic.ObjectID;
				IEnumerator defaultRicEnum
					= localPla.InterceptorChainRegistry.GetMatchingRIChains("Default");
				defaultRicEnum.MoveNext();
				ManagedObjectInformation defaultRic 
					= (ManagedObjectInformation)defaultRicEnum.Current;
				Guid defaultRicGuid = defaultRic.ObjectID;

				// Outgoing calls use the new SIC, but incoming ones go through the Default receive
				// chain rather than the RIC registered above.
				ProxyCache.SICGuid   = sicGuid;                    
				ProxyCache.RICGuid   = defaultRicGuid;                   

				// The raw node is registered with the Default send chain and the new RIC, so calls
				// into it pass the receive interceptors added below.
				Guid nodeGuid = localPla.StubSkeletonRegistry.RegisterActiveObject(
					node.Name,
					"An instance of Node",
					null,
					defaultSicGuid,
					ricGuid,
					node);

				// the Node object
				node = (Node)localPla.StubSkeletonRegistry.GetActiveObjectProxy(
					new PlatformHostedObjectAddress(
					localPla.LocalEndPoint,
					nodeGuid),
					typeof(Node),
					sicGuid,
					defaultRicGuid); 
                				
				// riFIndex keeps the receive interceptors packed in order, fault injector, then
				// logger, then stabilizer, with no gaps whichever options are on.
				int riFIndex = 0;
				// The fault injector sits at index 0, so a dropped request never reaches the
				// logger or the stabilizer.
				if (faulty)
				{
					localPla.InterceptorChainRegistry.RegisterReceiveInterceptor(
						ricGuid,
						riFIndex,
						typeof(FaultInjector),
						new object[]{frm});
					riFIndex++;
				}

				if (!logFName.Equals(""))
				{
					string logFileName = new LogInterceptorFile(logFName).readConfigFile().ToString();
					localPla.InterceptorChainRegistry.RegisterReceiveInterceptor(
						ricGuid,
						riFIndex,
						typeof(LogInterceptor),
						new object[]{nodeName, logFileName, frm});
					riFIndex++;
				}

				// stab parameter is optional
				if (!SFName.Equals(""))
				{
					// The stab file yields the parent name at index 0, which may be null, and the
					// child names at index 1.
					object[] StabParams = (object[])new StabRInterceptorFile(SFName).readConfigFile();
					MessageHistory history = new MessageHistory((ArrayList)StabParams[1],
						nodeName, (string)StabParams[0]);
					// The stabilizer wraps localNode, the raw object, not the proxy that node now
					// holds.
					Stabilizer stab = null;
					if (DEBUGGING)
						stab = new Stabilizer(localNode, StabParams[0] == null ? "" : StabParams[0].ToString(), 
							(ArrayList)StabParams[1], history, log);
					else
						stab = new Stabilizer(localNode, StabParams[0] == null ? "" : StabParams[0].ToString(), 
							(ArrayList)StabParams[1], history);
					// The interceptor gets the raw stabilizer; the proxy made just below serves
					// only remote callers.
					localPla.InterceptorChainRegistry.RegisterReceiveInterceptor(
						ricGuid,
						riFIndex,
						typeof(StabRInterceptor),
						new object[]{stab, nodeName});
					riFIndex++;

					Guid stabRefGuid = localPla.StubSkeletonRegistry.RegisterActiveObject(
						nodeName+"Stab",
						"An instance of Stabilizer",
						null,
						defaultSicGuid,
						ricGuid,
						stab);
					// the Stabilizer object
					stab = (Stabilizer)localPla.StubSkeletonRegistry.GetActiveObjectProxy(
						new PlatformHostedObjectAddress(
						localPla.LocalEndPoint,
						stabRefGuid),
						typeof(Stabilizer));
					frm.setIcon("arrowstab.ico");
					// The send interceptor takes index 0 of the send chain, so it runs before any
					// other send interceptor.
					localPla.InterceptorChainRegistry.RegisterSendInterceptor(
						sicGuid,
						0,
						typeof(StabSInterceptor),
						new object[]{history, nodeName});
				}
				#endregion

				// Application.Run blocks until the form closes; after that the thread keeps
				// sleeping until isRunning turns false.
				Application.Run(frm);
				
				while (isRunning)
					System.Threading.Thread.Sleep(1000);

			}
		}

	}
}
