/*
 * Wires up the receive-chains page of a list view control. It builds a context menu with View
 * Interceptors and Deploy Call Tracking items, names GetRIChains as the page's producer, and
 * creates one dialog for a chain's interceptors. A menu click reads the ManagedObjectInformation
 * tagged on the first selected row and hands its ObjectID to a background thread, so registry
 * calls run off the window's thread. InitializeControl has to be called after construction for the
 * menu and producer to reach the page. Status and error text from this class and from its dialog
 * go out through SystemEvent with an "RC: " prefix.
 */
using System;

using FENVIVIK.CallTracking;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Util;

using FENVIVIK.DVI.GUI.Dialogs;
using FENVIVIK.DVI.GUI.ManagedObjects;

using System.Windows.Forms;
using System.Threading;

namespace FENVIVIK.DVI.GUI.ControlInitializers
{
	public class ReceiveChainsControlInitializer
	{
		///////////////////////////////////////////////////////////////////////////////////

		private ContextMenu			cmReceiveChainsPopup;
		private MenuItem			miViewInterceptors;
		private MenuItem			miSeparator;
		private MenuItem			miDeployCallTracking;

		///////////////////////////////////////////////////////////////////////////////////

		private	RefreshableManagedObjectListViewControl	ctrReceiveChainsPageControl;

		private	PlatformInterceptorChainRegistry			picRemoteRegistry;
		private	PlatformHostedObjectAddress					phoCallLogAddress;

		/// <summary>
		/// Built once in the constructor and reused for every chain viewed; its messages are passed
		/// on through SystemEvent_Forwarder.
		/// </summary>
		private ReceiveInterceptorsDialog dlgReceiveInterceptors;
    
		///////////////////////////////////////////////////////////////////////////////////

