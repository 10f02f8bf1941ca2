namespace FENVIVIK.DVI.GUI.ManagedObjects
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Threading;

	using FENVIVIK.DRSS.Util;
	using FENVIVIK.DVI.GUI;

	/// <summary>
	/// A delegate associated with a source of <code>ManagedObject</code>s, usually
	/// a <code>ManagedObjectManager</code>.
	/// </summary>
	/// <returns>An enumeration of <code>ManagedObject</code>s.</returns>
	/// <seealso cref="ManagedObjectManager"/>
	/// <seealso cref="ManagedObject"/>
	public delegate IEnumerator ManagedObjectProducerDelegate();

	/// <summary>
	/// A specialization of the <code>ManagedObjectListViewControl</code> that lets the user
	/// refresh the contained managed objects.
	/// </summary>
	/// <seealso cref="ManagedObjectListViewControl"/>
	public class RefreshableManagedObjectListViewControl : System.Windows.Forms.UserControl
	{
		// form fields /////////////////////////////////////////////////////////////
		private FENVIVIK.DVI.GUI.ManagedObjects.ManagedObjectListViewControl mlvManagedObjects;
		private System.Windows.Forms.Button btnRefresh;
		///////////////////////////////////////////////////////////// end form fields

		/// <summary>
		/// A sender-dependent string that prefixes each notification message.
		/// </summary>
		private string strEventMessagePrefix;

		/// <summary>
		/// Delegate to a managed object producer, normally a <code>ManagedObjectManager</code>.
		/// </summary>
		/// <seealso cref="ManagedObjectManager"/>
		/// <seealso cref="ManagedObjectProducerDelegate"/>
		private ManagedObjectProducerDelegate dlgManagedObjectProducer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RefreshableManagedObjectListViewControl()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// override defaults
			strEventMessagePrefix = null;
			// The refresh button starts disabled in the designer code and is first enabled only
			// after a refresh started from InitializeControl completes.
			dlgManagedObjectProducer = null;
		}

		/// <seealso cref="System.Windows.Forms.ListView.SelectedListViewItemCollection"/>
		public ListView.SelectedListViewItemCollection SelectedItems
		{
			get { return mlvManagedObjects.SelectedItems; }
		}

		private void btnRefresh_Click(object objSource, System.EventArgs eaArgs)
		{
			RefreshManagedObjects();
		}

		/// <summary>
		/// Initializes the <code>ManagedObjectListViewControl</code> component.
		/// </summary>
		/// <param name="cmManagedObjectsPopup">The context menu to be associated with the <code>ManagedObjectListViewControl</code>.</param>
		/// <param name="strEventMessagePrefix">A constant that prefixes notification messages sent to <code>SystemEvent</code> subscribers; conventionally this is the sender's name.</param>
		/// <param name="dlgManagedObjectProducer">The delegate bound to the source of the managed objects (usually a <code>ManagedObjectManager</code>).</param>
		/// <seealso cref="ManagedObjectListViewControl"/>
		/// <seealso cref="SystemEvent"/>
		public virtual void InitializeControl(ContextMenu cmManagedObjectsPopup,
											  string strEventMessagePrefix,
											  ManagedObjectProducerDelegate dlgManagedObjectProducer)
		{
			// The context menu must be attached before the first refresh below fills the list.
			mlvManagedObjects.InitializeControl(cmManagedObjectsPopup);

			// Prefix and producer are stored before the automatic refresh because the worker
			// thread reads both. A null prefix sends messages unprefixed.
			this.strEventMessagePrefix = strEventMessagePrefix;
			this.dlgManagedObjectProducer = dlgManagedObjectProducer;

			// auto refresh
			RefreshManagedObjects();
		}

		/// <summary>
		/// Prepend the sender-specific prefix to the specified message and propagate it to
		/// any subscribers of the <code>SystemEvent</code> delegate.
		/// </summary>
		/// <param name="strMessage">The message text to propagate.</param>
		/// <seealso cref="strEventMessagePrefix"/>
		private void RaiseSystemEvent(string strMessage)
		{
			// propagate the event indirectly if there are possible subscribers
			if (this.SystemEvent != null)
			{
				// to be helpful, if there's an event message prefix use it
				string strFilteredMessage =
					(strEventMessagePrefix != null
						 ? strEventMessagePrefix + ": " + strMessage
						 : strMessage);

				// With prefix "Manager" and message "done", subscribers receive "Manager: done".
				this.SystemEvent(this, new SystemEventArgs(strFilteredMessage));
			}
		}

		/// <summary>
		/// Runs the producer on a background thread so a slow producer does not block the caller,
		/// and disables the button until the thread finishes so clicks cannot start overlapping
		/// refreshes.
		/// </summary>
		private void RefreshManagedObjects()
		{
			// avoid ineffective recursion
			btnRefresh.Enabled = false;

			ThreadStart thdRefreshThreadBody = new ThreadStart(RefreshManagedObjectsThreadBody);
			Thread thdRefreshThread = new Thread(thdRefreshThreadBody);
			// A background thread does not keep the process alive, so closing the application is
			// not held up by a refresh that is still running.
			thdRefreshThread.IsBackground = true;
			thdRefreshThread.Start();
		}

		/// <summary>
		/// Either a timestamped status or the exception text is raised, never both. The button is
		/// re-enabled on both paths because the catch swallows every exception.
		/// </summary>
		private void RefreshManagedObjectsThreadBody()
		{
			try
			{
				// ask the delegate we're bound to for another compilation of
				// managed objects
				IEnumerator enuManagedObjects = dlgManagedObjectProducer();
				// The list view is filled on the thread of the form's window (a page not shown yet
				// has no window of its own); filling it from this worker thread races the window's
				// own text layout.
				FindForm().Invoke((MethodInvoker)delegate { mlvManagedObjects.RefreshManagedObjects(enuManagedObjects); });

				RaiseSystemEvent("View last refreshed " + DateTime.Now + ".");
			}
			catch (Exception excError)
			{
				// The full exception text, including the stack trace, goes to subscribers as the
				// status message, prefixed like any other message.
				RaiseSystemEvent(excError.ToString());
			}

			FindForm().Invoke((MethodInvoker)delegate { btnRefresh.Enabled = true; });
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool bolDisposing )
		{
			// components stays null unless the designer adds container-owned components, so it is
			// checked before disposing.
			if( bolDisposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( bolDisposing );
		}

		/// <summary>
		/// This event is used to forward notifications, such as status messages.
		/// </summary>
		public event SystemEventDelegate SystemEvent;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mlvManagedObjects = new FENVIVIK.DVI.GUI.ManagedObjects.ManagedObjectListViewControl();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mlvManagedObjects
			// 
			this.mlvManagedObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mlvManagedObjects.Location = new System.Drawing.Point(8, 8);
			this.mlvManagedObjects.Name = "mlvManagedObjects";
			this.mlvManagedObjects.Size = new System.Drawing.Size(240, 168);
			this.mlvManagedObjects.TabIndex = 0;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Enabled = false;
			this.btnRefresh.Location = new System.Drawing.Point(16, 176);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(225, 23);
			this.btnRefresh.TabIndex = 3;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// RefreshableManagedObjectListViewControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnRefresh,
																		  this.mlvManagedObjects});
			this.Name = "RefreshableManagedObjectListViewControl";
			this.Size = new System.Drawing.Size(256, 208);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
