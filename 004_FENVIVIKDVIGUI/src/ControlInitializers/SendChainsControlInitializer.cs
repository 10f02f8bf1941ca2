/*
 * Sets up the send-chains page. It builds a context menu with a single View Interceptors item,
 * names GetSIChains as the page's producer, and creates a SendInterceptorsDialog for a chain's
 * interceptors. Choosing the item disables the page and passes the selected row's ObjectID to a
 * background thread. That thread fetches the chain elements, shows the modal dialog and then
 * re-enables the page. InitializeControl has to run before the menu appears on the page, and
 * messages go out through SystemEvent with an "SC: " prefix.
 */
using System;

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
	public class SendChainsControlInitializer
	{
		///////////////////////////////////////////////////////////////////////////////////

		private ContextMenu			  cmSendChainsPopup;
		private MenuItem			  miViewInterceptors;

		///////////////////////////////////////////////////////////////////////////////////

		private	RefreshableManagedObjectListViewControl	ctrSendChainsPageControl;

		private	PlatformInterceptorChainRegistry			picRemoteRegistry;

		/// <summary>
		/// One dialog, created once and reused for every chain; its SystemEvent is forwarded with
		/// an extra "SC: " prefix.
		/// </summary>
		private SendInterceptorsDialog dlgSendInterceptors;
    
		///////////////////////////////////////////////////////////////////////////////////

		public SendChainsControlInitializer(RefreshableManagedObjectListViewControl ctrSendChainsPageControl, PlatformInterceptorChainRegistry picRemoteRegistry)
		{
			miViewInterceptors  = new MenuItem("&View Interceptors");
			miViewInterceptors.Click  += new EventHandler(miViewInterceptors_Click);

			cmSendChainsPopup     = new ContextMenu(new MenuItem[] {miViewInterceptors});
			cmSendChainsPopup.Popup  += new EventHandler(cmSendChainsPopup_Popup);

			this.ctrSendChainsPageControl = ctrSendChainsPageControl;
			this.picRemoteRegistry        = picRemoteRegistry;

			dlgSendInterceptors = new SendInterceptorsDialog(picRemoteRegistry);

			dlgSendInterceptors.SystemEvent += new FENVIVIK.DRSS.Util.SystemEventDelegate(SystemEvent_Forwarder);
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void cmSendChainsPopup_Popup(Object objSource, EventArgs eaArgs)
		{
			// The click handler indexes SelectedItems[0], so the item is enabled only when a row
			// is selected.
			bool bolEnabled = ctrSendChainsPageControl.SelectedItems.Count > 0;

			miViewInterceptors.Enabled = bolEnabled;
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void miViewInterceptors_Click(Object objSource, EventArgs eaArgs)
		{
			ManagedObjectInformation moifSelectedSIChain = (ManagedObjectInformation) ctrSendChainsPageControl.SelectedItems[0].Tag;

			// The page is disabled until the thread body re-enables it after the dialog closes.
			ctrSendChainsPageControl.Enabled = false;

			ThreadWithArgumentsStart thrstDisplayDialogThreadBody = new ThreadWithArgumentsStart(HandleInterceptorsDialogDisplayThreadBody);

			Thread thrDialogDisplay = ThreadWithArgumentsFactory.CreateThread
				(
					thrstDisplayDialogThreadBody,
					moifSelectedSIChain.ObjectID
				);

			// As a background thread it does not keep the process alive once the foreground
			// threads end.
			thrDialogDisplay.IsBackground = true;

			thrDialogDisplay.Start();
		}

		///////////////////////////////////////////////////////////////////////////////////		

        private void SystemEvent_Forwarder(object sender, FENVIVIK.DRSS.Util.SystemEventArgs e)
        {
            // A dialog message such as "SI: Interceptor removed." reaches listeners as "SC: SI:
            // Interceptor removed.".
            RaiseSystemEvent(e.Message);
        }

		///////////////////////////////////////////////////////////////////////////////////

		public void InitializeControl()
		{
			// Hands the popup menu, the "SC" string and GetSIChains as the producer delegate to
			// the page.
			ctrSendChainsPageControl.InitializeControl
				(
					cmSendChainsPopup,
					"SC",
					new ManagedObjectProducerDelegate(picRemoteRegistry.GetSIChains)
				);
		}

		///////////////////////////////////////////////////////////////////////////////////

		public event FENVIVIK.DRSS.Util.SystemEventDelegate SystemEvent;

		///////////////////////////////////////////////////////////////////////////////////

		private void HandleInterceptorsDialogDisplayThreadBody(Object objChainID)
		{
			try
			{
				// The argument is the ObjectID passed by the click handler; if the cast fails, the
				// error is reported by the catch.
				Guid guiChainID = (Guid) objChainID;

				RaiseSystemEvent("Retrieving interceptor information for chain [" + guiChainID + "].");

				// The chain elements are fetched on this thread before the dialog is shown.
				System.Collections.IEnumerator enmChainInterceptors = picRemoteRegistry.GetSIChainElements(guiChainID);

				// This call blocks until the modal dialog closes.
				dlgSendInterceptors.ShowDialog(guiChainID, enmChainInterceptors);
			}
			catch (Exception excError)
			{
				// Errors are reported as text instead of escaping the thread, which would end the
				// process.
				RaiseSystemEvent(excError.ToString());
			}

			// This runs after success and after any caught failure, so an error never leaves the
			// page disabled; the page is changed on the thread of its window.
			ctrSendChainsPageControl.Invoke((MethodInvoker)delegate { ctrSendChainsPageControl.Enabled = true; });
		}

		///////////////////////////////////////////////////////////////////////////////////		

		private void RaiseSystemEvent(string strMessage)
		{
			// With no listeners attached, nothing is sent.
			if (SystemEvent != null)
			{
				SystemEvent(this, new FENVIVIK.DRSS.Util.SystemEventArgs("SC: " + strMessage));
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////
	}
}
