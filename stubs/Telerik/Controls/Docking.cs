// Plain stand-in for Telerik UI for WPF's docking: RadDocking is a DockPanel whose document host
// fills the space its split containers leave; pane groups are tab controls of panes. Panes do not
// float or move; every pane added to a group is one of its tabs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public enum DockPosition
    {
        Center,
        Float
    }

    /// <summary>
    /// Same order as WPF's Dock, so a state maps straight onto DockPanel.Dock.
    /// </summary>
    public enum DockState
    {
        DockedLeft,
        DockedTop,
        DockedRight
    }

    public class RadDocking : DockPanel
    {
        public UIElement DocumentHost { get; set; }

        /// <summary>
        /// The document host is added last, so it takes the rest of the space.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            if (DocumentHost != null)
            {
                Children.Add(DocumentHost);
            }
        }
    }

    public class RadSplitContainer : ItemsControl
    {
        private DockState _initialPosition;

        public RadSplitContainer()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)));
        }

        public DockState InitialPosition
        {
            get => _initialPosition;
            set
            {
                _initialPosition = value;
                DockPanel.SetDock(this, (Dock)value);
            }
        }
    }

    public class RadPaneGroup : TabControl
    {
        public void AddItem(RadPane pane, DockPosition position)
        {
            Items.Add(pane);
        }
    }

    /// <summary>
    /// A pane is a tab of its group: its header is the tab, its content shows while it is
    /// selected.
    /// </summary>
    public class RadPane : TabItem
    {
        public bool CanUserClose { get; set; }
        public bool CanUserPin { get; set; }
        public bool CanFloat { get; set; }
        public bool CanDockInDocumentHost { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Panes never float here, so there is nothing to change.
        /// </summary>
        public void MakeFloatingDockable()
        {
        }
    }
}
