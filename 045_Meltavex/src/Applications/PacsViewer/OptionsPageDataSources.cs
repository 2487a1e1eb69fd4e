/*
 * Options page for listing, adding, editing, removing and testing data sources, and for choosing
 * the primary archive and the cache source. RefreshList rebuilds the list and both combos from the
 * application's data source collection and is rerun after every change. The constructor records
 * the primary archive and a copy of its connection fields. OnSave uses these to tell whether the
 * primary changed, by reference or in place, and asks for confirmation before reinitializing it.
 * OnSave applies the primary and cache choices, cancels the close on refusal or error, and
 * otherwise saves the data sources.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Summary description for OptionsPageDataSources.
	/// </summary>
	public class OptionsPageDataSources : OptionsPage
	{
		/// <summary>
		/// Primary archive at the time the page was built, compared by reference in OnSave.
		/// </summary>
		DataSource _originalPrimaryArchive;
        /// <summary>
        /// Holds copies of the primary archive's address, port and credential fields. OnEdit hands
        /// the source object itself to the edit form, so a reference comparison alone would not
        /// show field changes.
        /// </summary>
        DataSource _savedValuesDataSource;

        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private Meltavex.Libraries.WindowsControls.ListViewEx listView;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Label labelArchive;
        private System.Windows.Forms.ComboBox comboBoxArchive;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderAddress;
        private System.Windows.Forms.ColumnHeader columnHeaderPort;
        private System.Windows.Forms.ColumnHeader columnHeaderAETitle;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderSpeed;
        private System.Windows.Forms.Button buttonTest;
        private System.Windows.Forms.ComboBox comboBoxCache;
        private System.Windows.Forms.Label labelCache;
        private System.Windows.Forms.ColumnHeader columnHeaderStream;
        private System.ComponentModel.Container components = null;

        /// <summary>
		/// Creates a new instance.
		/// </summary>
		public OptionsPageDataSources()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			RefreshList();

			// Store the original values to detect if use changed the primary archive
			// so we can reinitialize the primary archive caches and plugins, etc.
			_originalPrimaryArchive = App.Instance.DataSources.PrimaryArchive;

            // Keeps default values when there is no primary archive. OnSave compares against it
            // only when an original primary exists.
            _savedValuesDataSource = new DataSource();
			if ( _originalPrimaryArchive != null )
			{
				_savedValuesDataSource.IPAddress = _originalPrimaryArchive.IPAddress;
				_savedValuesDataSource.Port = _originalPrimaryArchive.Port;
                _savedValuesDataSource.UseStoredCredential = _originalPrimaryArchive.UseStoredCredential;
                _savedValuesDataSource.StoredUserName = _originalPrimaryArchive.StoredUserName;
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageDataSources));
			this.listView = new Meltavex.Libraries.WindowsControls.ListViewEx();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAddress = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPort = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAETitle = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSpeed = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderStream = new System.Windows.Forms.ColumnHeader();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.labelArchive = new System.Windows.Forms.Label();
			this.comboBoxArchive = new System.Windows.Forms.ComboBox();
			this.buttonTest = new System.Windows.Forms.Button();
			this.comboBoxCache = new System.Windows.Forms.ComboBox();
			this.labelCache = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderAddress,
            this.columnHeaderPort,
            this.columnHeaderAETitle,
            this.columnHeaderType,
            this.columnHeaderSpeed,
            this.columnHeaderStream});
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.Name = "listView";
			this.listView.Sortable = true;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ItemActivate += new System.EventHandler(this.OnListViewItemActivate);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderAddress
			// 
			resources.ApplyResources(this.columnHeaderAddress, "columnHeaderAddress");
			// 
			// columnHeaderPort
			// 
			resources.ApplyResources(this.columnHeaderPort, "columnHeaderPort");
			// 
			// columnHeaderAETitle
			// 
			resources.ApplyResources(this.columnHeaderAETitle, "columnHeaderAETitle");
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// columnHeaderSpeed
			// 
			resources.ApplyResources(this.columnHeaderSpeed, "columnHeaderSpeed");
			// 
			// columnHeaderStream
			// 
			resources.ApplyResources(this.columnHeaderStream, "columnHeaderStream");
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.OnAdd);
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.OnRemove);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Click += new System.EventHandler(this.OnEdit);
			// 
			// labelArchive
			// 
			resources.ApplyResources(this.labelArchive, "labelArchive");
			this.labelArchive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelArchive.Name = "labelArchive";
			// 
			// comboBoxArchive
			// 
			resources.ApplyResources(this.comboBoxArchive, "comboBoxArchive");
			this.comboBoxArchive.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxArchive.Name = "comboBoxArchive";
			// 
			// buttonTest
			// 
			resources.ApplyResources(this.buttonTest, "buttonTest");
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Click += new System.EventHandler(this.OnTest);
			// 
			// comboBoxCache
			// 
			resources.ApplyResources(this.comboBoxCache, "comboBoxCache");
			this.comboBoxCache.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCache.Name = "comboBoxCache";
			// 
			// labelCache
			// 
			resources.ApplyResources(this.labelCache, "labelCache");
			this.labelCache.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelCache.Name = "labelCache";
			// 
			// OptionsPageDataSources
			// 
			this.Controls.Add(this.comboBoxCache);
			this.Controls.Add(this.labelCache);
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.comboBoxArchive);
			this.Controls.Add(this.labelArchive);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.listView);
			this.Name = "OptionsPageDataSources";
			resources.ApplyResources(this, "$this");
			this.Title = Strings.R_OptionsPageDataSources0009;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void RefreshList()
		{
			listView.Items.Clear();
			comboBoxArchive.Items.Clear();
			comboBoxCache.Items.Clear();

			// The list shows online sources, while the combos draw from enabled sources.
			foreach ( DataSource dataSource in App.Instance.DataSources.OnlineSources )
			{
				listView.Items.Add( new DataSourceItem( dataSource ) );
			}

			// Fill combo box with enabled image archives
			foreach ( DataSource dataSource in App.Instance.DataSources.EnabledSources )
			{
				// Include images archives only in the combo because
				// an index archive cannot retrieve images!
				if ( dataSource.Type == DataSource.SourceType.NovaPacs )
				{
                    // The same ControlItem goes into both combos, so they hold identical items in
                    // identical order, which the selection loop below relies on.
                    ControlItem thatArchive = new ControlItem( dataSource.SourceName, dataSource, ControlItem.ItemPurpose.PermanentDataItem, false );
					comboBoxArchive.Items.Add( thatArchive );
					comboBoxCache.Items.Add( thatArchive );
				}
			}

			// A final item with a null value stands for no source. It is selected by default and
			// stays selected when no match is found below.
			comboBoxArchive.SelectedIndex = comboBoxArchive.Items.Add( new ControlItem( Strings.R_OptionsPageDataSources0010, null, ControlItem.ItemPurpose.PermanentDataItem, false ) );
            comboBoxCache.SelectedIndex = comboBoxCache.Items.Add(new ControlItem(Strings.R_OptionsPageDataSources0010, null, ControlItem.ItemPurpose.PermanentDataItem, false));

			// Index i from the archive combo is reused for the cache combo, which works because
			// both combos hold the same items. The null item also matches when the primary or
			// cache source is null.
			for ( int i = 0; i < comboBoxArchive.Items.Count; i++ )
			{
				ControlItem dataSourceItem = (ControlItem)comboBoxArchive.Items[i];
				if ( dataSourceItem.contextValue == App.Instance.DataSources.PrimaryArchive )
				{
					comboBoxArchive.SelectedIndex = i;
				}

				if (dataSourceItem.contextValue == App.Instance.DataSources.CacheDataSource)
				{
					comboBoxCache.SelectedIndex = i;
				}
			}
		}

		private void OnAdd(object sender, EventArgs e)
		{
			DataSourcesAddForm f = new DataSourcesAddForm();

            if ( DialogResult.OK == f.ShowDialog() )
            {
				App.Instance.DataSources.Add( f.DataSource );
                RefreshList();
            }
		}

		private void OnRemove(object sender, EventArgs e)
		{
			if( listView.SelectedItems.Count == 0 )
			{
				MessageBox.Show( this, Strings.OptionsPageDataSources0001, Strings.OptionsPageDataSources0005 );
				return;
			}
			// Any server-created source in the selection blocks the whole removal, before anything
			// is removed.
			foreach( DataSourceItem item in listView.SelectedItems )
			{
                if( ((DataSourceItem)item).DataSource.IsServerDataSource )
                {
                    MessageBox.Show( this, Strings.DataSourcesCreatedByAdminCannotRemove, this.Text );
                    return;
                }
			}

			// The protected source is the one chosen in the combo, not necessarily the saved
			// primary. When the null item is chosen this is null, and every selected source is
			// removed.
			DataSource primaryArchive = (DataSource)((ControlItem)comboBoxArchive.SelectedItem).contextValue;
            
            foreach (DataSourceItem item in listView.SelectedItems)
			{
				if( item.DataSource != primaryArchive ) 
				{
					App.Instance.DataSources.Remove( item.DataSource );
				}
                else if( primaryArchive != null ) 
                {
					string msg = String.Format( Strings.CantDeletePrimaryArchive, primaryArchive.SourceName  );
                    MessageBox.Show( this, msg );
                }
			}

			RefreshList();
		}

		public override void OnSave(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (comboBoxArchive.SelectedIndex != -1 && comboBoxArchive.SelectedItem != null)
			{
				// Remove and reinitialize plugins, caches (if we switched the primary archive)
				// if the primary archive is bound to change
				DataSource newPrimaryArchive = (DataSource)((ControlItem)comboBoxArchive.SelectedItem).contextValue;
				// Switching to a different archive needs confirmation. Switching to the null item
				// goes straight to the assignment.
				if( _originalPrimaryArchive != newPrimaryArchive )
				{
					if ( newPrimaryArchive != null )
					{
						if( DialogResult.Cancel == MessageBox.Show(	this, 
							Strings.R_OptionsPageDataSources0013,
							Strings.R_OptionsPageDataSources0014,
							MessageBoxButtons.OKCancel,
							MessageBoxIcon.Asterisk ) )
						{
							// Cancel save if user doesn't want to switch primary archive
							this.comboBoxArchive.Focus();
							e.Cancel = true;
							return;
						}
					}
				}
				else
				{
					// Check if same primary archive has a different IP or port, etc.
					// And then ask if user really wants to change that, that is expensive.
					if( _originalPrimaryArchive != null )
					{
						// Same object, so its connection fields are compared with the snapshot
						// taken in the constructor to detect in-place edits.
						if( newPrimaryArchive == _originalPrimaryArchive )
						{
							if( newPrimaryArchive.IPAddress != _savedValuesDataSource.IPAddress
								|| newPrimaryArchive.Port != _savedValuesDataSource.Port
								|| newPrimaryArchive.UseStoredCredential != _savedValuesDataSource.UseStoredCredential 
                                || newPrimaryArchive.StoredUserName != _savedValuesDataSource.StoredUserName
                                )
							{
								if( DialogResult.Cancel == MessageBox.Show(	this,
									Strings.R_OptionsPageDataSources0015, 
									Strings.R_OptionsPageDataSources0014, 
									MessageBoxButtons.OKCancel,
									MessageBoxIcon.Asterisk ) )
								{
									e.Cancel = true;
									return;
								}

								// Make it reinitialize plugins and archive connections.
								App.Instance.DataSources.PrimaryArchive = null;
							}
						}
					}
				}

				// Set the primary data source for all patients found by
				// any other archives
				try
				{
                    // When the same archive was edited, the primary was just cleared, so this
                    // assignment counts as a change. A throw here cancels the save and returns
                    // focus to the combo.
                    App.Instance.DataSources.PrimaryArchive = newPrimaryArchive;
				}
				catch( Exception ex  )
				{
					ErrorBox.Show( this, Strings.OptionsPageDataSources0006, ex, this.Title );
					this.comboBoxArchive.Focus();
					e.Cancel = true;
					return;
				}
			}

            // The cache choice is applied after the primary. A failure cancels the save in the
            // same way, but a primary change made above is already in effect.
            if (comboBoxCache.SelectedIndex != -1 && comboBoxCache.SelectedItem != null)
            {
                ControlItem selectedItem = (ControlItem)comboBoxCache.SelectedItem;

                // Set the cache data source for all patients found by any other archives
                try
                {
                    App.Instance.DataSources.CacheDataSource = (DataSource)(selectedItem.contextValue);     
                }
                catch (Exception ex)
                {
                    ErrorBox.Show(this, Strings.OptionsPageDataSources0007, ex, this.Title);
                    this.comboBoxCache.Focus();
                    e.Cancel = true;
                    return;
                }
            }

			// Reached only when neither choice was refused or failed.
			App.Instance.DataSources.SavePreferredDatasources();
            App.Instance.DataSources.UpdateDataSourcePreferences(); // update our preferences about which archive is "primary"
			App.Instance.DataSources.Save();
		}

		private void OnEdit(object sender, EventArgs e)
		{
			if( listView.SelectedItems.Count == 0 )
			{
				MessageBox.Show( this, Strings.OptionsPageDataSources0002, Strings.OptionsPageDataSources0008 );
				return;
			}

			// Only the first selected source is edited.
			DataSourceItem selectedDataSource = listView.SelectedItems[0] as DataSourceItem;
			DataSourcesAddForm f = new DataSourcesAddForm( selectedDataSource.DataSource );

			if ( DialogResult.OK == f.ShowDialog() )
			{
				RefreshList();
			}
		}

		private void OnTest(object sender, EventArgs e)
		{
			// Tests each selected source in turn. A failure is reported for that source and the
			// loop goes on, and the row is refreshed in either case.
			foreach( DataSourceItem item in listView.SelectedItems )
			{
				try
				{
					item.DataSource.Test( true );
				}
				catch( Exception except )
				{
					ErrorBox.Show( this, String.Format( Strings.OptionsPageDataSources0003, item.DataSource.SourceName ), except, this.Title );
				}

				item.Refresh();
			}
		}

		private void OnListViewItemActivate(object sender, EventArgs e)
		{
			// Activating a row opens the edit form, just as the Edit button does.
			OnEdit( null, null );
		}
	}
}
