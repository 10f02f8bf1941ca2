/*
 * Modal form that asks for an IP address and a port. OK validates both fields and keeps the form
 * open with a message box if either one fails. Cancel closes the form through its DialogResult.
 * After ShowDialog returns OK, callers read the IPEndPoint property, which parses the text again
 * and gives null if parsing fails.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Net;

namespace FENVIVIK.DVI.GUI.Dialogs
{
	public class RequestAddressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;

		private System.Windows.Forms.GroupBox gbMain;
		private System.Windows.Forms.Label    lblIPAddress;
		private System.Windows.Forms.TextBox  tbIPAddress;
		private System.Windows.Forms.Label    lblPortNumber;
		private System.Windows.Forms.TextBox  tbPortNumber;

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		private System.ComponentModel.Container components = null;

		///////////////////////////////////////////////////////////////////////////////////

		public RequestAddressForm(string strMessage)
		{
			InitializeComponent();
			
			// Set after InitializeComponent because the setter writes to lblMessage, which exists
			// only after that call.
			Message = strMessage;
		}

		///////////////////////////////////////////////////////////////////////////////////

		public string Message
		{
			set
			{
				lblMessage.Text = value;
			}

			get
			{
				return lblMessage.Text;
			}
		}

		///////////////////////////////////////////////////////////////////////////////////

		public IPEndPoint IPEndPoint
		{
			get
			{
				try
				{
					// Int32.Parse accepts values outside 0 to 65535, but the IPEndPoint
					// constructor throws for them, and the catch turns that into null; for
					// example, port "70000" yields null.
					return new IPEndPoint(IPAddress.Parse(tbIPAddress.Text), Int32.Parse(tbPortNumber.Text));
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void btnOK_Click(Object objSource, EventArgs eaArgs)
		{
			try
			{ 
                // These parses only validate the input, the port against the range of an end
                // point. The values are read again through the IPEndPoint property.
                IPAddress.Parse(tbIPAddress.Text);

                new IPEndPoint(IPAddress.Any, Int32.Parse(tbPortNumber.Text));

				DialogResult = DialogResult.OK;
            }
			catch (Exception excError)
			{   
                // The OK button has no DialogResult of its own, so None keeps the modal form open
                // for the user to correct the input.
                DialogResult       = DialogResult.None;

                string         strCaption = "Invalid IP Address and/or Port Number";
                string         strText    = "An invalid IP Address and/or port number was provided.\n\n" + excError.Message;
                MessageBoxIcon icnError   = MessageBoxIcon.Exclamation;
 
                MessageBox.Show(strText, strCaption, MessageBoxButtons.OK, icnError);
            }
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void RequestAddressForm_Activated(Object objSource, EventArgs eaArgs)
		{
			// Activated fires each time the form gains focus, so the caret goes back to the
			// address box every time.
			tbIPAddress.Focus();
		}

		///////////////////////////////////////////////////////////////////////////////////

		public DialogResult ShowDialog(IWin32Window winOwner)
		{
			// Both fields are cleared on every showing, so a reused form never shows the previous
			// entry.
			tbIPAddress.Text  = "";
			tbPortNumber.Text = "";

			return base.ShowDialog(winOwner);
		}

		///////////////////////////////////////////////////////////////////////////////////

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}

		///////////////////////////////////////////////////////////////////////////////////

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.gbMain = new System.Windows.Forms.GroupBox();
			this.tbIPAddress = new System.Windows.Forms.TextBox();
			this.lblPortNumber = new System.Windows.Forms.Label();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.tbPortNumber = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.Location = new System.Drawing.Point(9, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(288, 40);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gbMain
			// 
			this.gbMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tbIPAddress,
																				 this.lblPortNumber,
																				 this.lblIPAddress,
																				 this.tbPortNumber});
			this.gbMain.Location = new System.Drawing.Point(9, 54);
			this.gbMain.Name = "gbMain";
			this.gbMain.Size = new System.Drawing.Size(288, 88);
			this.gbMain.TabIndex = 0;
			this.gbMain.TabStop = false;
			// 
			// tbIPAddress
			// 
			this.tbIPAddress.Location = new System.Drawing.Point(85, 23);
			this.tbIPAddress.Name = "tbIPAddress";
			this.tbIPAddress.Size = new System.Drawing.Size(187, 20);
			this.tbIPAddress.TabIndex = 1;
			this.tbIPAddress.Text = "";
			// 
			// lblPortNumber
			// 
			this.lblPortNumber.Location = new System.Drawing.Point(8, 55);
			this.lblPortNumber.Name = "lblPortNumber";
			this.lblPortNumber.Size = new System.Drawing.Size(72, 20);
			this.lblPortNumber.TabIndex = 1;
			this.lblPortNumber.Text = "Port Number.";
			// 
			// lblIPAddress
			// 
			this.lblIPAddress.Location = new System.Drawing.Point(8, 23);
			this.lblIPAddress.Name = "lblIPAddress";
			this.lblIPAddress.Size = new System.Drawing.Size(72, 20);
			this.lblIPAddress.TabIndex = 0;
			this.lblIPAddress.Text = "IP Address.";
			// 
			// tbPortNumber
			// 
			this.tbPortNumber.Location = new System.Drawing.Point(85, 53);
			this.tbPortNumber.Name = "tbPortNumber";
			this.tbPortNumber.Size = new System.Drawing.Size(75, 20);
			this.tbPortNumber.TabIndex = 2;
			this.tbPortNumber.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(68, 152);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(164, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// RequestAddressForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(306, 186);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.gbMain,
																		   this.lblMessage,
																		   this.btnOK,
																		   this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RequestAddressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Please Enter the IP Address and Port Number";
			this.Activated += new System.EventHandler(this.RequestAddressForm_Activated);
			this.gbMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
