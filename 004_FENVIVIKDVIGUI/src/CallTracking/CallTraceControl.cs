using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FENVIVIK.CallTracking;
using FENVIVIK.DVI.GUI.Rendering;

namespace FENVIVIK.DVI.GUI.CallTracking
{
	/// <summary>
	/// Timeline of recent calls for one target, newest at the left edge and oldest at the right,
	/// one dot per call coloured by method name.
	/// </summary>
	public class CallTraceControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The length of the trace.
		/// </summary>
		private long			lonTraceLength;

		/// <summary>
		/// The log entries to be displayed.
		/// </summary>
		private ArrayList		alLogEntries;

		/// <summary>
		/// Map from points in the drawing coordinate system back to their log entries.
		/// </summary>
		private Hashtable		htPointToLogEntry;

		/// <summary>
		/// The dialog box used to display information about individual methods calls.
		/// </summary>
		private MethodCallDialog	dlgMethodCallDialog;

		/// <summary>
		/// Designer-required variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes a new instance of the CallTraceControl class.
		/// </summary>
		public CallTraceControl()
		{
			// This call is required by the Win Form Designer.
			InitializeComponent();

			// Trace window in milliseconds; 30000 shows the last 30 seconds.
			this.lonTraceLength		= 30000;
			this.alLogEntries		= new ArrayList();
			this.htPointToLogEntry	= new Hashtable();
			this.dlgMethodCallDialog	= new MethodCallDialog();
		}
		
		public long 
		TraceLength
		{
			get
			{
				return this.lonTraceLength;
			}
			set
			{
				this.lonTraceLength = value;
				// Invalidate alone would wait for the next paint message; Update forces the redraw
				// now so the new window length shows at once.
				this.Invalidate();
				this.Update();
			}
		}

		private void 
		CallTraceControl_Resize(Object objSource, System.EventArgs eaArgs)
		{
			// Force a repaint when the user control is resized.
			this.Invalidate();
			this.Update();
		}

		private void 
		CallTraceControl_MouseDown(Object objSource, System.Windows.Forms.MouseEventArgs meaArgs)
		{
			// Same lock OnPaint holds while rebuilding the map, so a click never walks the keys
			// while they are being cleared.
			lock(htPointToLogEntry)
			{
				// Find any points close to this one and open an info dialog for them.
				int intRadius = this.Height / 5;

				// Keys are each dot's top-left corner, not its centre, so the hit test is offset
				// by half a diameter.
				int intHalfDiameter = this.Height / 3 / 2;
				ICollection clctPoints = htPointToLogEntry.Keys;
				foreach(Point pntCurrent in clctPoints)
				{
					// With Height 40 the radius is 8; every dot whose centre is within 8 pixels opens
					// the dialog, each later Show overwriting the earlier one.
					int intDistance = (int)Math.Sqrt(Math.Pow(pntCurrent.X + intHalfDiameter - meaArgs.X, 2) +
										Math.Pow(pntCurrent.Y + intHalfDiameter - meaArgs.Y, 2));

					// Test to see if this point is close enough to the one that was
					// selected to warrant showing its log entry.
					//  
					if(intDistance <= intRadius)
					{
						CallLogEntry cleCurrent = (CallLogEntry)htPointToLogEntry[pntCurrent];
						this.dlgMethodCallDialog.Show(cleCurrent);
					}
				}
			}
		}

		public void 
		UpdateTrace(ICollection colLogEntries)
		{
			lock(alLogEntries)
			{
				// Called from the refresh thread; the lock keeps this from interleaving with
				// OnPaint, which drains and refills the same list.
				this.alLogEntries.AddRange(colLogEntries);
			}
		}

		public void 
		ClearTrace()
		{
			lock(alLogEntries)
			{
				this.alLogEntries.Clear();
			}
		}

