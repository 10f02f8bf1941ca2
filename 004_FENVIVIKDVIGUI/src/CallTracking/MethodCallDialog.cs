/*
 * Shows the details of one call log entry in a fixed tool window of read-only fields and a
 * two-column argument list. Show copies the entry's invocation ID, timestamp, method name,
 * addresses and each argument's type and value into the controls, then displays the form without
 * blocking. The OK button only hides the form, so one instance stays alive and each later Show
 * refills and reuses it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENVIVIK.CallTracking;

namespace FENVIVIK.DVI.GUI.CallTracking
{
	public class MethodCallDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox	gbMain;
		private System.Windows.Forms.Label		lblInvocationID;
		private System.Windows.Forms.TextBox	tbInvocationID;
		private System.Windows.Forms.Label		lblDateTime;
		private System.Windows.Forms.TextBox	tbDateTime;
		private System.Windows.Forms.Label		lblMethodName;
		private System.Windows.Forms.TextBox	tbMethodName;
		private System.Windows.Forms.Label		lblCallerAddress;
		private System.Windows.Forms.TextBox	tbCallerAddress;
		private System.Windows.Forms.Label		lblTargetAddress;
		private System.Windows.Forms.TextBox	tbTargetAddress;
		private System.Windows.Forms.Label		lblArguments;
		private System.Windows.Forms.ListView	lvArguments;
		private System.Windows.Forms.ColumnHeader chType;
		private System.Windows.Forms.ColumnHeader chValue;
		private System.Windows.Forms.Button		btnOK;
		/// <summary>
		/// Designer-required variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MethodCallDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Enter and Escape also end up here, because btnOK is both the accept and the cancel
		/// button.
		/// </summary>
		private void btnOK_Click(Object objSource, System.EventArgs eaArgs)
		{
			// Close the form.
			this.Visible = false;
		}

		public void Show(CallLogEntry cleLogEntry)
		{
			// So this is lazy, but it seems simple enough to set the 
			// text in the display controls during each show iteration.
			this.tbInvocationID.Text		= cleLogEntry.CallInformation.InvocationID.ToString();
			this.tbDateTime.Text			= cleLogEntry.Timestamp.ToString();
			this.tbMethodName.Text			= cleLogEntry.CallInformation.MethodName;
			this.tbCallerAddress.Text		= cleLogEntry.CallerAddress.ToString();
			this.tbTargetAddress.Text		= cleLogEntry.TargetAddress.ToString();
			// Clearing first keeps rows from the previously shown entry out of the list; an entry
			// with no arguments leaves it empty.
			this.lvArguments.Items.Clear();
			for(int intIndex = 0; intIndex < cleLogEntry.CallInformation.Arguments.Length; intIndex++)
			{
				// Assumes ParameterTypes is at least as long as Arguments; a null argument shows as
				// an empty value.
				ListViewItem liItem			= new ListViewItem(cleLogEntry.CallInformation.ParameterTypes[intIndex].ToString());
				liItem.SubItems.Add(Convert.ToString(cleLogEntry.CallInformation.Arguments[intIndex]));
				this.lvArguments.Items.Add(liItem);
			}

			// Modeless, so this returns at once; on an already visible form only the refreshed
			// fields change.
			base.Show();
		}

		protected override void Dispose( bool bolDisposing )
		{
			if(bolDisposing == true)
			{
				if(this.components != null)
					this.components.Dispose();
			}
			base.Dispose(bolDisposing);
		}
		
		#region InitializeComponent
		/// <summary>
		/// Show writes into the text boxes and list view created here, so this must run in the
		/// constructor before any Show.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbMain = new System.Windows.Forms.GroupBox();
			this.lblCallerAddress = new System.Windows.Forms.Label();
			this.tbCallerAddress = new System.Windows.Forms.TextBox();
			this.lblArguments = new System.Windows.Forms.Label();
			this.lvArguments = new System.Windows.Forms.ListView();
			this.chType = new System.Windows.Forms.ColumnHeader();
			this.chValue = new System.Windows.Forms.ColumnHeader();
			this.lblMethodName = new System.Windows.Forms.Label();
			this.tbMethodName = new System.Windows.Forms.TextBox();
			this.lblDateTime = new System.Windows.Forms.Label();
			this.tbDateTime = new System.Windows.Forms.TextBox();
			this.lblInvocationID = new System.Windows.Forms.Label();
			this.tbInvocationID = new System.Windows.Forms.TextBox();
			this.lblTargetAddress = new System.Windows.Forms.Label();
			this.tbTargetAddress = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.gbMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbMain
			// 
			this.gbMain.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lblCallerAddress,
																				 this.tbCallerAddress,
																				 this.lblArguments,
																				 this.lvArguments,
																				 this.lblMethodName,
																				 this.tbMethodName,
																				 this.lblDateTime,
																				 this.tbDateTime,
																				 this.lblInvocationID,
																				 this.tbInvocationID,
																				 this.lblTargetAddress,
																				 this.tbTargetAddress});
			this.gbMain.Location = new System.Drawing.Point(9, 8);
			this.gbMain.Name = "gbMain";
			this.gbMain.Size = new System.Drawing.Size(495, 280);
			this.gbMain.TabIndex = 0;
			this.gbMain.TabStop = false;
			// 
			// lblCallerAddress
			// 
			this.lblCallerAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCallerAddress.Location = new System.Drawing.Point(256, 67);
			this.lblCallerAddress.Name = "lblCallerAddress";
			this.lblCallerAddress.Size = new System.Drawing.Size(100, 16);
			this.lblCallerAddress.TabIndex = 11;
			this.lblCallerAddress.Text = "Caller Address";
			// 
			// tbCallerAddress
			// 
			this.tbCallerAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbCallerAddress.Location = new System.Drawing.Point(256, 83);
			this.tbCallerAddress.Name = "tbCallerAddress";
			this.tbCallerAddress.ReadOnly = true;
			this.tbCallerAddress.Size = new System.Drawing.Size(224, 18);
			this.tbCallerAddress.TabIndex = 4;
			this.tbCallerAddress.Text = "";
			// 
			// lblArguments
			// 
			this.lblArguments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblArguments.Location = new System.Drawing.Point(16, 156);
			this.lblArguments.Name = "lblArguments";
			this.lblArguments.Size = new System.Drawing.Size(100, 16);
			this.lblArguments.TabIndex = 9;
			this.lblArguments.Text = "Arguments";
			// 
			// lvArguments
			// 
			this.lvArguments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.chType,
																						  this.chValue});
			this.lvArguments.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvArguments.Location = new System.Drawing.Point(16, 172);
			this.lvArguments.MultiSelect = false;
			this.lvArguments.Name = "lvArguments";
			this.lvArguments.Size = new System.Drawing.Size(464, 97);
			this.lvArguments.TabIndex = 6;
			this.lvArguments.View = System.Windows.Forms.View.Details;
			// 
			// chType
			// 
			this.chType.Text = "Type";
			this.chType.Width = 220;
			// 
			// chValue
			// 
			this.chValue.Text = "Value";
			this.chValue.Width = 220;
			// 
			// lblMethodName
			// 
			this.lblMethodName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMethodName.Location = new System.Drawing.Point(16, 112);
			this.lblMethodName.Name = "lblMethodName";
			this.lblMethodName.Size = new System.Drawing.Size(100, 16);
			this.lblMethodName.TabIndex = 7;
			this.lblMethodName.Text = "Method Name";
			// 
			// tbMethodName
			// 
			this.tbMethodName.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbMethodName.Location = new System.Drawing.Point(16, 128);
			this.tbMethodName.Name = "tbMethodName";
			this.tbMethodName.ReadOnly = true;
			this.tbMethodName.Size = new System.Drawing.Size(224, 18);
			this.tbMethodName.TabIndex = 5;
			this.tbMethodName.Text = "";
			// 
			// lblDateTime
			// 
			this.lblDateTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDateTime.Location = new System.Drawing.Point(16, 67);
			this.lblDateTime.Name = "lblDateTime";
			this.lblDateTime.Size = new System.Drawing.Size(100, 16);
			this.lblDateTime.TabIndex = 5;
			this.lblDateTime.Text = "Date / Time";
			// 
			// tbDateTime
			// 
			this.tbDateTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbDateTime.Location = new System.Drawing.Point(16, 84);
			this.tbDateTime.Name = "tbDateTime";
			this.tbDateTime.ReadOnly = true;
			this.tbDateTime.Size = new System.Drawing.Size(224, 18);
			this.tbDateTime.TabIndex = 3;
			this.tbDateTime.Text = "";
			// 
			// lblInvocationID
			// 
			this.lblInvocationID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInvocationID.Location = new System.Drawing.Point(16, 24);
			this.lblInvocationID.Name = "lblInvocationID";
			this.lblInvocationID.Size = new System.Drawing.Size(100, 16);
			this.lblInvocationID.TabIndex = 3;
			this.lblInvocationID.Text = "Invocation ID";
			// 
			// tbInvocationID
			// 
			this.tbInvocationID.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbInvocationID.Location = new System.Drawing.Point(16, 40);
			this.tbInvocationID.Name = "tbInvocationID";
			this.tbInvocationID.ReadOnly = true;
			this.tbInvocationID.Size = new System.Drawing.Size(224, 18);
			this.tbInvocationID.TabIndex = 1;
			this.tbInvocationID.Text = "";
			// 
			// lblTargetAddress
			// 
			this.lblTargetAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTargetAddress.Location = new System.Drawing.Point(256, 24);
			this.lblTargetAddress.Name = "lblTargetAddress";
			this.lblTargetAddress.Size = new System.Drawing.Size(100, 16);
			this.lblTargetAddress.TabIndex = 1;
			this.lblTargetAddress.Text = "Target Address";
			// 
			// tbTargetAddress
			// 
			this.tbTargetAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbTargetAddress.Location = new System.Drawing.Point(256, 40);
			this.tbTargetAddress.Name = "tbTargetAddress";
			this.tbTargetAddress.ReadOnly = true;
			this.tbTargetAddress.Size = new System.Drawing.Size(224, 18);
			this.tbTargetAddress.TabIndex = 2;
			this.tbTargetAddress.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.Location = new System.Drawing.Point(8, 296);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(496, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// MethodCallDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(514, 330);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOK,
																		  this.gbMain});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "MethodCallDialog";
			this.Text = "Method Call Information";
			this.gbMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
