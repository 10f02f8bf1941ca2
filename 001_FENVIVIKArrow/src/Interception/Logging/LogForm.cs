/*
 * Read-only window listing log lines that the caller passes in through setLogText, with a notice
 * label below. The toggle button only switches its own caption and the header text; handlers added
 * through addBtn2Action decide which lines are shown. Close hides the form, so it can be shown
 * again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using FENVIVIK.Arrow.Protocol;

namespace FENVIVIK.Arrow.Interception.Logging
{
	/// <summary>
	/// Form that shows the last logged messages of a node.
	/// </summary>
	public class LogForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label noticeLabel;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LogForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Wired before any addBtn2Action handler, so the caption flips first when the toggle
			// is clicked.
			button2.Click += new EventHandler(button2_Click);
		}

        
		public void setLogText(string[] lines)
		{
			// Replaces every line shown; nothing is appended.
			textBox1.Lines = lines;
		}

		public void setNoticeText(string text)
		{
			noticeLabel.Text = text;
		}

		public void addBtn2Action(eventDelegate action)
		{
			button2.Click += new EventHandler(action);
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogForm));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.noticeLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Cursor = System.Windows.Forms.Cursors.Default;
			this.textBox1.Location = new System.Drawing.Point(8, 24);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(232, 184);
			this.textBox1.TabIndex = 0;
			this.textBox1.TabStop = false;
			this.textBox1.Text = "";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(128, 232);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Close";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(120, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Last 20 messages:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(40, 232);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(80, 24);
			this.button2.TabIndex = 3;
			this.button2.Text = "Only FINDs";
			// 
			// noticeLabel
			// 
			this.noticeLabel.Location = new System.Drawing.Point(8, 208);
			this.noticeLabel.Name = "noticeLabel";
			this.noticeLabel.Size = new System.Drawing.Size(232, 23);
			this.noticeLabel.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Image = ((System.Drawing.Bitmap)(resources.GetObject("label2.Image")));
			this.label2.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(24, 23);
			this.label2.TabIndex = 5;
			// 
			// LogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 264);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.noticeLabel);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// The toggle state lives only in the button caption, so changing these caption strings
			// breaks the switch.
			if(button2.Text.Equals("Only FINDs"))
			{
				button2.Text = "All messages";
				label1.Text = "Last 20 FIND messages:";
			}
			else
			{
				button2.Text = "Only FINDs";
				label1.Text = "Last 20 messages:";
			}
		}
	}
}
