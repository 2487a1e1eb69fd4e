// Stand-in for Telerik UI for WPF's RadDocking: a plain layout of split containers, pane groups (tabs)
// and panes. It lists its panes, raises Close/Show/Pin/Unpin/ActivePaneChanged when a pane changes,
// and saves and loads the panes' state (hidden, pinned, selected tab) as XML. No floating or drag-docking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls
{
    public class RadDocking : ItemsControl
    {
        private RadPane _activePane;

        public event EventHandler<StateChangeEventArgs> Close;
        public event EventHandler<StateChangeEventArgs> Show;
        public event EventHandler<StateChangeEventArgs> Pin;
        public event EventHandler<StateChangeEventArgs> Unpin;
        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;
        public event EventHandler LayoutChangeEnded;

        /// <summary> Every pane in the layout, in document order. </summary>
        public IEnumerable<RadPane> Panes
        {
            get { return Descendants(this).OfType<RadPane>(); }
        }

        internal static IEnumerable<object> Descendants(ItemsControl parent)
        {
            foreach (object item in parent.Items)
            {
                yield return item;
                var child = item as ItemsControl;
                if (child != null)
                {
                    foreach (object inner in Descendants(child))
                        yield return inner;
                }
            }
        }

        internal static RadDocking FindDocking(DependencyObject element)
        {
            for (DependencyObject d = element; d != null; d = LogicalTreeHelper.GetParent(d))
            {
                var docking = d as RadDocking;
                if (docking != null)
                    return docking;
            }
            return null;
        }

        internal void OnPaneHiddenChanged(RadPane pane, bool hidden)
        {
            var handler = hidden ? Close : Show;
            if (handler != null)
                handler(this, new StateChangeEventArgs(new[] { pane }));
            OnLayoutChangeEnded();
        }

        internal void OnPanePinnedChanged(RadPane pane, bool pinned)
        {
            var handler = pinned ? Pin : Unpin;
            if (handler != null)
                handler(this, new StateChangeEventArgs(new[] { pane }));
            OnLayoutChangeEnded();
        }

        internal void OnPaneSelected(RadPane pane)
        {
            if (ReferenceEquals(_activePane, pane))
                return;
            var old = _activePane;
            _activePane = pane;
            if (ActivePaneChanged != null)
                ActivePaneChanged(this, new ActivePangeChangedEventArgs(old, pane));
        }

        private void OnLayoutChangeEnded()
        {
            if (LayoutChangeEnded != null)
                LayoutChangeEnded(this, EventArgs.Empty);
        }

        /// <summary> Writes the layout as XML: RadSplitContainer, RadPaneGroup (SelectedIndex) and
        /// RadPane (SerializationTag = the pane's name, Header, IsHidden, IsPinned) elements. </summary>
        public void SaveLayout(Stream destination)
        {
            var root = new XElement("RadDocking", new XElement("SplitContainers", Items.OfType<object>().Select(Save)));
            using (var writer = XmlWriter.Create(destination, new XmlWriterSettings { CloseOutput = false, Indent = true }))
            {
                root.Save(writer);
            }
        }

        private static XElement Save(object item)
        {
            var split = item as RadSplitContainer;
            if (split != null)
                return new XElement("RadSplitContainer", new XAttribute("Orientation", split.Orientation),
                    new XElement("Items", split.Items.OfType<object>().Select(Save)));
            var group = item as RadPaneGroup;
            if (group != null)
                return new XElement("RadPaneGroup", new XAttribute("SelectedIndex", group.SelectedIndex),
                    new XElement("Items", group.Items.OfType<object>().Select(Save)));
            var pane = item as RadPane;
            if (pane != null)
                return new XElement("RadPane", new XAttribute("SerializationTag", pane.Name ?? ""),
                    new XAttribute("IsHidden", pane.IsHidden), new XAttribute("IsPinned", pane.IsPinned),
                    new XAttribute("Header", Convert.ToString(pane.Header)));
            return new XElement("Item");
        }

        /// <summary> Reads XML written by SaveLayout and puts its state back on the panes of the same
        /// name; panes the XML does not name keep their state. </summary>
        public void LoadLayout(Stream source)
        {
            XElement root = XElement.Load(source);
            List<RadPane> panes = Panes.ToList();
            // Only the state of panes that already exist is put back: split containers and groups
            // in the XML are neither rebuilt nor moved, unlike Telerik's LoadLayout, which
            // recreates the saved structure.
            foreach (XElement element in root.Descendants("RadPane"))
            {
                string tag = (string)element.Attribute("SerializationTag");
                // Panes are matched by Name; the first one with that name wins, and a saved pane
                // with no live match is skipped.
                RadPane pane = panes.FirstOrDefault(p => p.Name == tag);
                if (pane == null)
                    continue;
                if (element.Attribute("Header") != null)
                    pane.Header = (string)element.Attribute("Header");
                if (element.Attribute("IsHidden") != null)
                    pane.IsHidden = (bool)element.Attribute("IsHidden");
                if (element.Attribute("IsPinned") != null)
                    pane.IsPinned = (bool)element.Attribute("IsPinned");
            }
            foreach (XElement element in root.Descendants("RadPaneGroup"))
            {
                XElement first = element.Descendants("RadPane").FirstOrDefault();
                RadPane pane = first == null ? null : panes.FirstOrDefault(p => p.Name == (string)first.Attribute("SerializationTag"));
                int index;
                if (pane != null && pane.PaneGroup != null && int.TryParse((string)element.Attribute("SelectedIndex"), out index)
                    && index < pane.PaneGroup.Items.Count)
                    pane.PaneGroup.SelectedIndex = index;
            }
            OnLayoutChangeEnded();
        }
    }
}