		protected override void 
		OnPaint(PaintEventArgs peaArgs)
		{
			base.OnPaint (peaArgs);

			// Draw a graph of the log entries.
			Graphics grf					= peaArgs.Graphics;
			Font fnt						= new Font("Sans Serif", 4);
			SolidBrush br					= new SolidBrush(this.BackColor);
			Pen pn							= new Pen(this.ForeColor, 1);
			Rectangle rc					= new Rectangle(new Point(0, 0),
									   new Size(this.Width - 1, this.Height - 1));
			// Ruler marks every 1000 ms across the trace length.
			ShapeRenderingUtilities.DrawRuler(grf, pn, br, fnt, rc, this.lonTraceLength, 1000);

			int intEllipseDiameter			= this.Height / 3;
			int intEllipseYCoordinate		= this.Height / 2 - intEllipseDiameter / 2;
			// Both this and each entry's time use the same fixed epoch, so only their difference
			// matters.
			long lonCurrentTimestamp		= (long)(DateTime.Now - new DateTime(2000, 1, 1)).TotalMilliseconds;
			long lonTimestampCutoff			= lonCurrentTimestamp - this.lonTraceLength;

			lock(this.alLogEntries)
			{
				lock(this.htPointToLogEntry)
				{
					// Clear out the point-to-call map.
					this.htPointToLogEntry.Clear();

					// For each log entry, calculate where it belongs on the
					// trace graph and render a circle there.
					ArrayList alKeepList = new ArrayList(this.alLogEntries.Count);
					// Drains the whole list; only entries inside the window are kept, so entries
					// older than the window are dropped here for good.
					while(this.alLogEntries.Count > 0)
					{
						CallLogEntry cleCurrent = (CallLogEntry)this.alLogEntries[0];
						this.alLogEntries.RemoveAt(0);

						// Entries in the future relative to this clock fail the upper bound below
						// and are discarded too.
						long lonAdjustedTimestamp = (long)(cleCurrent.Timestamp - new DateTime(2000, 1, 1)).TotalMilliseconds;

						// Test to see if the event occurred after the cutoff date
						// and should be placed in the keep list.
						//
						if(lonAdjustedTimestamp >= lonTimestampCutoff &&
							lonAdjustedTimestamp <= lonCurrentTimestamp)
						{
							// FromArgb on the hash keeps its high byte as alpha, so the same
							// method name yields the same colour, though some names come out faint
							// or clear.
							br.Color				= Color.FromArgb(cleCurrent.CallInformation.MethodName.GetHashCode());
							// 0 at the oldest edge, 1 at now; e.g. an entry 7500 ms old in a 30000
							// ms window gives 0.75, drawn a quarter of the way in from the left.
							double dblPercent		= (double)(lonAdjustedTimestamp - lonTimestampCutoff) /
														(lonCurrentTimestamp - lonTimestampCutoff);
							int intEllipseXCoordinate = (int)((1.0 - dblPercent) * (this.Width - 1)) - intEllipseDiameter / 2;
							grf.FillEllipse(br, intEllipseXCoordinate, intEllipseYCoordinate, intEllipseDiameter, intEllipseDiameter);
							grf.DrawEllipse(pn, intEllipseXCoordinate, intEllipseYCoordinate, intEllipseDiameter, intEllipseDiameter);

							Point pntTopLeft		= new Point(intEllipseXCoordinate, intEllipseYCoordinate);
							// Two calls landing on the same pixel keep only the first in the map,
							// so only that one is clickable.
							if(!this.htPointToLogEntry.ContainsKey(pntTopLeft))
								this.htPointToLogEntry.Add(pntTopLeft, cleCurrent);
							alKeepList.Add(cleCurrent);
						}
					}

					// Only the log entries that are still within the trace window
					// are put back in the log entry list.
					//  
					this.alLogEntries.AddRange(alKeepList);
				}
			}

			fnt.Dispose();
			br.Dispose();
			pn.Dispose();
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
			//
			// CallTraceControl
			//
			this.Name = "CallTraceControl";
			this.Size = new Size(264, 32);
			this.Resize += new System.EventHandler(this.CallTraceControl_Resize);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CallTraceControl_MouseDown);

		}
		#endregion
	}
}
