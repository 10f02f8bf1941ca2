/*
 * Runs three node programs as separate processes through the ThreeNodes fixture and drives them
 * through proxies of their Node objects. The tests check B's interceptor chain, request routing
 * and link reversal, queued requests, startup without a node file, and C's debug log. All tests in
 * the class share the same running nodes, so each test may start from links left by an earlier
 * one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

using FENVIVIK.Arrow.Protocol;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;

using Xunit;

namespace FENVIVIK.Tests
{
	public class ThreeNodes : NodeProcesses
	{
		/// <summary>
		/// Flags are given per node. Matching them, the tests below read log files of A and B and
		/// the debug file C.debug.
		/// </summary>
		public ThreeNodes() : base(9431, "-log", "-log", "-debug") { }
	}

	/// <summary>
	/// Three node programs A-B-C, driven through proxies of their nodes as a remote caller would.
	/// </summary>
	public class NodeTests : IClassFixture<ThreeNodes>
	{
		/// <summary>
		/// The fixture is shared across tests, so node state carries over from one test to the
		/// next.
		/// </summary>
		private ThreeNodes tnNodes;

		public NodeTests(ThreeNodes tnNodes) { this.tnNodes = tnNodes; }

		[Fact]
		public void NodeStartsWithItsFileAndChains()
		{
			Node nodeB = tnNodes.Node("B");
			Assert.Equal("B", nodeB.Name);

			// B's interceptor chain registry is reached at port 9432, and its "RIC" chain holds
			// only "LogInjector".
			PlatformInterceptorChainRegistry picB = (PlatformInterceptorChainRegistry)TestSupport.Proxy(tnNodes.plaTest, 9432, PlatformInterceptorChainRegistry.IC_REGISTRY_ID, typeof(PlatformInterceptorChainRegistry));
			IEnumerator enuRIC = picB.GetMatchingRIChains("RIC");
			Assert.True(enuRIC.MoveNext());
			Assert.Equal(new ArrayList { "LogInjector" }, TestSupport.Names(picB.GetRIChainElements(((ManagedObjectInformation)enuRIC.Current).ObjectID)));
		}

		[Fact]
		public void RequestFromCReachesTheHolderAndFlipsTheLinks()
		{
			Node nodeA = tnNodes.Node("A");
			Node nodeB = tnNodes.Node("B");
			Node nodeC = tnNodes.Node("C");
			// If C holds the resource, A requests it back first, so the test always starts from A
			// holding it and the links A→A, B→A, C→B.
			if (nodeC.Link == "C") nodeA.startRequest();
			Assert.True(TestSupport.WaitUntil(delegate { return nodeA.Link == "A" && nodeB.Link == "A" && nodeC.Link == "B"; }, 10000));

			// C's FIND travels C→B→A and every link on the path turns around: A→B, B→C, C→C. A's
			// log shows it arriving from B and B's log shows it arriving from C, both initiated by
			// C.
			nodeC.startRequest();
			Assert.True(TestSupport.WaitUntil(delegate { return nodeA.Link == "B" && nodeB.Link == "C" && nodeC.Link == "C" && !nodeC.IsRequesting; }, 10000));
			Assert.Contains("FIND from B (initiated by C)", File.ReadAllText(tnNodes.LogFile("A")));
			Assert.Contains("FIND from C (initiated by C)", File.ReadAllText(tnNodes.LogFile("B")));

			// A request while C consumes is queued there and served after the 3 s consumption.
			nodeC.startRequest();
			// The 15 s wait leaves room for C's 3 s consumption before A's queued request returns
			// the resource to A.
			nodeA.startRequest();
			Assert.True(TestSupport.WaitUntil(delegate { return nodeA.Link == "A" && nodeB.Link == "A" && nodeC.Link == "B" && !nodeA.IsRequesting; }, 15000));
		}

		[Fact]
		public void NodeWithoutANodeFileShowsAMessage()
		{
			// The program starts under mono with "10 10 -debug" from the base directory.
			ProcessStartInfo psiNode = new ProcessStartInfo("mono", "FENVIVIK.Arrow.exe 10 10 -debug");
			psiNode.WorkingDirectory = TestSupport.BaseDirectory;
			psiNode.UseShellExecute = false;
			Process prcNode = Process.Start(psiNode);
			// The message box holds the program open; without it the program would end at once.
			bool bolEnded = prcNode.WaitForExit(8000);
			// Killing the process after the 8 s wait keeps it from outliving the test.
			if (!bolEnded) prcNode.Kill();
			Assert.False(bolEnded);
		}

		[Fact]
		public void DebugLogHoldsTheNodesSteps()
		{
			tnNodes.Node("C").startRequest();
			// The entry may arrive after startRequest returns, so the file is polled for up to 10
			// s.
			Assert.True(TestSupport.WaitUntil(delegate { return File.ReadAllText(Path.Combine(TestSupport.BaseDirectory, "C.debug")).Contains("Node.startRequest()"); }, 10000));
		}
	}
}
