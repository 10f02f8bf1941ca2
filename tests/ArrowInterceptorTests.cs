/*
 * Tests the node's interceptors and protocol parts. Most tests call StartTarget, which starts a
 * target and a caller platform, registers Calc on the target behind the receive chain "RIC", and
 * returns a proxy to it. Each test then adds one interceptor at index 0 and checks its effect
 * through the proxy, on the shared Calculator's request list, in a log file, or on the NodeForm's
 * buttons. The last three tests build Stabilizer, Node and LogQueue objects directly and use no
 * platform.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using FENVIVIK.Arrow.Interception;
using FENVIVIK.Arrow.Interception.FaultInjection;
using FENVIVIK.Arrow.Interception.Logging;
using FENVIVIK.Arrow.Interception.Stabilization;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

using Xunit;

namespace FENVIVIK.Tests
{
	/// <summary>
	/// The node's interceptors on a receive chain "RIC" of a target platform, registered as NodeDriver
	/// registers them, and called through a proxy from a caller platform.
	/// </summary>
	public class ArrowInterceptorTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for every test, so these fields belong to one
		/// test at a time.
		/// </summary>
		private Platform   plaTarget;
		private Platform   plaCaller;
		private Guid       guiRIChain;
		/// <summary>
		/// The tests read its alRequests list directly to see which requestResource calls reached
		/// the target.
		/// </summary>
		private Calculator calTarget = new Calculator();
		/// <summary>
		/// The interceptors receive this form as a constructor argument and show their state on its
		/// buttons.
		/// </summary>
		private NodeForm   frm;

		/// <summary>
		/// The caller uses intPort + 1, which is why the tests pass ports two apart (9421, 9423,
		/// 9425).
		/// </summary>
		private Calculator StartTarget(int intPort)
		{
			// The window loads its icons from the working directory.
			Environment.CurrentDirectory = TestSupport.BaseDirectory;
			frm = new NodeForm(0, 0);
			plaTarget = TestSupport.StartPlatform(intPort, 5000);
			plaCaller = TestSupport.StartPlatform(intPort + 1, 1000);
			guiRIChain = plaTarget.InterceptorChainRegistry.RegisterRIChain("RIC", "Receive Interceptor Chain", null);
			// Calc is bound to the default send chain and to RIC, so an interceptor added to RIC
			// sees every call made through the returned proxy.
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, TestSupport.DefaultSIC(plaTarget), guiRIChain, calTarget);
			return (Calculator)TestSupport.Proxy(plaCaller, intPort, guiTarget, typeof(Calculator));
		}

		/// <summary>
		/// Looks only at direct children of ctlParent and returns null when no button has that
		/// TabIndex; the tests use 9 for the fault button and 8 for the log button.
		/// </summary>
		private static Button StatusButton(Control ctlParent, int intTabIndex)
		{
			foreach (Control ctl in ctlParent.Controls)
				if (ctl is Button && ctl.TabIndex == intTabIndex) return (Button)ctl;
			return null;
		}

		[Fact]
		public void FaultInjectorDropsOneRequestOnceArmed()
		{
			Calculator calProxy = StartTarget(9421);
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(guiRIChain, 0, typeof(FaultInjector), new object[] { frm });
			frm.Show();
			Button btnFault = StatusButton(frm, 9);
			// The button's image shows whether the injector is armed, so the test compares image
			// references before and after.
			Image imgDisarmed = btnFault.Image;

			// Once armed, the injector lets Add through but drops the next requestResource. The
			// caller gets a timeout, the target records nothing, the image returns to the disarmed
			// one, and the request after that arrives normally.
			btnFault.PerformClick();
			Assert.NotSame(imgDisarmed, btnFault.Image);
			Assert.Equal(3, calProxy.Add(1, 2));
			Assert.Throws<ResponseTimeoutException>(delegate { calProxy.requestResource("B", "C"); });
			Assert.Empty(calTarget.alRequests);
			Assert.Same(imgDisarmed, btnFault.Image);

			calProxy.requestResource("B", "C");
			Assert.Equal(new ArrayList { "B,C" }, calTarget.alRequests);
			frm.Close();
		}

		[Fact]
		public void LogInterceptorWritesFindsAndShowsTheLastMessages()
		{
			Calculator calProxy = StartTarget(9423);
			// Each test gets its own log file, named after its port, and the file is deleted first
			// so only this test's calls appear in it.
			string strLogFile = Path.Combine(TestSupport.BaseDirectory, "t9423.log");
			File.Delete(strLogFile);
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(guiRIChain, 0, typeof(LogInterceptor), new object[] { "A", strLogFile, frm });

			calProxy.requestResource("B", "C");
			calProxy.Add(1, 2);
			// The file holds the long form of the line, which includes the initiator; the test
			// makes no check on the Add call.
			Assert.Contains(" FIND from B (initiated by C)", File.ReadAllText(strLogFile));

			frm.Show();
			// Button 8 opens a LogForm. It is located through Application.OpenForms and its text
			// box and filter button are found by type and caption.
			StatusButton(frm, 8).PerformClick();
			Form frmLog = null;
			foreach (Form frmOpen in Application.OpenForms)
				if (frmOpen is LogForm) frmLog = frmOpen;
			TextBox tbLines = null;
			Button btnFilter = null;
			foreach (Control ctl in frmLog.Controls)
			{
				if (ctl is TextBox) tbLines = (TextBox)ctl;
				if (ctl is Button && ctl.Text == "Only FINDs") btnFilter = (Button)ctl;
			}
			// The form starts with one short line per FIND and no initiator. The filter click
			// switches to the long form and changes the button caption to "All messages".
			Assert.Single(tbLines.Lines);
			Assert.EndsWith(" FIND from B", tbLines.Lines[0]);
			btnFilter.PerformClick();
			Assert.EndsWith(" FIND from B (initiated by C)", tbLines.Lines[0]);
			Assert.Equal("All messages", btnFilter.Text);
			frmLog.Close();
			frm.Close();
		}

		[Fact]
		public void FIFOSInterceptorPrefixesTheSourceOfOutgoingRequests()
		{
			// This test needs StartTarget only for the two platforms and frm; the proxy it returns
			// goes unused.
			Calculator calTargetOnly = StartTarget(9425);
			Guid guiChain = plaCaller.InterceptorChainRegistry.RegisterSIChain("SIC", "", null);
			// FIFOSInterceptor with "A" goes on a new send chain of the caller, and only the proxy
			// built with that chain passes through it.
			plaCaller.InterceptorChainRegistry.RegisterSendInterceptor(guiChain, 0, typeof(FIFOSInterceptor), "A");
			// "Plain" uses the same Calculator as "Calc" but is registered without chains, so
			// calTarget.alRequests reflects calls that come through the caller's SIC.
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Plain", "", null, calTarget);
			Calculator calProxy = (Calculator)plaCaller.StubSkeletonRegistry.GetActiveObjectProxy(new FENVIVIK.DRSS.Platform.PlatformHostedObjectAddress(TestSupport.EndPoint(9425), guiTarget),
				typeof(Calculator), guiChain, TestSupport.DefaultRIC(plaCaller));

			calProxy.requestResource("B", "C");
			Assert.Equal("x", calProxy.Echo("x"));
			// The source argument reached the target as "XXXB" while Echo's result came back
			// unchanged.
			Assert.Equal(new ArrayList { "XXXB,C" }, calTarget.alRequests);
			frm.Close();
		}

		[Fact]
		public void StabilizerCountsFindsFromItsParentAndRefusesRepeats()
		{
			Environment.CurrentDirectory = TestSupport.BaseDirectory;
			// Stabilizer tests need no platform: the Node is built with name "B", "A", neighbours
			// A and C, and this form.
			NodeForm frmNode = new NodeForm(0, 0);
			Node node = new Node("B", "A", new ArrayList { "A", "C" }, null, false, ref frmNode);
			Stabilizer stab = new Stabilizer(node, "C", new ArrayList { "A" }, new MessageHistory(new ArrayList { "A" }, "B", "C"));

			// Only finds from the parent C are counted; a find from where the link points repeats one.
			Assert.True(stab.receiveFind("C", "C"));
			Assert.False(stab.receiveFind("A", "A"));
			// receiveObserver("C") returns 1 here and 2 on its second call below, although that
			// second find was refused.
			Assert.Equal(1, stab.receiveObserver("C"));

			node.Link = "C";
			Assert.False(stab.receiveFind("C", "C"));
			Assert.Equal(2, stab.receiveObserver("C"));
			frmNode.Close();
		}

		[Fact]
		public void NodeThatReachesNoOtherNodeKeepsItsState()
		{
			Environment.CurrentDirectory = TestSupport.BaseDirectory;
			NodeForm frmNode = new NodeForm(0, 0);
			// Both nodes share one debug log file in the base directory.
			DebugLog dlLog = new DebugLog(Path.Combine(TestSupport.BaseDirectory, "t-unreachable.debug"));

			// Without a configuration no proxy of B can be had, so the holder's handover fails and
			// the resource stays with it.
			Node nodeA = new Node("A", "A", new ArrayList { "B" }, null, true, ref frmNode, dlLog);
			// A is built with true and keeps its own link after B's request, and its window's
			// label 3 still reads "YES".
			nodeA.requestResource("B", "B");
			Assert.Equal("A", nodeA.Link);
			Label lblHasResource = null;
			foreach (Control ctl in frmNode.Controls)
				if (ctl is Label && ctl.TabIndex == 3) lblHasResource = (Label)ctl;
			Assert.Equal("YES", lblHasResource.Text);

			// A request toward a node that cannot be reached is logged, not thrown at the caller.
			Node nodeC = new Node("C", "B", new ArrayList { "B" }, null, false, ref frmNode, dlLog);
			Assert.Null(Record.Exception(delegate { nodeC.startRequest(); }));
			frmNode.Close();
		}

		[Fact]
		public void LogQueueKeepsTheLastMessagesNewestFirst()
		{
			// 25 messages are added to a queue of 20. m1 to m5 fall out, so index 0 holds the
			// newest, m25, and index 19 holds m6.
			LogQueue lqMessages = new LogQueue(20);
			for (int i = 1; i <= 25; i++) lqMessages.addMessage("m" + i);
			ArrayList alLast = lqMessages.getLastMessages();
			Assert.Equal(20, alLast.Count);
			Assert.Equal("m25", alLast[0]);
			Assert.Equal("m6", alLast[19]);
		}
	}
}
