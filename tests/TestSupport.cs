/*
 * Lets tests run real node processes and call objects in them from a local platform. NodeProcesses
 * writes a node, log and stabilizer config for each of A, B and C, starts each under mono, and
 * then starts its own platform. It polls through TestSupport until every node's object can be
 * found by name. Calculator is a target with plain methods, and DropNextFind is a receive
 * interceptor that discards one requestResource call. Disposing NodeProcesses kills the processes
 * but leaves their files behind.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.MethodInvocation;

using Xunit;

// Platforms, node processes and static caches are shared by the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENVIVIK.Tests
{
	/// <summary>
	/// The object the tests register as an active object and call through proxies.
	/// </summary>
	public class Calculator : MarshalByRefObject
	{
		public string    strPrefix = "";
		/// <summary>
		/// The list is synchronized so that requestResource calls arriving at the same time can all
		/// add to it.
		/// </summary>
		public ArrayList alRequests = ArrayList.Synchronized(new ArrayList());

		public Calculator() { }
		/// <summary>
		/// For example, Calculator(5).Echo("x") returns "offset 5:x".
		/// </summary>
		public Calculator(int intOffset) { strPrefix = "offset " + intOffset + ":"; }
		public Calculator(Platform plaLocalPlatform, string strName)
		{
			if (strName.Length == 0) throw new ArgumentException("A calculator needs a name.");
			// For example, name "calc" on a platform at port 9000 gives the prefix "calc@9000:".
			strPrefix = strName + "@" + plaLocalPlatform.LocalEndPoint.Port + ":";
		}

		public string Echo(string strText) { return strPrefix + strText; }
		public int Add(int intA, int intB) { return intA + intB; }
		/// <summary>
		/// A zero divisor throws DivideByZeroException. Integer division truncates, so Divide(-7,
		/// 2) gives -3 and -1.
		/// </summary>
		public void Divide(int intA, int intB, out int intQuotient, out int intRemainder) { intQuotient = intA / intB; intRemainder = intA % intB; }
		public void Twice(ref int intValue) { intValue *= 2; }
		public void Fail() { throw new InvalidOperationException("target failed"); }
		public void Sleep(int intMilliseconds) { Thread.Sleep(intMilliseconds); }
		/// <summary>
		/// Each call is stored as "source,requester".
		/// </summary>
		public void requestResource(string strSourceName, string strRequesterName) { alRequests.Add(strSourceName + "," + strRequesterName); }
	}

	/// <summary>
	/// Drops the next requestResource it sees, as an armed fault injector does; deployed by type into
	/// a node process.
	/// </summary>
	public class DropNextFind : ReceiveInterceptor
	{
		/// <summary>
		/// Only one message is ever dropped per instance, because the flag is cleared on the first
		/// match and never set again.
		/// </summary>
		private bool bolArmed = true;

		public DropNextFind() : base("DropNextFind", "Drops the next requestResource.", null) { }

		public override void InterceptMessage(ref Message msg)
		{
			// Only the top content layer is read. When it is not a method call, mci is null and
			// the message passes on unchanged.
			MethodCallInformation mci = ((MessageContentLayer)msg.MessageContent.Peek()).LayerContent as MethodCallInformation;
			if (bolArmed && mci != null && mci.MethodName.Equals("requestResource"))
			{
				bolArmed = false;
				// The message is cleared through the ref parameter, and this is how it gets
				// dropped.
				msg = null;
			}
		}
	}

	public static class TestSupport
	{
		public static IPEndPoint EndPoint(int intPort) { return new IPEndPoint(IPAddress.Parse("127.0.0.1"), intPort); }

		/// <summary>
		/// A platform whose calls give up after intResponseTimeout ms and whose stalled messages are
		/// retried every second.
		/// </summary>
		public static Platform StartPlatform(int intPort, int intResponseTimeout)
		{
			return new Platform(intPort, 30000, 120000, intResponseTimeout, 1000);
		}

		public static Guid DefaultSIC(Platform pla)
		{
			// The first chain named "Default" is taken, and at least one is assumed to exist.
			IEnumerator enuChains = pla.InterceptorChainRegistry.GetMatchingSIChains("Default");
			enuChains.MoveNext();
			return ((ManagedObjectInformation)enuChains.Current).ObjectID;
		}

		public static Guid DefaultRIC(Platform pla)
		{
			IEnumerator enuChains = pla.InterceptorChainRegistry.GetMatchingRIChains("Default");
			enuChains.MoveNext();
			return ((ManagedObjectInformation)enuChains.Current).ObjectID;
		}

		public static object Proxy(Platform plaLocal, int intRemotePort, Guid guiObjectID, Type typObjectType)
		{
			// The proxy lives on the local platform but addresses the object by the remote port
			// and its id.
			return plaLocal.StubSkeletonRegistry.GetActiveObjectProxy(new PlatformHostedObjectAddress(EndPoint(intRemotePort), guiObjectID), typObjectType);
		}

		/// <summary>
		/// The proxy of the first active object named strName on the platform at intRemotePort.
		/// </summary>
		public static object NamedProxy(Platform plaLocal, int intRemotePort, string strName, Type typObjectType)
		{
			// The remote stub-skeleton registry is reached through its well-known id and then
			// asked for the active objects matching the name.
			PlatformStubSkeletonRegistry pssRemote = (PlatformStubSkeletonRegistry)Proxy(plaLocal, intRemotePort, PlatformStubSkeletonRegistry.SS_REGISTRY_ID, typeof(PlatformStubSkeletonRegistry));
			IEnumerator enuObjects = pssRemote.GetMatchingActiveObjects(strName);
			// This assertion throws while the object is missing, and WaitUntil treats that as
			// false, so NodeProcesses retries until the node has registered.
			Assert.True(enuObjects.MoveNext(), "no active object " + strName);
			return Proxy(plaLocal, intRemotePort, ((ManagedObjectInformation)enuObjects.Current).ObjectID, typObjectType);
		}

		public static ArrayList Names(IEnumerator enuObjects)
		{
			ArrayList alNames = new ArrayList();
			while (enuObjects.MoveNext()) alNames.Add(((ManagedObjectInformation)enuObjects.Current).Name);
			return alNames;
		}

		public static bool WaitUntil(Func<bool> fncCondition, int intMilliseconds)
		{
			DateTime dtEnd = DateTime.Now.AddMilliseconds(intMilliseconds);
			// The condition is polled every 200 ms, and any exception counts as not yet true.
			while (DateTime.Now < dtEnd)
			{
				try { if (fncCondition()) return true; }
				catch (Exception) { }
				Thread.Sleep(200);
			}
			// One final check after the deadline catches a condition that became true during the
			// last sleep, and here an exception reaches the caller.
			return fncCondition();
		}

		/// <summary>
		/// The folder of the built programs, which also holds the icons the node window loads.
		/// </summary>
		public static string BaseDirectory
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}

	/// <summary>
	/// Three node processes A-B-C on ports intFirstPort.. in a line, A holding the resource, each
	/// started as a user starts it, with the options given per node.
	/// </summary>
	public class NodeProcesses : IDisposable
	{
		public Platform plaTest;
		public int      intFirstPort;
		private ArrayList alProcesses = new ArrayList();

		public NodeProcesses(int intFirstPort, string strOptionsA, string strOptionsB, string strOptionsC)
		{
			this.intFirstPort = intFirstPort;
			string strDirectory = TestSupport.BaseDirectory;
			string[] strNames = { "A", "B", "C" };
			// A links to itself as the holder of the resource, B links to A, and C links to B.
			string[] strLinks = { "A", "A", "B" };
			string[] strOptions = { strOptionsA, strOptionsB, strOptionsC };
			string strNodes = "";
			for (int i = 0; i < 3; i++)
				strNodes += "<node><name>" + strNames[i] + "</name><ip>127.0.0.1</ip><port>" + (intFirstPort + i) + "</port></node>";
			for (int i = 0; i < 3; i++)
			{
				// For example, first port 9441 gives "t9441B" for B, which keeps files from runs
				// on other ports apart.
				string strPrefix = "t" + intFirstPort + strNames[i];
				// Old output is deleted so the assertions read only this run. The debug file is
				// named by node alone, so runs on other ports share it.
				File.Delete(Path.Combine(strDirectory, strNames[i] + ".debug"));
				File.Delete(Path.Combine(strDirectory, strPrefix + ".log"));
				File.WriteAllText(Path.Combine(strDirectory, strPrefix + "node.xml"), "<?xml version=\"1.0\"?><app-properties><local-platform-port>" + (intFirstPort + i) +
					"</local-platform-port><name>" + strNames[i] + "</name><link>" + strLinks[i] + "</link><has-resource>" + (i == 0 ? "Y" : "N") +
					"</has-resource>" + strNodes + "</app-properties>");
				File.WriteAllText(Path.Combine(strDirectory, strPrefix + "log.xml"), "<?xml version=\"1.0\"?><app-properties><log-file-name>" + strPrefix + ".log</log-file-name></app-properties>");
				// Each node's parent is the next node and its child the previous one: A has parent
				// B, B has parent C and child A, and C has child B.
				File.WriteAllText(Path.Combine(strDirectory, strPrefix + "stab.xml"), "<?xml version=\"1.0\"?><app-properties>" +
					(i < 2 ? "<parent>" + strNames[i + 1] + "</parent>" : "") + (i > 0 ? "<child>" + strNames[i - 1] + "</child>" : "") + "</app-properties>");

				// The first argument is 10, 210 and 410 for A, B and C. An option such as "-log"
				// is expanded to "-log:t9441Alog.xml".
				ProcessStartInfo psiNode = new ProcessStartInfo("mono", "FENVIVIK.Arrow.exe " + (10 + 200 * i) + " 10 -config:" + strPrefix + "node.xml " +
					strOptions[i].Replace("-log", "-log:" + strPrefix + "log.xml").Replace("-stab", "-stab:" + strPrefix + "stab.xml"));
				psiNode.WorkingDirectory = strDirectory;
				psiNode.UseShellExecute = false;
				alProcesses.Add(Process.Start(psiNode));
			}
			// The test platform sits nine ports above the first node and waits up to 60 s for each
			// call.
			plaTest = TestSupport.StartPlatform(intFirstPort + 9, 60000);
			for (int i = 0; i < 3; i++)
			{
				// The name is copied per iteration so the delegate captures this node's name and
				// not the shared loop variable.
				string strName = strNames[i];
				Assert.True(TestSupport.WaitUntil(delegate { return Node(strName) != null; }, 30000), "node " + strName + " did not start");
			}
		}

		public FENVIVIK.Arrow.Protocol.Node Node(string strName)
		{
			// The port comes from the name's first letter, so "C" gives intFirstPort + 2.
			return (FENVIVIK.Arrow.Protocol.Node)TestSupport.NamedProxy(plaTest, intFirstPort + strName[0] - 'A', strName, typeof(FENVIVIK.Arrow.Protocol.Node));
		}

		public string LogFile(string strName)
		{
			// The path matches the log-file-name written into the node's log.xml.
			return Path.Combine(TestSupport.BaseDirectory, "t" + intFirstPort + strName + ".log");
		}

		public void Dispose()
		{
			foreach (Process prcNode in alProcesses)
			{
				// Kill failures are ignored, for example when a process has already exited.
				try { prcNode.Kill(); }
				catch (Exception) { }
			}
		}
	}
}
