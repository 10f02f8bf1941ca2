using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System;
using FENVIVIK.CallTracking;

namespace FENVIVIK.DVI.GUI.CallTracking
{
	/// <summary>
	/// Page of up to 15 labelled trace graphs, one per target ID, fed by a background thread that
	/// polls the call log.
	/// </summary>
	public class CallTrackingPageControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The maximum number of active traces that will be displayed. 
		/// This is a somewhat arbitrary limit that just keeps the screen
		/// from becoming too cluttered since the CallTraceControls don't
		/// scroll.
		/// </summary>
		public const int			intMaximumTraceCount = 15;

		/// <summary>
		/// The amount of time to wait between queries for call information.
		/// </summary>
		public const int			intRefreshDelay				= 500;

		/// <summary>
		/// The width of the control.
		/// </summary>
		public const int			intControlWidth				= 500;

		/// <summary>
		/// The margin at the top of the control.
		/// </summary>
		public const int			intTopMargin				= 10;

		/// <summary>
		/// The height of the target ID labels.
		/// </summary>
		public const int			intLabelHeight				= 16;

		/// <summary>
		/// The gap between the target ID label and the trace graph.
		/// </summary>
		public const int			intInternalGap				= 5;

		/// <summary>
		/// The height of the trace graphs.
		/// </summary>
		public const int			intTraceHeight				= 40;

		/// <summary>
		/// The gap between trace controls.
		/// </summary>
		public const int			intExternalGap				= 15;

		/// <summary>
		/// The pop-up menu with options.
		/// </summary>
		private System.Windows.Forms.ContextMenu	cmCallTrackingPopup;

        /// <summary>
		/// Menu item for clearing the log.
		/// </summary>
		private System.Windows.Forms.MenuItem		miClear;

		/// <summary>
		/// Set of controls to label each call tracecontrol.
		/// </summary>
		private System.Windows.Forms.Label []		lblTargetIDs;

		/// <summary>
		/// Set of active call traces.
		/// </summary>
		private CallTraceControl []					ctcCallTraces;

		/// <summary>
		/// Index pointing to the next available trace control. When a new
		/// call is received this index will be pointing to the next
		/// open call tracecontrol where the new information should be displayed.
		/// </summary>
		private int									intNextAvailableControl;

		/// <summary>
		/// Map from target IDs to trace controls.
		/// </summary>
		private Hashtable							htTargetIDToCallTrace;
		
		/// <summary>
		/// Designer-required variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The call log from which call information is retrieved.
		/// </summary>
		private CallLog								clCallLog;

