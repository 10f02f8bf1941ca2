/*
 * Drives the console's windows in-process. Find, Messages and Rows locate controls by type and
 * page caption and read their contents. One test clicks a dot on a call trace. The other opens
 * MainForm against a live platform, waits for the pages to fill, deploys call tracking from the
 * receive chain menu, and watches a call show up on the call tracking page.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using FENVIVIK.CallTracking;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DVI.GUI;
using FENVIVIK.DVI.GUI.CallTracking;
using FENVIVIK.DVI.GUI.ManagedObjects;

using Xunit;

namespace FENVIVIK.Tests
{
	public class ConsoleTests
	{
		/// <summary>
		/// Searches depth-first. With a page text, a control matches only when its direct parent
		/// has that caption, which ties each list to its tab page; with null, the first control of
		/// the type found wins.
		/// </summary>
		private static Control Find(Control ctlParent, Type typControl, string strPageText)
		{
			foreach (Control ctl in ctlParent.Controls)
			{
				if (typControl.IsInstanceOfType(ctl) && (strPageText == null || ctlParent.Text == strPageText)) return ctl;
				Control ctlFound = Find(ctl, typControl, strPageText);
				if (ctlFound != null) return ctlFound;
			}
			return null;
		}

		/// <summary>
		/// Gives the console's messages as one string, used as the failure text of the waits below.
		/// </summary>
		private static string Messages(Control ctlConsole)
		{
			return String.Join("\n", new ArrayList(((ListBox)Find(ctlConsole, typeof(ListBox), null)).Items).ToArray());
		}

		/// <summary>
		/// Sorts the item texts so the checks do not depend on the order in which the lists were
		/// filled.
		/// </summary>
		private static ArrayList Rows(Control ctlPage)
		{
			ArrayList alRows = new ArrayList();
			foreach (ListViewItem lvi in ((ListView)Find(ctlPage, typeof(ListView), null)).Items) alRows.Add(lvi.Text);
			alRows.Sort();
			return alRows;
		}

		[Fact]
		public void ClickOnTheCentreOfADotShowsItsCall()
		{
			// The trace control sits on a shown form so it has a handle and paints before the
			// click.
			Form frmTrace = new Form();
			CallTraceControl ctcTrace = new CallTraceControl();
			ctcTrace.Size = new Size(301, 90);
			frmTrace.Controls.Add(ctcTrace);
			frmTrace.Show();
			PlatformHostedObjectAddress phoTarget = new PlatformHostedObjectAddress(TestSupport.EndPoint(9461), Guid.NewGuid());
			MethodCallInformation mciCall = new MethodCallInformation("Echo", new Type[] { typeof(string) }, new object[] { null });
			// The entry is 15 s old and its only argument is null.
			ctcTrace.UpdateTrace(new object[] { new CallLogEntry(phoTarget, phoTarget, mciCall, DateTime.Now.AddMilliseconds(-15000)) });
			ctcTrace.Refresh();
			Application.DoEvents();

			// Halfway through the 30 s trace, the dot of diameter 30 is centred at (150, 45).
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctcTrace, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 150, 45, 0) });
			// The dialog is expected to be open once OnMouseDown returns, so it is looked up among
			// Application.OpenForms.
			Form frmDialog = null;
			foreach (Form frmOpen in Application.OpenForms)
				if (frmOpen is MethodCallDialog) frmDialog = frmOpen;
			Assert.NotNull(frmDialog);
			ListView lvArguments = (ListView)Find(frmDialog, typeof(ListView), null);
			// The argument row shows the declared type name, and the null value appears as empty
			// text.
			Assert.Equal("System.String", lvArguments.Items[0].Text);
			Assert.Equal("", lvArguments.Items[0].SubItems[1].Text);
			frmDialog.Close();
			frmTrace.Close();
		}

		[Fact]
		public void ConsoleFillsItsPagesAndDeploysCallTracking()
		{
			Platform plaInspected = TestSupport.StartPlatform(9451, 5000);
			Guid guiRIChain = plaInspected.InterceptorChainRegistry.RegisterRIChain("RIC", "Receive Interceptor Chain", null);
			Guid guiTarget = plaInspected.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, TestSupport.DefaultSIC(plaInspected), guiRIChain, new Calculator());

			// The console's own platform takes 9452 and inspects the platform on 9451.
			MainForm frmConsole = new MainForm(9452, TestSupport.EndPoint(9451));
			frmConsole.Show();
			Control ctlActiveObjects = Find(frmConsole, typeof(RefreshableManagedObjectListViewControl), "Active Objects");
			Control ctlReceiveChains = Find(frmConsole, typeof(RefreshableManagedObjectListViewControl), "Receive Chains");
			// The pages fill after Load and off the test thread, so the wait pumps messages with
			// DoEvents. Four active objects means Calc plus the three built-in ones.
			Assert.True(TestSupport.WaitUntil(delegate { Application.DoEvents(); return Rows(ctlActiveObjects).Count == 4 && Rows(ctlReceiveChains).Count == 2; }, 5000), Messages(frmConsole));
			Assert.Equal(new ArrayList { "Calc", "IC_Registry", "Platform", "SS_Registry" }, Rows(ctlActiveObjects));
			Assert.Equal(new ArrayList { "Default" }, Rows(Find(frmConsole, typeof(RefreshableManagedObjectListViewControl), "Send Chains")));
			Assert.Equal(new ArrayList { "Default", "RIC" }, Rows(ctlReceiveChains));

			// Deploy Call Tracking on the selected RIC, as its context menu does.
			((TabControl)Find(frmConsole, typeof(TabControl), null)).SelectedTab = (TabPage)ctlReceiveChains.Parent;
			Application.DoEvents();
			ListView lvChains = (ListView)Find(ctlReceiveChains, typeof(ListView), null);
			// Only the RIC row is selected, so the menu command applies to that chain.
			foreach (ListViewItem lvi in lvChains.Items) lvi.Selected = lvi.Text == "RIC";
			// PerformClick runs the menu item's handler directly. The deployment becomes visible
			// on the inspected platform as an element named "Call_Tracking" in RIC.
			lvChains.ContextMenu.MenuItems[2].PerformClick();
			Assert.True(TestSupport.WaitUntil(delegate { Application.DoEvents(); return TestSupport.Names(plaInspected.InterceptorChainRegistry.GetRIChainElements(guiRIChain)).Contains("Call_Tracking"); }, 5000), Messages(frmConsole));

			// A third platform calls Calc through RIC, so the deployed interceptor logs into the
			// console's CallLog.
			Platform plaCaller = TestSupport.StartPlatform(9453, 5000);
			((Calculator)TestSupport.Proxy(plaCaller, 9451, guiTarget, typeof(Calculator))).Add(1, 2);
			Control ctlCallTracking = Find(frmConsole, typeof(CallTrackingPageControl), null);
			// The call tracking page shows a label whose text is the called object's ID once the
			// call has been logged.
			Assert.True(TestSupport.WaitUntil(delegate
			{
				Application.DoEvents();
				foreach (Control ctl in ctlCallTracking.Controls)
					if (ctl is Label && ctl.Text == guiTarget.ToString()) return true;
				return false;
			}, 5000), Messages(frmConsole));
			frmConsole.Close();
		}
	}
}
