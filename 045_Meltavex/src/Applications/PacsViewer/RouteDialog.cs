/*
 * A dialog for choosing studies, series or single images in a checkbox tree and queuing them for
 * routing to one destination at a chosen priority. The constructor checks the routing permission,
 * then LoadTreeNodes fills the destination list and adds a StudyNode for each study from this
 * dialog's data source. Children load lazily: study and series nodes start with a FakeNode
 * placeholder, which RetrieveChildNodes replaces on the node's first expand. OnOk gathers the
 * checked nodes and creates one route-queue request per node through IRouteQueue.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer {
	public class RouteDialog : System.Windows.Forms.Form {
		
		private DataSource m_dataSource;
		private StudyDocumentViewModel[] m_studies;

		private System.Windows.Forms.Label m_labelSelect;
		private System.Windows.Forms.NumericUpDown m_udPriority;
		private System.Windows.Forms.ComboBox m_cbDestinations;
		private System.Windows.Forms.Label m_labelDestination;
		private System.Windows.Forms.Label m_labelPriority;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOk;
		private System.Windows.Forms.TreeView m_tree;
		
		private System.ComponentModel.Container components = null;

		public RouteDialog(DataSource dataSource, StudyDocumentViewModel[] studies) {
			// The permission is checked before any controls are built or data is read.
			App.Instance.Authorize(Meltavex.PACS.Services.NovaPacsPermission.RoutingSendStudies);
			
			InitializeComponent();

			m_dataSource = dataSource;
			m_studies = studies;

			System.ComponentModel.ComponentResourceManager rm = new System.ComponentModel.ComponentResourceManager(typeof(RouteDialog));
			// The resource string "WindowTitle" is a format string that receives the data source
			// name.
			this.Text = string.Format(rm.GetString("WindowTitle"), m_dataSource.SourceName);

			LoadTreeNodes();
		}

		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteDialog));
            this.m_tree = new System.Windows.Forms.TreeView();
            this.m_labelSelect = new System.Windows.Forms.Label();
            this.m_udPriority = new System.Windows.Forms.NumericUpDown();
            this.m_cbDestinations = new System.Windows.Forms.ComboBox();
            this.m_labelDestination = new System.Windows.Forms.Label();
            this.m_labelPriority = new System.Windows.Forms.Label();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_udPriority)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tree
            // 
            resources.ApplyResources(this.m_tree, "m_tree");
            this.m_tree.CheckBoxes = true;
            this.m_tree.ItemHeight = 16;
            this.m_tree.Name = "m_tree";
            this.m_tree.Sorted = true;
            this.m_tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.OnNodeCheck);
            this.m_tree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BeforeNodeExpand);
            // 
            // m_labelSelect
            // 
            resources.ApplyResources(this.m_labelSelect, "m_labelSelect");
            this.m_labelSelect.Name = "m_labelSelect";
            // 
            // m_udPriority
            // 
            resources.ApplyResources(this.m_udPriority, "m_udPriority");
            this.m_udPriority.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_udPriority.Name = "m_udPriority";
            this.m_udPriority.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // m_cbDestinations
            // 
            resources.ApplyResources(this.m_cbDestinations, "m_cbDestinations");
            this.m_cbDestinations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbDestinations.Name = "m_cbDestinations";
            this.m_cbDestinations.Sorted = true;
            // 
            // m_labelDestination
            // 
            resources.ApplyResources(this.m_labelDestination, "m_labelDestination");
            this.m_labelDestination.Name = "m_labelDestination";
            // 
            // m_labelPriority
            // 
            resources.ApplyResources(this.m_labelPriority, "m_labelPriority");
            this.m_labelPriority.Name = "m_labelPriority";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Click += new System.EventHandler(this.OnOk);
            // 
            // RouteDialog
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.m_tree);
            this.Controls.Add(this.m_labelSelect);
            this.Controls.Add(this.m_udPriority);
            this.Controls.Add(this.m_cbDestinations);
            this.Controls.Add(this.m_labelDestination);
            this.Controls.Add(this.m_labelPriority);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Name = "RouteDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.m_udPriority)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		private void OnLoad(object sender, EventArgs e) {
		}

		private void OnOk(object sender, System.EventArgs e) {
			try {
				Cursor = Cursors.WaitCursor;

				// A missing destination or an empty selection is thrown as an exception. The catch
				// block below shows it and keeps the dialog open.
				if(m_cbDestinations.SelectedIndex == -1) {
					m_cbDestinations.Focus();
					throw new ApplicationException(Strings.RouteDialog0003);
				}
			
				ArrayList checkedNodes = new ArrayList();
				GetCheckedNodes(ref checkedNodes, m_tree.Nodes);
				if(checkedNodes.Count == 0) {
					throw new ApplicationException(Strings.RouteDialog0004);
				}

				// The selected item is always a DestinationItem, because LoadTreeNodes adds only
				// those.
				DestinationItem dest = (DestinationItem)m_cbDestinations.SelectedItem;
                IRouteQueue routingData = m_dataSource.GetMeltavexServiceInterface<IRouteQueue>();
				// A checked node of any other type, such as a FakeNode, queues nothing.
				foreach(TreeNode node in checkedNodes) {
					if(node is StudyNode) {
						QueueStudy(routingData, dest, node as StudyNode);
					}
					else if(node is SeriesNode) {
						QueueSeries(routingData, dest, node as SeriesNode);
					}
					else if(node is ImageNode) {
						QueueImage(routingData, dest, node as ImageNode);
					}
				}
				
				// The confirmation appears only after every node has been queued. If a node fails
				// partway, the entries queued before it remain queued.
				MessageBox.Show(
					this, 
					String.Format(Strings.RouteDialog0005, ((DatasetArchive)m_dataSource).IPAddress), 
					Text
				);
			}
			catch(Exception ex) {
				ErrorBox.Show(this, Strings.RouteDialog0012, ex, Text);
				// The OK button's DialogResult would otherwise close the dialog. None keeps it
				// open so the user can correct the input.
				DialogResult = DialogResult.None;
			} 
			finally {
				Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Queues a single image, identified by its series UID and instance number. Priority comes
		/// from the up-down control (minimum 1, initial value 3). The explicit decimal-to-byte cast
		/// throws if the value exceeds 255.
		/// </summary>
		private void QueueImage(IRouteQueue routingData, DestinationItem dest, ImageNode image) {
			routingData.CreateRouteQueueEntryFromDataset(
				new RouteQueue() {
									Priority = (byte)m_udPriority.Value,
									RemainingTries = dest.Data.NumTries,
									DestinationID = dest.Data.DestinationID,
									OverwriteExisting = false,
								 },
				image.Series, 
				image.ImageNumber
			);
		}

		/// <summary>
		/// Queues a whole series, identified by the SeriesUID stored as the node's ID.
		/// </summary>
		private void QueueSeries(IRouteQueue routingData, DestinationItem dest, SeriesNode series) {
			routingData.CreateRouteQueueEntriesFromSeries(
				new RouteQueue() {
									Priority = (byte)m_udPriority.Value,
									RemainingTries = dest.Data.NumTries,
									DestinationID = dest.Data.DestinationID,
									OverwriteExisting = false,
								 },
				series.ID
			);
		}

		/// <summary>
		/// Queues a whole study, identified by the document InstanceUID stored as the node's ID.
		/// </summary>
		private void QueueStudy(IRouteQueue routingData, DestinationItem dest, StudyNode study) {
			routingData.CreateRouteQueueEntriesFromStudy(
				new RouteQueue() {
					Priority = (byte)m_udPriority.Value,
					RemainingTries = dest.Data.NumTries,
					DestinationID = dest.Data.DestinationID,
					OverwriteExisting = false,
				},
				study.ID
			);		}

		private void BeforeNodeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e) {
			RetrieveChildNodes(e.Node);
		}

		private void OnNodeCheck(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			TreeNode node = e.Node;
			// Setting a child's Checked raises AfterCheck for that child as well, so the state
			// cascades through every loaded descendant.
			foreach(TreeNode child in node.Nodes) {
				child.Checked = node.Checked;
			}
		}

		private void LoadTreeNodes() {
			try {
				Cursor = Cursors.WaitCursor;

				// Attempt to read in the destinations.  If this fails, the routing shell
				// is not running or DataSource is bad.  Either way, we cannot route, so
				// close the dialog.  If successful, continue.

				try {
					m_cbDestinations.Items.Clear();
                    IReadDestination destinationData = m_dataSource.GetMeltavexServiceInterface<IReadDestination>();
					foreach(Destination dest in destinationData.ReadDestinations()) {
						m_cbDestinations.Items.Add(new DestinationItem(dest));
					}
				}
				catch(Exception e) {
					ErrorBox.Show(
						this,
						String.Format(Strings.RouteDialog0001, ((DatasetArchive)m_dataSource).IPAddress),
						e, 
						Text
					);
					Close();
					return;
				}
				
				foreach(StudyDocumentViewModel studyVM in m_studies) {
					// A study from a different data source is reported in a message box and gets
					// no tree node.
					if(studyVM.Model.DocumentData.Datasource != m_dataSource) {
						MessageBox.Show(String.Format(
							Strings.RouteDialog0002, 
							((Meltavex.Pacs.Documents.Models.Person<string>)studyVM.Model.DocumentData.Patient).ID, 
							((DatasetArchive)m_dataSource).IPAddress));
					}
					else {
						StudyNode study = new StudyNode(
							((Meltavex.Pacs.Documents.Models.PersonName)studyVM.Model.DocumentData.Patient).LastName, 
							((Meltavex.Pacs.Documents.Models.PersonName)studyVM.Model.DocumentData.Patient).FirstName, 
							studyVM.Model.DocumentData.StudyDate, 
							studyVM.Model.DocumentData.Modality, 
							(string)((Meltavex.Pacs.Documents.DicomDocument)studyVM.Model).InstanceUID);

						m_tree.Nodes.Add(study);
					}
				}
			}
			catch(Exception ex) {
				ErrorBox.Show(Strings.RouteDialog0011, ex, Text);							
			} 
			finally {
				Cursor = Cursors.Default;
			}
		}

		private void RetrieveChildNodes(TreeNode node) {
			try {
				Cursor = Cursors.WaitCursor;
				
				// When the first child is not a placeholder, the children are already loaded. A
				// node with no children, such as an ImageNode, passes this check but matches
				// neither branch below.
				if(node.Nodes.Count > 0 && !(node.Nodes[0] is FakeNode)) {
					// Children have already been loaded.  Bail.
					return;
				}

				if(node is StudyNode) {
					StudyNode study = node as StudyNode;
					// Clearing removes the FakeNode before the real children are added.
					study.Nodes.Clear();
					foreach(SeriesStudyInfo series in m_dataSource.PatientData.ReadSeriesForStudy(study.ID)) {
						study.Nodes.Add(new SeriesNode(series.SeriesID, series.Description, series.SeriesUID));
					}
				}
				else if(node is SeriesNode) {
					SeriesNode series = node as SeriesNode;
					series.Nodes.Clear();
					foreach(DatasetsSeriesInfo dataset in m_dataSource.PatientData.ReadDatasets(series.ID)) {
						series.Nodes.Add(new ImageNode(dataset.SeriesUID, dataset.InstanceNumber));
					}
				}
			}
			catch(Exception ex) {
				ErrorBox.Show(this, Strings.RouteDialog0013, ex, Text);
			} 
			finally {
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// A checked node is added without looking at its descendants, and only unchecked nodes are
		/// searched deeper. For example, a checked study yields one study entry, not one entry per
		/// series as well.
		/// </summary>
		private void GetCheckedNodes(ref ArrayList checkedNodes, TreeNodeCollection nodes) {
			foreach(TreeNode node in nodes) {
				if(node.Checked) {
					checkedNodes.Add(node);
				}
				else {
					GetCheckedNodes(ref checkedNodes, node.Nodes);
				}
			}
		}
	}

	/// <summary>
	/// Wraps a Destination for the combo box. ToString supplies the display text, and equality and
	/// the hash code both use DestinationID.
	/// </summary>
	internal class DestinationItem {
		
		protected Destination _data;

		public DestinationItem(Destination data) {
			_data = data;
		}

		public Destination Data { get { return _data; } }

		public override string ToString() {
			return String.Format(Strings.RouteDialog0006, _data.Name, _data.Address);
		}

		public override bool Equals(object obj) {
			DestinationItem other = obj as DestinationItem;
			if(other != null) {
				return other.Data.DestinationID == this.Data.DestinationID;
			}
			else {
				return base.Equals (obj);
			}
		}

		public override int GetHashCode() {
			return _data.DestinationID;
		}
	}

	internal class StudyNode : TreeNode {
		
		private string m_sID;
		
		public StudyNode(string lastName, string firstName, DateTime studyDate, string modality, string id) {
			Text = String.Format(Strings.RouteDialog0007, firstName, lastName, modality, studyDate.ToString(Strings.RouteDialog0014));
			// The placeholder child makes the tree draw an expand button before any series are
			// read.
			Nodes.Add(new FakeNode());
			m_sID = id;
		}

		public string ID { get { return m_sID; } }
	}

	internal class SeriesNode : TreeNode {
		
		private string m_sID;
		
		public SeriesNode(string seriesID, string description, string id) {
			// A null or empty description falls back to a format that shows only the series ID.
			Text = (description != null && description.Length > 0) ? String.Format(Strings.RouteDialog0008, seriesID, description) : String.Format(Strings.RouteDialog0009, seriesID);
			Nodes.Add(new FakeNode());
			m_sID = id;
		}

		public string ID { get { return m_sID; } }
	}

	internal class ImageNode : TreeNode {
		
		private int m_nImageNumber;
		private string m_sSeriesUID;
		
		public ImageNode(string seriesUID, int imageNumber) {
			Text = String.Format(Strings.RouteDialog0010, imageNumber);
			m_nImageNumber = imageNumber;
			m_sSeriesUID = seriesUID;
		}

		public int ImageNumber { get { return m_nImageNumber; } }
		public string Series { get { return m_sSeriesUID; } }
	}

	/// <summary>
	/// Placeholder child that marks a node whose real children have not been loaded yet.
	/// </summary>
	internal class FakeNode : TreeNode {

		public FakeNode() {
			Text = "-";
		}
	}
}
