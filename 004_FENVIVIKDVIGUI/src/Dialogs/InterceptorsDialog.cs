/*
 * Base for dialogs that list the interceptors of one chain and let the user remove one through a
 * context menu. ShowDialog records the chain ID and fills a ManagedObjectListViewDialog from the
 * given enumerator. A removal then uses that stored ID together with the selected row's index as
 * the position in the chain. Subclasses supply only RemoveInterceptor, which picks the send or
 * receive registry call. Messages go out through SystemEvent, prefixed with the subclass's tag
 * when one is given.
 */
using System;
using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Util;
using FENVIVIK.DVI.GUI.ManagedObjects;

using System.Windows.Forms;
using System.Threading;

namespace FENVIVIK.DVI.GUI.Dialogs
{
	public abstract class InterceptorsDialog
	{
		private ManagedObjectListViewDialog dlgInterceptors;

		private ContextMenu cmInterceptorsPopup;

		private MenuItem miRemoveInterceptor;

		private string                         strEventMessagePrefix;

		private PlatformInterceptorChainRegistry       picRemoteRegistry;
		/// <summary>
		/// Guid.Empty until ShowDialog sets it; a removal acts on whichever chain was shown last.
		/// </summary>
		private Guid                           guiChainID;
		///////////////////////////////////////////////////////////////////////////////////

		public InterceptorsDialog(string strTitle, string strEventMessagePrefix, PlatformInterceptorChainRegistry picRemoteRegistry)
		{
			this.strEventMessagePrefix = strEventMessagePrefix;
			this.picRemoteRegistry     = picRemoteRegistry;
			this.guiChainID = Guid.Empty;

			miRemoveInterceptor  = new MenuItem("&Remove Interceptor");

			miRemoveInterceptor.Click  += new EventHandler(miRemoveInterceptor_Click);

			cmInterceptorsPopup  = new ContextMenu(new MenuItem[] {miRemoveInterceptor});

			cmInterceptorsPopup.Popup += new EventHandler(cmInterceptorsPopup_Popup);

			dlgInterceptors = new ManagedObjectListViewDialog(cmInterceptorsPopup);

			dlgInterceptors.Text = strTitle;
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void cmInterceptorsPopup_Popup(Object objSource, EventArgs eaArgs)
		{
			// The click handler reads SelectedItems[0], so removal is offered only when a row is
			// selected.
			miRemoveInterceptor.Enabled  = dlgInterceptors.SelectedItems.Count > 0;
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void miRemoveInterceptor_Click(Object objSource, EventArgs eaArgs)
		{
			ThreadWithArgumentsStart thrstInvokeRemoveInterceptorThreadBody = new ThreadWithArgumentsStart(RemoveInterceptorThreadBody);

			// The ListViewItem itself is passed to the thread, so its index is read when the
			// thread runs, not at click time.
			Thread thrInterceptorRemoval = ThreadWithArgumentsFactory.CreateThread
				(
					thrstInvokeRemoveInterceptorThreadBody,
					dlgInterceptors.SelectedItems[0]
				);

			thrInterceptorRemoval.IsBackground = true;

			thrInterceptorRemoval.Start();
		}

		///////////////////////////////////////////////////////////////////////////////////

		public void ShowDialog(Guid guiChainID, System.Collections.IEnumerator enmInterceptors)
		{
			this.guiChainID = guiChainID;

			dlgInterceptors.ShowDialog(enmInterceptors);
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void RemoveInterceptorThreadBody(Object objSelectedItem)
		{
			try
			{
				ListViewItem lviSelectedInterceptor = (ListViewItem) objSelectedItem;

				// The row's index in the list is taken as the interceptor's position in the chain.
				RaiseSystemEvent("Removing interceptor at index [" + lviSelectedInterceptor.Index + "] from chain [" + guiChainID + "].");

				RemoveInterceptor(picRemoteRegistry, guiChainID, lviSelectedInterceptor.Index);

				RaiseSystemEvent("Interceptor removed.");

				// The row leaves the list only after the registry call returns; if that call
				// throws, the row stays and the error is reported.
				lviSelectedInterceptor.Remove();
			}
			catch (Exception excError)
			{
				RaiseSystemEvent(excError.ToString());
			}
		}

		///////////////////////////////////////////////////////////////////////////////////

		protected abstract void RemoveInterceptor(PlatformInterceptorChainRegistry picRemoteRegistry, Guid guiChainID, int intIndex);

		///////////////////////////////////////////////////////////////////////////////////

		private void RaiseSystemEvent(string strMessage)
		{
			if (SystemEvent != null)
			{
				// With a null prefix the message goes out unchanged; with "RI" it becomes "RI:
				// Interceptor removed.".
				string strPrefixedMessage = strEventMessagePrefix != null ? strEventMessagePrefix + ": " + strMessage : strMessage;

                SystemEvent(this, new FENVIVIK.DRSS.Util.SystemEventArgs(strPrefixedMessage));
			}
		}

		///////////////////////////////////////////////////////////////////////////////////

		public event FENVIVIK.DRSS.Util.SystemEventDelegate SystemEvent;

		///////////////////////////////////////////////////////////////////////////////////
	}
}
