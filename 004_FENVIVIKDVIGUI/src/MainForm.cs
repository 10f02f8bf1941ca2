/*
 * Runs a console that inspects another platform: Main reads the local port from the arguments,
 * keeps asking for the inspected platform's address, and then runs the main window. The
 * constructor starts a local Platform and hosts a CallLog on it. It makes proxies to the inspected
 * platform's two registries and builds one initializer per list page around those proxies. Status
 * events from the list controls and the two chain initializers all go to one handler, which posts
 * a timestamped line to the message list. Filling the pages is held back until the window's Load
 * event.
 */
using System;
using System.Net;
using System.Windows.Forms;

using FENVIVIK.CallTracking;

using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Util;

using FENVIVIK.DVI.GUI.CallTracking;
using FENVIVIK.DVI.GUI.ControlInitializers;
using FENVIVIK.DVI.GUI.Dialogs;
using FENVIVIK.DVI.GUI.ManagedObjects;

namespace FENVIVIK.DVI.GUI
{
	/// <summary>
	/// Main window of the console: a page per view of the inspected platform, and the status
	/// messages that the pages and their initializers raise.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Five pages in one tab control, with the message list docked under it.
		/// </summary>
		private System.Windows.Forms.TabControl tcPages;
		private System.Windows.Forms.TabPage    tpActiveObjects;
		private System.Windows.Forms.TabPage    tpProxyObjects;
		private System.Windows.Forms.TabPage    tpSendChains;
		private System.Windows.Forms.TabPage    tpReceiveChains;
		private System.Windows.Forms.TabPage    tpCallTracking;
		private System.Windows.Forms.ListBox    lbMessages;

		/// <summary>
		/// Each page holds one of these controls; the Load handler fills the four list controls
		/// through their initializers and the call tracking page directly from the CallLog.
		/// </summary>
		private RefreshableManagedObjectListViewControl ctrActiveObjects;
		private RefreshableManagedObjectListViewControl ctrProxyObjects;
		private RefreshableManagedObjectListViewControl ctrSendChains;
		private RefreshableManagedObjectListViewControl ctrReceiveChains;
		private CallTrackingPageControl                 ctrCallTracking;

		/// <summary>
		/// Hosts the CallLog and makes the proxies to the inspected platform's registries.
		/// </summary>
		private Platform plaLocalPlatform;

		///////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Starts the console's own platform on the given port, with a CallLog for the call tracking
		/// interceptors it deploys, and binds the pages to the registries of the inspected platform.
		/// </summary>
		public MainForm(int intPortNumber, IPEndPoint ipeRemotePlatform)
		{
			// InitializeComponent has to run first, because the ctr controls stay null until it
			// creates them and every line below uses them.
			InitializeComponent();

			plaLocalPlatform = new Platform(intPortNumber);

			CallLog clCallLog = new CallLog();
			// The ID returned here, joined with the local end point, forms the CallLog address
			// that is passed to the receive chains initializer.
			Guid guiCallLogID = plaLocalPlatform.StubSkeletonRegistry.RegisterActiveObject("CallLog", "The console's call log.", null, clCallLog);

			// Both remote registries live at fixed IDs (SS_REGISTRY_ID, IC_REGISTRY_ID) on the
			// inspected end point, so their proxies can be made without any lookup.
			PlatformStubSkeletonRegistry pssRemoteRegistry = (PlatformStubSkeletonRegistry) plaLocalPlatform.StubSkeletonRegistry.GetActiveObjectProxy
				(
					new PlatformHostedObjectAddress(ipeRemotePlatform, PlatformStubSkeletonRegistry.SS_REGISTRY_ID),
					typeof(PlatformStubSkeletonRegistry)
				);
			PlatformInterceptorChainRegistry picRemoteRegistry = (PlatformInterceptorChainRegistry) plaLocalPlatform.StubSkeletonRegistry.GetActiveObjectProxy
				(
					new PlatformHostedObjectAddress(ipeRemotePlatform, PlatformInterceptorChainRegistry.IC_REGISTRY_ID),
					typeof(PlatformInterceptorChainRegistry)
				);

			// Both chain initializers use the same interceptor chain registry proxy; only the
			// receive chains initializer also gets the CallLog address.
			SendChainsControlInitializer    sciSendChains    = new SendChainsControlInitializer(ctrSendChains, picRemoteRegistry);
			ReceiveChainsControlInitializer rciReceiveChains = new ReceiveChainsControlInitializer(ctrReceiveChains, picRemoteRegistry,
				new PlatformHostedObjectAddress(plaLocalPlatform.LocalEndPoint, guiCallLogID));

			// Four list controls and the two chain initializers report to one handler, so all
			// their messages go into the single list.
			ctrActiveObjects.SystemEvent += new SystemEventDelegate(SystemEvent_Handler);
			ctrProxyObjects.SystemEvent  += new SystemEventDelegate(SystemEvent_Handler);
			ctrSendChains.SystemEvent    += new SystemEventDelegate(SystemEvent_Handler);
			ctrReceiveChains.SystemEvent += new SystemEventDelegate(SystemEvent_Handler);
			sciSendChains.SystemEvent    += new SystemEventDelegate(SystemEvent_Handler);
			rciReceiveChains.SystemEvent += new SystemEventDelegate(SystemEvent_Handler);

			ActiveObjectsControlInitializer aciActiveObjects = new ActiveObjectsControlInitializer(ctrActiveObjects, pssRemoteRegistry);
			ProxyObjectsControlInitializer  pciProxyObjects  = new ProxyObjectsControlInitializer(ctrProxyObjects, pssRemoteRegistry);

			// The pages fill their lists on this window's thread, so they start once the window exists.
			Load += delegate
			{
				aciActiveObjects.InitializeControl();
				pciProxyObjects.InitializeControl();
				sciSendChains.InitializeControl();
				rciReceiveChains.InitializeControl();
				ctrCallTracking.InitializeControl(clCallLog);
			};

			Text = "DVI - " + ipeRemotePlatform;
		}

