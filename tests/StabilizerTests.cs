/*
 * Checks that a node sends a lost resource request again. It starts nodes A, B and C, puts
 * DropNextFind at the front of B's receive chain so B loses the first requestResource, and has C
 * request. It then waits for the nodes' links to settle and reads C's debug file and the logs of B
 * and A for the resend and the observer messages.
 */
using System;
using System.Collections;
using System.IO;

using FENVIVIK.Arrow.Protocol;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;

using Xunit;

namespace FENVIVIK.Tests
{
	public class StabilizerTests
	{
		[Fact]
		public void FindLostOnTheWayToAChildIsSentAgain()
		{
			using (NodeProcesses npNodes = new NodeProcesses(9441, "-stab -log", "-stab -log", "-stab -debug"))
			{
				// B drops the first find, as its armed fault injector would.
				PlatformInterceptorChainRegistry picB = (PlatformInterceptorChainRegistry)TestSupport.Proxy(npNodes.plaTest, 9442, PlatformInterceptorChainRegistry.IC_REGISTRY_ID, typeof(PlatformInterceptorChainRegistry));
				IEnumerator enuRIC = picB.GetMatchingRIChains("RIC");
				enuRIC.MoveNext();
				// Position 0 puts the dropper ahead of every other interceptor in that chain, so
				// the find is discarded before anything else in B sees it.
				picB.RegisterReceiveInterceptor(((ManagedObjectInformation)enuRIC.Current).ObjectID, 0, typeof(DropNextFind));

				Node nodeA = npNodes.Node("A");
				Node nodeC = npNodes.Node("C");
				// The request returns once C's own call to B has timed out.
				nodeC.startRequest();
				// Node lookups or link reads that throw while the nodes are still busy count as
				// not yet true.
				Assert.True(TestSupport.WaitUntil(delegate { return nodeA.Link == "B" && nodeC.Link == "C" && !nodeC.IsRequesting; }, 30000));
				Assert.Contains("sending again", File.ReadAllText(Path.Combine(TestSupport.BaseDirectory, "C.debug")));
				Assert.Contains("OBSERVER from C", File.ReadAllText(npNodes.LogFile("B")));
				Assert.Contains("OBSERVER from B", File.ReadAllText(npNodes.LogFile("A")));
			}
		}
	}
}
