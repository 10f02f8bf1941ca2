/*
 * Modal form that shows a ManagedObjectListViewControl and an OK button. The context menu given at
 * construction is attached to the inner list, and SelectedItems exposes that list's selection so
 * menu handlers can act on it. ShowDialog with an enumerator reloads the rows and then shows the
 * form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENVIVIK.DVI.GUI.ManagedObjects
{
	public class ManagedObjectListViewDialog : System.Windows.Forms.Form
	{
        private ManagedObjectListViewControl mlvManagedObjects;
		private System.Windows.Forms.Button btnOK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		///////////////////////////////////////////////////////////////////////////////////

		public ManagedObjectListViewDialog(ContextMenu cmManagedObjectsPopup)
		{
			InitializeComponent();

            // Done after InitializeComponent, which creates mlvManagedObjects.
            mlvManagedObjects.InitializeControl(cmManagedObjectsPopup);
		}

		///////////////////////////////////////////////////////////////////////////////////

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get
            {
                return mlvManagedObjects.SelectedItems;
            }
        }

		///////////////////////////////////////////////////////////////////////////////////

		private void btnOK_Click(Object objSource, EventArgs eaArgs)
		{
			// The designer code sets no DialogResult on btnOK, so setting it here is what closes
			// the modal form.
			DialogResult = DialogResult.OK;
		}

		///////////////////////////////////////////////////////////////////////////////////

		public DialogResult ShowDialog(System.Collections.IEnumerator enmManagedObjects)
		{
            // The rows are replaced before the form is shown, so each showing lists only the given
            // enumerator's objects.
            mlvManagedObjects.RefreshManagedObjects(enmManagedObjects);
			
			return ShowDialog();
		}

		///////////////////////////////////////////////////////////////////////////////////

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

		///////////////////////////////////////////////////////////////////////////////////

		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ManagedObjectListViewDialog));
            this.mlvManagedObjects = new ManagedObjectListViewControl();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mlvManagedObjects
			// 
			this.mlvManagedObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.mlvManagedObjects.Location = new System.Drawing.Point(7, 7);
			this.mlvManagedObjects.Name = "mlvManagedObjects";
			this.mlvManagedObjects.Size = new System.Drawing.Size(280, 177);
			this.mlvManagedObjects.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.btnOK.Location = new System.Drawing.Point(16, 189);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(264, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// ManagedObjectListViewDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 221);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOK,
																		  this.mlvManagedObjects});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ManagedObjectListViewDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Managed Objects";
			this.ResumeLayout(false);

		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