		///////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// The port of the console's own platform is the first argument.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			// Int32.Parse throws when the text is not a number, and args[0] throws when no
			// argument is given; either way the program stops before any window opens.
			int intPortNumber = Int32.Parse(args[0]);

			RequestAddressForm frmAddress = new RequestAddressForm("Please enter the address of the platform to inspect.");

			// If OK is pressed without a usable address, IPEndPoint stays null and the dialog
			// opens again; any result other than OK ends Main without starting the window.
			do
			{
				if (frmAddress.ShowDialog(null) != DialogResult.OK) return;
			}
			while (frmAddress.IPEndPoint == null);

			// Application.Run blocks until the main window is closed.
			Application.Run(new MainForm(intPortNumber, frmAddress.IPEndPoint));
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void SystemEvent_Handler(Object objSource, SystemEventArgs seaArgs)
		{
			// The local time goes in front of the message, and inserting at index 0 below keeps
			// the newest line at the top of the list.
			string strMessage = DateTime.Now.ToLongTimeString() + " " + seaArgs.Message;

			// Messages arrive on the pages' worker threads; the list is changed on its own thread.
			BeginInvoke((MethodInvoker)delegate { lbMessages.Items.Insert(0, strMessage); });
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void InitializeComponent()
		{
			this.tcPages = new System.Windows.Forms.TabControl();
			this.tpActiveObjects = new System.Windows.Forms.TabPage();
			this.tpProxyObjects = new System.Windows.Forms.TabPage();
			this.tpSendChains = new System.Windows.Forms.TabPage();
			this.tpReceiveChains = new System.Windows.Forms.TabPage();
			this.tpCallTracking = new System.Windows.Forms.TabPage();
			this.ctrActiveObjects = new RefreshableManagedObjectListViewControl();
			this.ctrProxyObjects = new RefreshableManagedObjectListViewControl();
			this.ctrSendChains = new RefreshableManagedObjectListViewControl();
			this.ctrReceiveChains = new RefreshableManagedObjectListViewControl();
			this.ctrCallTracking = new CallTrackingPageControl();
			this.lbMessages = new System.Windows.Forms.ListBox();
			this.tcPages.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcPages
			// 
			this.tcPages.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.tpActiveObjects,
																				  this.tpProxyObjects,
																				  this.tpSendChains,
																				  this.tpReceiveChains,
																				  this.tpCallTracking});
			this.tcPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tcPages.Name = "tcPages";
			this.tcPages.TabIndex = 0;
			// 
			// pages
			// 
			this.tpActiveObjects.Text = "Active Objects";
			this.tpActiveObjects.Controls.Add(this.ctrActiveObjects);
			this.tpProxyObjects.Text = "Proxies";
			this.tpProxyObjects.Controls.Add(this.ctrProxyObjects);
			this.tpSendChains.Text = "Send Chains";
			this.tpSendChains.Controls.Add(this.ctrSendChains);
			this.tpReceiveChains.Text = "Receive Chains";
			this.tpReceiveChains.Controls.Add(this.ctrReceiveChains);
			this.tpCallTracking.Text = "Call Tracking";
			this.tpCallTracking.Controls.Add(this.ctrCallTracking);
			this.ctrActiveObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrProxyObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrSendChains.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrReceiveChains.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctrCallTracking.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// lbMessages
			// 
			this.lbMessages.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbMessages.HorizontalScrollbar = true;
			this.lbMessages.Name = "lbMessages";
			this.lbMessages.Size = new System.Drawing.Size(540, 108);
			this.lbMessages.TabIndex = 1;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(540, 480);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tcPages,
																		  this.lbMessages});
			this.Name = "MainForm";
			this.tcPages.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
