/*
 * User control wrapping a details-view ListView with Name and Description columns for
 * ManagedObjectInformation entries. RefreshManagedObjects replaces all rows from an enumerator and
 * tags each row with its object, so menu handlers can read the object back through SelectedItems.
 * Column widths follow the list's width on every resize.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;

using System.Windows.Forms;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DVI.GUI.ManagedObjects;

namespace FENVIVIK.DVI.GUI.ManagedObjects
{
	public class ManagedObjectListViewControl : System.Windows.Forms.UserControl
	{
        private ListView lvManagedObjects;
        private ColumnHeader chName;
        private ColumnHeader chDescription;

        private System.ComponentModel.Container components = null;

		///////////////////////////////////////////////////////////////////////////////////

		public ManagedObjectListViewControl()
		{
			InitializeComponent();

            // Called once directly so the columns get their proportional widths before any resize
            // event has fired.
            lvManagedObjects_Resize(null, EventArgs.Empty);
        }

		///////////////////////////////////////////////////////////////////////////////////

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get
            {
                return lvManagedObjects.SelectedItems;
            }
        }

        private void lvManagedObjects_Resize(object sender, System.EventArgs e)
        {
            // 35% and 60% of the list width, leaving about 5% spare; for example, a 216-pixel list
            // gives columns of 75 and 129 pixels.
            chName.Width = (int) (lvManagedObjects.Width * 0.35);

            chDescription.Width = (int)(lvManagedObjects.Width * 0.6);
        }
		///////////////////////////////////////////////////////////////////////////////////

		public void InitializeControl(ContextMenu cmManagedObjectsPopup)
		{
			// Right-clicking the list shows this menu, and the menu's handlers act on the rows
			// selected here.
			lvManagedObjects.ContextMenu = cmManagedObjectsPopup;
		}

		///////////////////////////////////////////////////////////////////////////////////

        public void RefreshManagedObjects(System.Collections.IEnumerator enmManagedObjects)
        {
            // Old rows are cleared first, so an empty enumerator leaves an empty list.
            lvManagedObjects.Items.Clear();

            while (enmManagedObjects.MoveNext())
            {
                // Each element must be a ManagedObjectInformation; otherwise the cast throws
                // partway through and the rows added so far remain.
                ManagedObjectInformation moifManagedObjectInformation = (ManagedObjectInformation) enmManagedObjects.Current;

                ListViewItem lviManagedObjectInformation = new ListViewItem(moifManagedObjectInformation.Name);

                lviManagedObjectInformation.Tag = moifManagedObjectInformation;

                lviManagedObjectInformation.SubItems.Add(moifManagedObjectInformation.Description);

                lvManagedObjects.Items.Add(lviManagedObjectInformation);
            }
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
            this.lvManagedObjects = new ListView();
			this.chName = new ColumnHeader();
			this.chDescription = new ColumnHeader();
			this.SuspendLayout();
			// 
			// lvManagedObjects
			// 
			this.lvManagedObjects.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.lvManagedObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.chName,
																							   this.chDescription});
			this.lvManagedObjects.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvManagedObjects.Location = new System.Drawing.Point(8, 8);
			this.lvManagedObjects.Name = "lvManagedObjects";
			this.lvManagedObjects.Size = new System.Drawing.Size(216, 80);
			this.lvManagedObjects.TabIndex = 2;
			this.lvManagedObjects.View = System.Windows.Forms.View.Details;
            this.lvManagedObjects.Resize += new System.EventHandler(this.lvManagedObjects_Resize);
			// 
			// chName
			// 
			this.chName.Text = "Name";
			// 
			// chDescription
			// 
			this.chDescription.Text = "Description";
			// 
			// ManagedObjectsListViewControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lvManagedObjects});
			this.Name = "ManagedObjectsListViewControl";
			this.Size = new System.Drawing.Size(232, 96);
			this.ResumeLayout(false);

		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
