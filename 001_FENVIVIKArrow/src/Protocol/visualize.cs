/*
 * A small fixed-size window shows one protocol node's state: its link, whether it holds the
 * resource, the next node in its queue and a status text. The owner places it through the
 * constructor and must hand it the Node with setNode before the request button is pressed. The
 * owner then pushes state changes through the set methods. Two optional icon buttons can be added
 * for fault and log actions, and adding them shifts the buttons and narrows the status label so
 * both fit. Closing the window clears Demo.NodeDriver.isRunning.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENVIVIK.Arrow.Protocol
{
	public delegate void RequestEventHandler(object sender, RequestEventArgs e);
	public delegate void RsFreeEventHandler(object sender, RsFreeEventArgs e);
	public delegate void RsReceiveEventHandler (object sender, RsReceiveEventArgs e);
	public delegate void eventDelegate (object o, EventArgs args);

	public class NodeForm : Form
	{
		private Node node;
		private Label linkLbl, linkVal, hasResLbl, hasResVal, queueLbl;
		private Button requestBtn;
		private Label queueVal;
		/// <summary>
		/// Index 0 holds the no-fault image and index 1 the fault image. Only addFaultIntercBtn
		/// fills the array, so changeFaultBtnImage shows no image before that call.
		/// </summary>
		private Bitmap[] btnImgs;
		private bool statusBtn0on, statusBtn1on;
		private int x, y;
		private Label label1;
		private Button statusBtn0;
		private Button statusBtn1;

		// Required designer variable.
		private System.ComponentModel.Container components = null;
	
		public NodeForm (int nx, int ny)
		{
			x = nx;
			y = ny;
			btnImgs = new Bitmap[2];
			
			InitializeComponent();

			this.Icon = new Icon("arrow.ico");
            this.Location = new Point(x, y);
            
            this.statusBtn0on = false;
            this.statusBtn1on = false;
		}
		
		public void setIcon(string fileName)
		{
			this.Icon = new Icon(fileName);
		}
		
		
		public void addFaultIntercBtn(eventDelegate action)
		{
			btnImgs[0] = new Bitmap("nofault.ico");
			btnImgs[1] = new Bitmap("fault.ico");
			statusBtn0.Image = btnImgs[0];
			// Each call adds another Click handler, so calling this twice runs the action twice
			// per click.
			statusBtn0.Click += new EventHandler(action);
			statusBtn0.Visible = true;
			this.statusBtn0on = true;
			// The status label starts 152 wide. With only this button it shrinks to 128 so the
			// button at x 142 fits; with both buttons it shrinks to 104 and the log button moves
			// to x 118.
			if (!statusBtn1on)
				label1.Size = new Size(128,20);
			else
			{
				statusBtn1.Location = new System.Drawing.Point(118, 112);
				label1.Size = new Size(104,20);
			}
		}
		
		public void addLogIntercBtn(eventDelegate action)
		{
			statusBtn1.Image = new Bitmap("log.ico");
			if (!statusBtn0on)
			{
				// When the log button is alone it takes the rightmost slot at x 142; once the
				// fault button is present, it moves left to x 118.
				statusBtn1.Location = new System.Drawing.Point(142, 112);
				label1.Size = new Size(128,20);
			}
			else
			{
				statusBtn1.Location = new System.Drawing.Point(118, 112);
				label1.Size = new Size(104,20);
			}
			statusBtn1.Click += new EventHandler(action);
			statusBtn1.Visible = true;
			this.statusBtn1on = true;
		}
		
		public void changeFaultBtnImage(bool faulty)
		{
			if (faulty)
				statusBtn0.Image = btnImgs[1];
			else
				statusBtn0.Image = btnImgs[0];
		}
		
		public void setLink(string newLink)
		{
			linkVal.Text = newLink;
			this.Refresh();
		}
		
		public void setHasRes(bool hasRes)
		{
			if (hasRes)
			{
				hasResVal.Font = new Font(hasResVal.Font, FontStyle.Bold);
				hasResVal.ForeColor = Color.Red;
				hasResVal.Text = "YES";
			}
			else
			{
				hasResVal.Font = new Font(hasResVal.Font, FontStyle.Regular);
				hasResVal.ForeColor = Color.Black;
				hasResVal.Text = "No";
			}
		}
		
		public void setQueue(string next)
		{
			queueVal.Text = next;
		}
		
		public void setStatus(string status)
		{
			label1.Text = status;
		}
		
		public void setNode(ref Node node)
		{
			this.node = node;
		}
		
		public void enableRequestBtn(bool enable)
		{
			requestBtn.Enabled = enable;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.linkLbl = new System.Windows.Forms.Label();
			this.linkVal = new System.Windows.Forms.Label();
			this.hasResLbl = new System.Windows.Forms.Label();
			this.hasResVal = new System.Windows.Forms.Label();
			this.queueLbl = new System.Windows.Forms.Label();
			this.queueVal = new System.Windows.Forms.Label();
			this.requestBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.statusBtn0 = new System.Windows.Forms.Button();
			this.statusBtn1 = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.linkLbl.Location = new System.Drawing.Point(8, 8);
			this.linkLbl.Name = "linkLbl";
			this.linkLbl.Size = new System.Drawing.Size(78, 16);
			this.linkLbl.TabIndex = 0;
			this.linkLbl.Text = "Link: ";
			this.linkLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.linkVal.Location = new System.Drawing.Point(96, 8);
			this.linkVal.Name = "linkVal";
			this.linkVal.Size = new System.Drawing.Size(64, 16);
			this.linkVal.TabIndex = 1;
			this.hasResLbl.Location = new System.Drawing.Point(8, 32);
			this.hasResLbl.Name = "hasResLbl";
			this.hasResLbl.Size = new System.Drawing.Size(80, 16);
			this.hasResLbl.TabIndex = 2;
			this.hasResLbl.Text = "Has Resource:";
			this.hasResLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.hasResVal.Location = new System.Drawing.Point(96, 32);
			this.hasResVal.Name = "hasResVal";
			this.hasResVal.Size = new System.Drawing.Size(64, 16);
			this.hasResVal.TabIndex = 3;
			this.queueLbl.Location = new System.Drawing.Point(8, 56);
			this.queueLbl.Name = "queueLbl";
			this.queueLbl.Size = new System.Drawing.Size(80, 16);
			this.queueLbl.TabIndex = 4;
			this.queueLbl.Text = "Next in queue:";
			this.queueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.queueVal.Location = new System.Drawing.Point(96, 56);
			this.queueVal.Name = "queueVal";
			this.queueVal.Size = new System.Drawing.Size(64, 16);
			this.queueVal.TabIndex = 5;
			this.requestBtn.Location = new System.Drawing.Point(32, 80);
			this.requestBtn.Name = "requestBtn";
			this.requestBtn.Size = new System.Drawing.Size(104, 23);
			this.requestBtn.TabIndex = 6;
			this.requestBtn.Text = "Request resource";
			this.requestBtn.Click += new System.EventHandler(this.OnButtonClicked);

			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(8, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 20);
			this.label1.TabIndex = 7;
			
			this.statusBtn0.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.statusBtn0.Location = new System.Drawing.Point(142, 112);
			this.statusBtn0.Name = "statusBtn0";
			this.statusBtn0.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.statusBtn0.Size = new System.Drawing.Size(24, 24);
			this.statusBtn0.TabIndex = 9;
			this.statusBtn0.Visible = false;
			this.statusBtn1.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.statusBtn1.Location = new System.Drawing.Point(118, 112);
			this.statusBtn1.Name = "statusBtn1";
			this.statusBtn1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.statusBtn1.Size = new System.Drawing.Size(24, 24);
			this.statusBtn1.TabIndex = 8;
			this.statusBtn1.Visible = false;

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(170, 141);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.statusBtn1,
			this.statusBtn0,
									  this.label1,
									  this.requestBtn,
									  this.queueVal,
									  this.queueLbl,
									  this.hasResVal,
									  this.hasResLbl,
									  this.linkVal,
									  this.linkLbl});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(176, 173);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(176, 173);
			this.Name = "NodeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;

			this.Closing += new System.ComponentModel.CancelEventHandler(this.NodeForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion
		
		private void OnButtonClicked(object sender, EventArgs e)
		{
			((Button) sender).Enabled = false;
			// The clicked button is disabled before the call, so repeat clicks cannot start more
			// requests until enableRequestBtn turns it back on. The node used here is whatever
			// setNode last stored.
			node.startRequest();
		}
		
		private void NodeForm_Closing(object sender, CancelEventArgs e)
		{
			// This clears the shared static flag, and the close itself is not cancelled.
			Demo.NodeDriver.isRunning = false;
		}
	}
}
