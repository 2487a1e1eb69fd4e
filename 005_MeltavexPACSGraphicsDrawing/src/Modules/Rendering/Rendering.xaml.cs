/*
 * Code-behind for a WPF window where a Sun element is placed by clicking and dragging on a canvas.
 * Its position is written to the RenderingViewModel held in DataContext. OK closes the window,
 * Cancel calls CancellationReset before closing, and a left press elsewhere drags the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Rendering
{
    /// <summary>
    /// Interaction logic for rendering.xaml
    /// </summary>
    public partial class Rendering : Window
    {
        private int _oldMouseX;
        private int _oldMouseY;
        private int _offSetX;
        private int _offSetY;
        private bool _dragging;

        ///<summary>
        /// Initializes a new instance of the <see cref = "Rendering" /> class.
        /// </summary>
        public Rendering()
        {
            this.InitializeComponent();
        }

        // mouse left button down 
        private void userControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        // Ok button accepted action
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as RenderingViewModel).CancellationReset();
            this.Close();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Keeps the sun at the offset from the cursor it had at the press. With Width 40 and a
            // click at X 100, SunLeft is 80. Moving to X 130 then gives 130 - (100 - 80) = 110, so
            // the sun stays centred on the cursor.
            if(e.LeftButton == MouseButtonState.Pressed && _dragging)
            {
                (this.DataContext as RenderingViewModel).SunLeft = (int)(e.GetPosition(DrawingArea).X) - (_oldMouseX - _offSetX);
                (this.DataContext as RenderingViewModel).SunTop = (int)(e.GetPosition(DrawingArea).Y) - (_oldMouseY - _offSetY);
            }
        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragging = true;
            (this.DataContext as RenderingViewModel).SunLeft = (int)(e.GetPosition(DrawingArea).X - Sun.Width / 2);
            (this.DataContext as RenderingViewModel).SunTop = (int)(e.GetPosition(DrawingArea).Y - Sun.Height / 2);
            _oldMouseX = (int)e.GetPosition(DrawingArea).X;
            _oldMouseY = (int)e.GetPosition(DrawingArea).Y;
            _offSetX = (this.DataContext as RenderingViewModel).SunLeft;
            _offSetY = (this.DataContext as RenderingViewModel).SunTop;
            // Marks the routed event handled so that ordinary bubbling handlers higher up the tree
            // skip it.
            e.Handled = true;
        }
        private void DraggingOff(object sender, MouseEventArgs e)
        {
            _dragging = false;
        }
    }
}
