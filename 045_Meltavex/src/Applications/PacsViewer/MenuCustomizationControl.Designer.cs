using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    public partial class MenuCustomizationControl : UserControl
    {
        private const string SEPARATOR_NAME = "SEPARATOR";

        private System.DateTime _startTime;
        private bool _hoverStarted;

        private TreeView _treeViewToDragFrom;
        private TreeView _targetTreeView;
        private TreeNode _nodeToDrag;
        private TreeNode _nodeToDrop;
        private TreeNode _nodeUnderMouseToDrop;
        private TreeNode _nodeOver;
        private Rectangle _dragBoxFromMouseDown;
        private Point _screenOffset;
        private ContextMenuStrip _dropMenuStrip;
		private TreeNode[] defaultList;

        public MenuCustomizationControl()
        {
            ToolStripMenuItem insertBeforeMenuItem = new ToolStripMenuItem(Strings.R_CustomizeToolbarsForm0002, null, DropMenuStripClick);
            ToolStripMenuItem insertAfterMenuItem = new ToolStripMenuItem(Strings.R_CustomizeToolbarsForm0003, null, DropMenuStripClick);
            insertBeforeMenuItem.Tag = 1;
            insertAfterMenuItem.Tag = 2;
            _dropMenuStrip = new ContextMenuStrip();
            _dropMenuStrip.Items.AddRange(new ToolStripItem[] {insertBeforeMenuItem, insertAfterMenuItem});

            InitializeComponent();
			resetButton.Enabled = false;

            availableItemsTree.MouseDown += ListDragSource_MouseDown;
            availableItemsTree.QueryContinueDrag += ListDragSource_QueryContinueDrag;
            availableItemsTree.MouseUp += ListDragSource_MouseUp;
            availableItemsTree.MouseMove += ListDragSource_MouseMove;
            currentItemsTree.DragOver += ListDragTarget_DragOver;
            currentItemsTree.DragDrop += ListDragTarget_DragDrop;
            currentItemsTree.MouseDown += ListDragSource_MouseDown;
            currentItemsTree.QueryContinueDrag += ListDragSource_QueryContinueDrag;
            currentItemsTree.MouseUp += ListDragSource_MouseUp;
            currentItemsTree.MouseMove += ListDragSource_MouseMove;
        }

        public TreeView AvailableItemsTree { get { return availableItemsTree; } }
        public TreeView CurrentItemsTree { get { return currentItemsTree; } }
		public TreeNode[] DefaultList { set 
		{
			defaultList = value;
			if(defaultList != null)
			{
				resetButton.Enabled = true;
			}
			else
			{
				resetButton.Enabled = false;
			}
		} }

        public void DropMenuStripClick(object sender, System.EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem != null)
            {
                if ((int)clickedItem.Tag == 1)
                {
                    _nodeUnderMouseToDrop.Nodes.Add(_nodeToDrop);
                }
                else if ((int)clickedItem.Tag == 2)
                {
                    if (_nodeUnderMouseToDrop.Parent != null)
                        _nodeUnderMouseToDrop.Parent.Nodes.Insert(_nodeUnderMouseToDrop.Index, _nodeToDrop);
                    else
                        _targetTreeView.Nodes.Insert(_nodeUnderMouseToDrop.Index, _nodeToDrop);
                }
            }
        }

        private void AddButton_Click(object sender, System.EventArgs e)
        {
            if (availableItemsTree.SelectedNode != null)
            {
                if ( availableItemsTree.SelectedNode.Name == SEPARATOR_NAME ||
                     !currentItemsTree.Nodes.ContainsKey(availableItemsTree.SelectedNode.Name))
                {
                    currentItemsTree.Nodes.Add((TreeNode) availableItemsTree.SelectedNode.Clone());
                }
            }
        }

        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
            if (currentItemsTree.SelectedNode != null)
                currentItemsTree.Nodes.Remove(currentItemsTree.SelectedNode);
        }

        private void MoveInButton_Click(object sender, System.EventArgs e)
        {
            TreeNode newNode = null;

            if (currentItemsTree.SelectedNode != null &&
                currentItemsTree.SelectedNode.NextNode != null &&
                currentItemsTree.SelectedNode.NextNode.Tag != null &&
                (bool)currentItemsTree.SelectedNode.NextNode.Tag)
            {
                if (currentItemsTree.SelectedNode.Name == SEPARATOR_NAME ||
                    !currentItemsTree.SelectedNode.NextNode.Nodes.ContainsKey(currentItemsTree.SelectedNode.Name) )
                {
                    newNode = (TreeNode) currentItemsTree.SelectedNode.Clone();
                    currentItemsTree.SelectedNode.NextNode.Nodes.Add(newNode);
                    currentItemsTree.Nodes.Remove(currentItemsTree.SelectedNode);
                    currentItemsTree.SelectedNode = newNode;
                    currentItemsTree.Select();
                }
            }
        }

        private void MoveOutButton_Click(object sender, System.EventArgs e)
        {
            TreeNode newNode = null;
            
            if (currentItemsTree.SelectedNode != null && currentItemsTree.SelectedNode.Parent != null)
            {
                if ((currentItemsTree.SelectedNode.Parent.Parent != null &&
                     (currentItemsTree.SelectedNode.Name == SEPARATOR_NAME || !currentItemsTree.SelectedNode.Parent.Nodes.ContainsKey(currentItemsTree.SelectedNode.Name))) 
                    || (currentItemsTree.SelectedNode.Parent.Parent == null &&
                    (currentItemsTree.SelectedNode.Name == SEPARATOR_NAME || !currentItemsTree.Nodes.ContainsKey(currentItemsTree.SelectedNode.Name))) )
                {
                    newNode = (TreeNode) currentItemsTree.SelectedNode.Clone();
                    if (currentItemsTree.SelectedNode.Parent.Parent != null)
                        currentItemsTree.SelectedNode.Parent.Parent.Nodes.Add(newNode);
                    else
                        currentItemsTree.Nodes.Insert(currentItemsTree.Nodes.IndexOf(currentItemsTree.SelectedNode.Parent), newNode);

                    currentItemsTree.Nodes.Remove(currentItemsTree.SelectedNode);
                    currentItemsTree.SelectedNode = newNode;
                    currentItemsTree.Select();
                }
            }
        }

        private void MoveUpButton_Click(object sender, System.EventArgs e)
        {
            TreeNode newNode = null;
            
            if (currentItemsTree.SelectedNode != null)
            {
                newNode = (TreeNode) currentItemsTree.SelectedNode.Clone();

                if (currentItemsTree.SelectedNode.Parent != null)
                    currentItemsTree.SelectedNode.Parent.Nodes.Insert(currentItemsTree.SelectedNode.Parent.Nodes.IndexOf(currentItemsTree.SelectedNode) - 1, newNode);
                else
                    currentItemsTree.Nodes.Insert(currentItemsTree.Nodes.IndexOf(currentItemsTree.SelectedNode)-1, newNode);

                currentItemsTree.Nodes.Remove(currentItemsTree.SelectedNode);
                currentItemsTree.SelectedNode = newNode;
                currentItemsTree.Select();
            }
        }

        private void MoveDownButton_Click(object sender, System.EventArgs e)
        {
            TreeNode newNode = null;
            
            if (currentItemsTree.SelectedNode != null)
            {
                newNode = (TreeNode) currentItemsTree.SelectedNode.Clone();

                if (currentItemsTree.SelectedNode.Parent != null)
                    currentItemsTree.SelectedNode.Parent.Nodes.Insert(currentItemsTree.SelectedNode.Parent.Nodes.IndexOf(currentItemsTree.SelectedNode) + 2, newNode);
                else
                    currentItemsTree.Nodes.Insert(currentItemsTree.Nodes.IndexOf(currentItemsTree.SelectedNode) + 2, newNode);

                currentItemsTree.Nodes.Remove(currentItemsTree.SelectedNode);
                currentItemsTree.SelectedNode = newNode;
                currentItemsTree.Select();
            }
        }

        private void ListDragSource_MouseDown(object sender, MouseEventArgs e)
        {
            _treeViewToDragFrom = sender as TreeView;
            if(_treeViewToDragFrom != null)
            {
                _nodeToDrag = _treeViewToDragFrom.GetNodeAt(e.X, e.Y);
                _treeViewToDragFrom.SelectedNode = _nodeToDrag;

                if(_nodeToDrag != null)
                {
                    Size dragSize = SystemInformation.DragSize;
                    _dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
                }
                else
                {
                    _dragBoxFromMouseDown = Rectangle.Empty;
                }
            }
        }

        private void ListDragSource_MouseUp(object sender, MouseEventArgs e)
        {
            _dragBoxFromMouseDown = Rectangle.Empty;
        }

        private void ListDragSource_MouseMove(object sender, MouseEventArgs e)
        {
            if((e.Button & MouseButtons.Left) == MouseButtons.Left && _dragBoxFromMouseDown != Rectangle.Empty && !_dragBoxFromMouseDown.Contains(e.X, e.Y))
            {// Start the drag and drop
                _screenOffset = SystemInformation.WorkingArea.Location;
                if (_treeViewToDragFrom != null)
                {
                    _treeViewToDragFrom.DoDragDrop(_nodeToDrag.Clone(), DragDropEffects.Move);
                }
            }
        }

        private void ListDragTarget_DragOver(object sender, DragEventArgs e)
        {// Called when drag event happens, needed to set allowed effect
            if (!e.Data.GetDataPresent(typeof(TreeNode)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                    e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;

            _nodeUnderMouseToDrop = currentItemsTree.GetNodeAt(currentItemsTree.PointToClient(new Point(e.X, e.Y)));
        }

        private void ListDragTarget_DragDrop(object sender, DragEventArgs e)
        {
            _targetTreeView = sender as TreeView;
            string[] format = e.Data.GetFormats();
            if (_targetTreeView != null && e.Data.GetDataPresent(typeof(TreeNode)))
            {
                _nodeToDrop = (TreeNode) e.Data.GetData(typeof(TreeNode));
                if(e.Effect == DragDropEffects.Copy || e.Effect == DragDropEffects.Move)
                {
                    if(_nodeUnderMouseToDrop != null)
                    {
                        bool dropped = false;
                        bool internalDragDrop = _targetTreeView.Equals(_treeViewToDragFrom);
                        if (_nodeUnderMouseToDrop.Tag != null && (bool) _nodeUnderMouseToDrop.Tag)
                        {
                            if (!_nodeUnderMouseToDrop.Nodes.ContainsKey(_nodeToDrop.Name))
                            {
                                _nodeUnderMouseToDrop.Nodes.Add(_nodeToDrop);
                                dropped = true;
                            }
                        }
                        else
                        {
                            if (_nodeUnderMouseToDrop.Parent != null && (internalDragDrop || !_nodeUnderMouseToDrop.Parent.Nodes.ContainsKey(_nodeToDrop.Name)))
                            {
                                _nodeUnderMouseToDrop.Parent.Nodes.Insert(_nodeUnderMouseToDrop.Index + 1, _nodeToDrop);
                                dropped = true;
                            }
                            else if (internalDragDrop || !_targetTreeView.Nodes.ContainsKey(_nodeToDrop.Name))
                            {
                                _targetTreeView.Nodes.Insert(_nodeUnderMouseToDrop.Index + 1, _nodeToDrop);
                                dropped = true;
                            }
                        }

                        if(dropped && internalDragDrop)
                        {// Remove the node we dragged if it is an internal drag/drop onto itself
                            if (_nodeToDrag.Parent != null)
                                _nodeToDrag.Parent.Nodes.RemoveAt(_nodeToDrag.Index);
                            else
                                _targetTreeView.Nodes.RemoveAt(_nodeToDrag.Index);
                        }

                        _targetTreeView.SelectedNode = _nodeToDrop;
                    }
                    else
                    {
                        if ((_nodeToDrop.Name == SEPARATOR_NAME || !_targetTreeView.Nodes.ContainsKey(_nodeToDrop.Name)))
                        {
                            _targetTreeView.Nodes.Add(_nodeToDrop);
                        }
                    }
                }
            }
        }

        private void ListDragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            TreeView draggingTree = sender as TreeView;
            if(draggingTree != null)
            {
                Form topLevelForm = draggingTree.FindForm();
                if (Control.MousePosition.X - _screenOffset.X < topLevelForm.DesktopBounds.Left || // outside of the form
                    Control.MousePosition.X - _screenOffset.X > topLevelForm.DesktopBounds.Right ||
                    Control.MousePosition.Y - _screenOffset.Y < topLevelForm.DesktopBounds.Top ||
                    Control.MousePosition.Y - _screenOffset.Y > topLevelForm.DesktopBounds.Bottom)
                {
                    e.Action = DragAction.Cancel;
                    return;
                }

			    if(currentItemsTree != null)
			    {
                    TreeNode currentNode = currentItemsTree.GetNodeAt(currentItemsTree.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y)));
                    if (currentNode != null)
                    {
                        if (_nodeOver == null || _nodeOver.Text == currentNode.Text)
                        {
                            _nodeOver = currentNode;
                            System.DateTime longNow = System.DateTime.Now;
                            if (!_hoverStarted)
                            {
                                _startTime = longNow;
                                _hoverStarted = true;
                            }

                            if (longNow.Ticks - _startTime.Ticks >= 100000)
                            {
                                if (_nodeOver.NextVisibleNode != null)
                                {
                                    _nodeOver.NextVisibleNode.EnsureVisible();
                                }
                                if (_nodeOver.PrevVisibleNode != null)
                                {
                                    _nodeOver.PrevVisibleNode.EnsureVisible();
                                }
                            }

                            if (longNow.Second - _startTime.Second >= 2)
                            {
                                _nodeOver.Toggle();
                                _hoverStarted = false;
                                _nodeOver = null;
                            }
                        }
                        else
                        {
                            _nodeOver = null;
                            _hoverStarted = false;
                        }
                    }
                }
            }
        }

		private void ResetButton_Click(object sender, System.EventArgs e)
		{
			if(defaultList != null)
			{
				currentItemsTree.Nodes.Clear();
				currentItemsTree.Nodes.AddRange(defaultList);
			}
		}
    }
}