		/// <summary>
		/// Initializes a new instance of the CallTrackingPageControl class.
		/// </summary>
		public CallTrackingPageControl()
		{
			// This call is required by the Win Form Designer.
			InitializeComponent();

			// Labels and traces are built once up front and handed out in order; a slot is never
			// freed except by Clear.
			this.lblTargetIDs				= new Label[intMaximumTraceCount];
			this.ctcCallTraces				= new CallTraceControl[intMaximumTraceCount];
			this.intNextAvailableControl	= 0;
			this.htTargetIDToCallTrace		= new Hashtable();

			int intCurrentY					= CallTrackingPageControl.intTopMargin;
			for(int intIndex = 0; intIndex < this.lblTargetIDs.Length; intIndex++)
			{
				// Create the control that will be used to label this call trace.
				Label lblCurrentLabel			= new Label();
				lblCurrentLabel.Font			= new Font("Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
				lblCurrentLabel.Height			= CallTrackingPageControl.intLabelHeight;
				lblCurrentLabel.Width			= CallTrackingPageControl.intControlWidth;
				lblCurrentLabel.Location		= new Point(0, intCurrentY);
				intCurrentY						+= (CallTrackingPageControl.intLabelHeight +
													CallTrackingPageControl.intInternalGap);

				this.lblTargetIDs[intIndex]		= lblCurrentLabel;
				this.Controls.Add(lblCurrentLabel);

				// Create the trace graph for this fixture.
				CallTraceControl ctcCurrentControl		= new CallTraceControl();
				ctcCurrentControl.Height				= CallTrackingPageControl.intTraceHeight;
				ctcCurrentControl.Width					= CallTrackingPageControl.intControlWidth;
				ctcCurrentControl.Location				= new Point(0, intCurrentY);
				this.ctcCallTraces[intIndex]			= ctcCurrentControl;

				this.Controls.Add(ctcCurrentControl);

				// Calculate the y coordinate for the next fixture.
				intCurrentY		+=  (CallTrackingPageControl.intTraceHeight +
									CallTrackingPageControl.intExternalGap);
			}
		}

		private void
		miClear_Click(Object objSource, System.EventArgs eaArgs)
		{
			// Same lock the refresh thread holds while assigning slots, so a slot cannot be handed
			// out mid-reset.
			lock(this.htTargetIDToCallTrace)
			{
				// Clear all calls and their traces.
				for(int intIndex = 0; intIndex < this.intNextAvailableControl; intIndex++)
				{
					this.lblTargetIDs[intIndex].Text		= "";
					this.ctcCallTraces[intIndex].ClearTrace();
				}
                this.intNextAvailableControl			= 0;
				this.htTargetIDToCallTrace.Clear();
			}
		}

		public void
		InitializeControl(CallLog clCallLog)
		{
			this.clCallLog			= clCallLog;

			// Spin off a thread to perform the updating (calls to the call log)
			ThreadStart thsBody		= new ThreadStart(RefreshThreadBody);
			Thread thdRefreshThread	= new Thread(thsBody);

			thdRefreshThread.IsBackground = true;
			thdRefreshThread.Start();
		}

		private void
		RefreshThreadBody()
		{
			while(true)
			{
				// Polls the call log every 500 ms.
				Thread.Sleep(CallTrackingPageControl.intRefreshDelay);

				Guid [] guidTargetIDs = clCallLog.TargetIDs;
				for(int intTargetIndex = 0; intTargetIndex < guidTargetIDs.Length; intTargetIndex++)
				{
					lock(htTargetIDToCallTrace)
					{
						// If this is the first time we have seen this target ID set up a trace panel.
						bool bolIgnore				= false;
						Guid guidCurrentTargetID	= guidTargetIDs[intTargetIndex];
						if(!this.htTargetIDToCallTrace.ContainsKey(guidCurrentTargetID))
						{
							// Once all 15 slots are taken, new targets are skipped and their
							// entries stay in the call log rather than being removed.
							if(this.intNextAvailableControl < CallTrackingPageControl.intMaximumTraceCount)
							{
								Label lblLabel				= this.lblTargetIDs[this.intNextAvailableControl];
								CallTraceControl ctcCurrent	= this.ctcCallTraces[this.intNextAvailableControl];
								this.intNextAvailableControl++;
								// Set on the thread of the form's window (a page not shown yet has no window
								// of its own), without waiting, as Clear holds this lock on that thread.
								this.FindForm().BeginInvoke((MethodInvoker)delegate { lblLabel.Text = guidCurrentTargetID.ToString(); });
								this.htTargetIDToCallTrace.Add(guidCurrentTargetID, ctcCurrent);
							}
							else
							{
								bolIgnore = true;
							}
						}

						if(bolIgnore == false) 
						{
							// Update the trace control for the current target ID from the call log.
							ICollection clctLogEntries = clCallLog.RemoveLogEntries(guidCurrentTargetID);
							CallTraceControl ctcCurrent = (CallTraceControl)this.htTargetIDToCallTrace[guidCurrentTargetID];
							ctcCurrent.UpdateTrace(clctLogEntries);
						}
					}
				}
				// Refresh is marshalled to the thread of the form's window.
				this.FindForm().Invoke((MethodInvoker)this.Refresh);
			}
		}

		protected override void 
		Dispose( bool bolDisposing )
		{
			if(bolDisposing == true)
			{
				if(this.components != null)
					this.components.Dispose();
			}
			base.Dispose(bolDisposing);
		}
		
		#region InitializeComponent
		private void InitializeComponent()
		{
			this.cmCallTrackingPopup = new System.Windows.Forms.ContextMenu();
			this.miClear = new System.Windows.Forms.MenuItem();
			// 
			// cmCallTrackingPopup
			// 
			this.cmCallTrackingPopup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								 this.miClear});
			// 
			// miClear
			// 
			this.miClear.Index = 0;
			this.miClear.Text = "&Clear";
			this.miClear.Click += new System.EventHandler(this.miClear_Click);
            // 
			// CallTrackingPageControl
			// 
			this.AutoScroll = true;
			this.AutoScrollMargin = new System.Drawing.Size(5, 5);
			this.ContextMenu = this.cmCallTrackingPopup;
			this.Location = new System.Drawing.Point(4, 3);
			this.Name = "CallTrackingPageControl";
			this.Size = new System.Drawing.Size(328, 219);
		}
		#endregion
	}
}