		public ReceiveChainsControlInitializer(RefreshableManagedObjectListViewControl ctrReceiveChainsPageControl, PlatformInterceptorChainRegistry picRemoteRegistry, PlatformHostedObjectAddress phoCallLogAddress)
		{
			miViewInterceptors   = new MenuItem("&View Interceptors");
			// A caption of "-" makes a separator line between the two actions.
			miSeparator          = new MenuItem("-");
			miDeployCallTracking = new MenuItem("Deploy Call &Tracking");

			miViewInterceptors.Click   += new EventHandler(miViewInterceptors_Click);
			miDeployCallTracking.Click += new EventHandler(miDeployCallTracking_Click);

			cmReceiveChainsPopup = new ContextMenu(new MenuItem[] {miViewInterceptors, miSeparator, miDeployCallTracking});

			cmReceiveChainsPopup.Popup += new EventHandler(cmReceiveChainsPopup_Popup);

			this.ctrReceiveChainsPageControl = ctrReceiveChainsPageControl;
			this.picRemoteRegistry			 = picRemoteRegistry;
            this.phoCallLogAddress           = phoCallLogAddress;

			dlgReceiveInterceptors = new ReceiveInterceptorsDialog(picRemoteRegistry);

			dlgReceiveInterceptors.SystemEvent += new FENVIVIK.DRSS.Util.SystemEventDelegate(SystemEvent_Forwarder);
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void cmReceiveChainsPopup_Popup(Object objSource, EventArgs eaArgs)
		{
			// Both actions index SelectedItems[0], so with no row selected they are disabled
			// before the menu opens.
			bool bolEnabled = ctrReceiveChainsPageControl.SelectedItems.Count > 0;

			miViewInterceptors.Enabled   =
			miDeployCallTracking.Enabled = bolEnabled;
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void miViewInterceptors_Click(Object objSource, EventArgs eaArgs)
		{
			ManagedObjectInformation moifSelectedRIChain = (ManagedObjectInformation) ctrReceiveChainsPageControl.SelectedItems[0].Tag;

			// The page stays disabled until the thread body re-enables it after the dialog closes,
			// so the page can't be used while a view is pending.
			ctrReceiveChainsPageControl.Enabled = false;

			ThreadWithArgumentsStart thrstDisplayDialogThreadBody = new ThreadWithArgumentsStart(HandleInterceptorsDialogDisplayThreadBody);

			Thread thrDialogDisplay = ThreadWithArgumentsFactory.CreateThread
				(
					thrstDisplayDialogThreadBody,
					moifSelectedRIChain.ObjectID
				);

			// As background threads, these do not keep the process alive once the foreground
			// threads end.
			thrDialogDisplay.IsBackground = true;

			thrDialogDisplay.Start();
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void miDeployCallTracking_Click(Object objSource, EventArgs eaArgs)
		{
			// Unlike viewing, deployment leaves the page enabled while the thread runs.
			ManagedObjectInformation moifSelectedRIChain = (ManagedObjectInformation) ctrReceiveChainsPageControl.SelectedItems[0].Tag;

			ThreadWithArgumentsStart thrstDeployCallTrackingThreadBody = new ThreadWithArgumentsStart(DeployCallTrackingThreadBody);

			Thread thrCallTrackingDeployment = ThreadWithArgumentsFactory.CreateThread
				(
					thrstDeployCallTrackingThreadBody,
					moifSelectedRIChain.ObjectID
				);

			thrCallTrackingDeployment.IsBackground = true;

			thrCallTrackingDeployment.Start();
		}

		///////////////////////////////////////////////////////////////////////////////////		

        private void SystemEvent_Forwarder(object sender, FENVIVIK.DRSS.Util.SystemEventArgs e)
        {
            // Dialog messages already carry the dialog's prefix and get this class's prefix as
            // well, e.g. "RC: RI: Interceptor removed.".
            RaiseSystemEvent(e.Message);
        }

		///////////////////////////////////////////////////////////////////////////////////

		public void InitializeControl()
		{
			// Attaches the popup menu and passes GetRIChains as the page's producer delegate,
			// together with the "RC" string.
			ctrReceiveChainsPageControl.InitializeControl
				(
					cmReceiveChainsPopup,
					"RC",
					new ManagedObjectProducerDelegate(picRemoteRegistry.GetRIChains)
				);
		}

		///////////////////////////////////////////////////////////////////////////////////

		public event FENVIVIK.DRSS.Util.SystemEventDelegate SystemEvent;

		///////////////////////////////////////////////////////////////////////////////////

		private void HandleInterceptorsDialogDisplayThreadBody(Object objChainID)
		{
			try
			{
				// The argument is the ObjectID from the click handler; if it is not a Guid the
				// cast throws and the catch reports it.
				Guid guiChainID = (Guid) objChainID;

				RaiseSystemEvent("Retrieving interceptor information for chain [" + guiChainID + "].");

				System.Collections.IEnumerator enmChainInterceptors = picRemoteRegistry.GetRIChainElements(guiChainID);

				// ShowDialog is modal and blocks this thread until the dialog closes, so the page
				// is re-enabled only after that.
				dlgReceiveInterceptors.ShowDialog(guiChainID, enmChainInterceptors);
			}
			catch (Exception excError)
			{
				// The full exception text is reported rather than rethrown, because an exception
				// escaping a thread body would end the process.
				RaiseSystemEvent(excError.ToString());
			}

			// This runs after success and after any caught failure, so an error never leaves the
			// page disabled; the page is changed on the thread of its window.
			ctrReceiveChainsPageControl.Invoke((MethodInvoker)delegate { ctrReceiveChainsPageControl.Enabled = true; });
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void DeployCallTrackingThreadBody(Object objReceiveChainID)
		{
			try
			{
				Guid guiReceiveChainID = (Guid) objReceiveChainID;

				RaiseSystemEvent("Deploying call tracking interceptor to receive chain [" + guiReceiveChainID + "].");

				// Registers CallTrackingReceiveInterceptor at index 0 of the chain, with
				// phoCallLogAddress as the only element of the argument array sent with the type.
				picRemoteRegistry.RegisterReceiveInterceptor
					(
						guiReceiveChainID,
						0,
						typeof(FENVIVIK.CallTracking.CallTrackingReceiveInterceptor),
						new object[] {phoCallLogAddress}
					);

				RaiseSystemEvent("Call tracking interceptor deployed.");
			}
			catch (Exception excError)
			{
				RaiseSystemEvent(excError.ToString());
			}
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void RaiseSystemEvent(string strMessage)
		{
			// With no listeners attached, messages are dropped; otherwise each one is prefixed,
			// e.g. "RC: Call tracking interceptor deployed.".
			if (SystemEvent != null)
			{
				SystemEvent(this, new FENVIVIK.DRSS.Util.SystemEventArgs("RC: " + strMessage));
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////
	}
}
