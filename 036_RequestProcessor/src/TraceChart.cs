using System;
using System.Collections.Generic;

using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;

/// <summary>
/// Sweeping trace chart: a cursor steps across the canvas on a timer tick and each plotter's sample
/// at the cursor position is replaced, rescaling its vertical axis when a value outgrows the grid.
/// </summary>
internal sealed class TraceChart : UserControl
{
    private UInt32 numberOfMinorDivisionsPerMajorDivision = 100;
    private UInt32 numberOfMajorDivisionsPerAxis = 60;
    /// <summary>
    /// Timer interval in milliseconds; it also sets how many positions fit in one sweep.
    /// </summary>
    private UInt32 scanPeriod = 100;
    /// <summary>
    /// Derived in AdjustAxis as VerticalDivisions / (scanPeriod / 1000); with 60 and 100 ms that is
    /// 600 positions per sweep.
    /// </summary>
    private UInt32 numberOfDivisionsPerSecond;
    private double xScale;
    private double yScale;
    private Grid grid;
    private Canvas canvas;
    private Line xAxisLine;
    private Line yAxisLine;
    private Line xCursorLine;
    private IList<Line> xMinorDivisionLines;
    private IList<Line> yMinorDivisionLines;
    private IList<CounterGraphViewModel> plotters;
    private Timer timer;
    /// <summary>
    /// Starts at -1 so the first ScanNextPosition lands on 0 and no cursor is drawn before the
    /// first tick.
    /// </summary>
    private int scanningPosition = -1;

    delegate void ElapsedCallback(object sender, System.Timers.ElapsedEventArgs e);

    public TraceChart()
    {
        this.MinWidth = 200;
        this.MinHeight = 200;
        this.Background = Brushes.Black;
        this.Initialize();
    }

    #region Properties

    public UInt32 HorizontalDivisions
    {
        get { return this.numberOfMinorDivisionsPerMajorDivision; }
        set
        {
            if(value != this.numberOfMinorDivisionsPerMajorDivision)
            {
                this.numberOfMinorDivisionsPerMajorDivision = value;
                // Changing divisions rebuilds tick marks and the x and y scales, and may pull the
                // cursor back inside the new range.
                this.UpdateAxisSize();
            }
        }
    }

    public UInt32 VerticalDivisions 
    {
        get { return this.numberOfMajorDivisionsPerAxis; }
        set 
        {
            if (value != this.numberOfMajorDivisionsPerAxis)
            {
                this.numberOfMajorDivisionsPerAxis = value;
                this.UpdateAxisSize();
            }
        }
    }

    public UInt32 SweepInterval
    {
        get { return this.scanPeriod; }
        set 
        {
            if(value != this.scanPeriod)
            {
                this.scanPeriod = value;
                this.UpdateAxisSize();
                // The timer interval must follow the scan period or the sweep speed and the
                // derived position count disagree.
                this.StartTimer(this.scanPeriod);
            }
        }
    }

    public IEnumerable<CounterGraphViewModel> Plotters
    {
        get { return this.PlotterList; }
    }

    private IList<Line> XMinorDivisionLines
    {
        get 
        {
            if(this.xMinorDivisionLines == null)
            {
                this.xMinorDivisionLines = new List<Line>();
            }
            return this.xMinorDivisionLines; 
        }
    }

    private IList<Line> YMinorDivisionLines
    {
        get 
        {
            if(this.yMinorDivisionLines == null)
            {
                this.yMinorDivisionLines = new List<Line>();
            }
            return this.yMinorDivisionLines; 
        }
    }

    private IList<CounterGraphViewModel> PlotterList
    {
        get 
        {
            if(this.plotters == null)
            {
                this.plotters = new List<CounterGraphViewModel>();
            }
            return this.plotters; 
        }
    }

    #endregion

    #region Public methods

    public void AddTrace(CounterGraphViewModel plotter)
    {
        // Both lines go on the canvas before the plotter joins the list, so the next tick never
        // updates a plotter whose visuals are not shown.
        this.canvas.Children.Add(plotter.PrimaryPolyline);
        this.canvas.Children.Add(plotter.SecondaryPolyline);
        this.PlotterList.Add(plotter);
    }

    public void RemoveTrace(CounterGraphViewModel plotter)
    {
        this.canvas.Children.Remove(plotter.PrimaryPolyline);
        this.canvas.Children.Remove(plotter.SecondaryPolyline);
        this.PlotterList.Remove(plotter);
    }

    public UInt32 ScanNextPosition()
    {
        // Advance the scanning position.

        this.scanningPosition += 1;

        // See if the scanning position exceeds the number of divisions per second, and if so reset the
        // position to zero.

        if (this.scanningPosition > this.numberOfDivisionsPerSecond)
        {
            // The comparison is strictly greater, so the position runs
            // 0..numberOfDivisionsPerSecond inclusive, one more step than the division count.
            this.scanningPosition = 0;
        }

        // Render the scanning position
        
        this.RenderScanPositionAt(this.scanningPosition);

        // Return the new scanning position to the caller.

        return (UInt32)this.scanningPosition;
    }

    public void UpdateTraces(UInt32 position)
    {
        foreach(CounterGraphViewModel plotter in this.PlotterList)
        {
            Point point = plotter.UpdateSamplePoint(position);

            // see if the plotter's point Y value will exceed the canvas width.  If so, then decrease
            // the per-axis-division-pixel based on the located power of ten.

            double maximumY = this.YPositionForYValue((UInt64)point.Y);
            // Only a scale change that still fits all stored points is adopted; existing points
            // are then re-projected to the new scale.
            if (this.MaximumYValue(plotter, maximumY) == true)
            {
                plotter.GraphScale = maximumY;
                this.PlotterValueChanged(plotter, true);
            }
            else
            {
                // Keeps the current scale when the computed one is rejected, so a single sample
                // cannot shrink the view below earlier data.
                maximumY = plotter.GraphScale;
            }

            // calculate the point X and Y values relative to the oscilloscope, and update the
            // plotter.

            double pointX = point.X * this.xScale;
            // Screen Y grows downward, so the value is subtracted from the height to draw upward
            // from the bottom axis.
            double pointY = this.ActualHeight - (point.Y * maximumY * this.yScale);

            plotter.ReplaceCurrentPoint(new Point(pointX, pointY));
        }
    }

    #endregion

    #region Event handling

    private void CanvasSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Axis geometry follows the canvas size, then every plotter's stored points are
        // re-projected to the new scales.
        this.UpdateAxisSize(e.NewSize.Width, e.NewSize.Height);

        foreach(CounterGraphViewModel plotter in this.PlotterList)
        {
            this.PlotterValueChanged(plotter, false);
        }
    }

    private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // System.Timers.Timer raises Elapsed on a thread-pool thread; WPF elements may only be
        // touched on the dispatcher thread, so the call is marshalled back.
        if(this.Dispatcher.CheckAccess() == true)
        {
            UInt32 next = this.ScanNextPosition();
            this.UpdateTraces(next);
        }
        else
        {
            // Invoke is synchronous, so the timer thread waits until the update has run on the UI
            // thread.
            this.Dispatcher.Invoke(
                new ElapsedCallback(this.TimerElapsed), new object[]{sender, e});
        }
    }

    #endregion

    #region Rendering

    private void Initialize()
    {
        this.grid = new Grid();
        this.AddChild(this.grid);
        this.canvas = new Canvas();
        this.canvas.SizeChanged += new SizeChangedEventHandler(this.CanvasSizeChanged);
        this.xAxisLine = new Line(){Stroke = Brushes.White, StrokeThickness = 1};
        this.yAxisLine = new Line(){Stroke = Brushes.White, StrokeThickness = 1};
        this.xCursorLine = new Line(){Stroke = Brushes.White, StrokeThickness = 1};
        this.canvas.Children.Add(this.xAxisLine);
        this.canvas.Children.Add(this.yAxisLine);
        this.canvas.Children.Add(this.xCursorLine);
        this.grid.Children.Add(this.canvas);

        // create the timer and configure it according to the scan period.

        this.timer = new Timer();
        this.timer.AutoReset = true;
        this.timer.Interval = this.scanPeriod;
        this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerElapsed);
        // Ticks start at construction, before any trace is added; with no plotters only the cursor
        // moves.
        this.timer.Start();
    }

    private void UpdateAxisSize(double width, double height)
    {
        // update the x-axis line

        this.xAxisLine.X1 = 0;
        this.xAxisLine.Y1 = height;
        this.xAxisLine.X2 = width;
        this.xAxisLine.Y2 = height;

        // update the y-axis line

        this.yAxisLine.X1 = 0;
        this.yAxisLine.Y1 = 0; 
        this.yAxisLine.X2 = 0;
        this.yAxisLine.Y2 = height; 

        // adjust the axis divisions according to the axis and cursor

        this.AdjustAxis(this.xAxisLine, this.yAxisLine);

        // re-render the cursor as the cursor might need to be adjusted according to the 
        // new dimensions.

        this.RenderScanPositionAt(this.scanningPosition);          
    }
     
    private void AdjustAxis(Line xAxisLine, Line yAxisLine)
    {
        // remove all the minor division lines

        foreach(Line line in this.XMinorDivisionLines)
        {
            this.canvas.Children.Remove(line);
        }
        foreach (Line line in this.YMinorDivisionLines)
        {
            this.canvas.Children.Remove(line);
        }
        this.XMinorDivisionLines.Clear();
        this.YMinorDivisionLines.Clear();

        // calculate the number of x and y minor (per divisions per axis) divisions to show.  
        // NOTE: since we're drawing equal spacing between X and Y the divisions per axis 
        // within the Y dimension must be allowed to vary to provide the equal spacing.

        this.numberOfDivisionsPerSecond = (UInt32)((double)this.VerticalDivisions /
            ((double)this.scanPeriod / (double)1000));

        // the xScale represents the total Pixel width that a division should occupy.
        this.xScale = (xAxisLine.X2 - xAxisLine.X1)/this.numberOfDivisionsPerSecond;

        // the yScale represents the total Pixel height that a division should occupy.
        this.yScale = (yAxisLine.Y2 - yAxisLine.Y1)/this.HorizontalDivisions;

        double numberDivisionsPerMajorDivision =
            (double)this.numberOfDivisionsPerSecond / (double)this.VerticalDivisions;

        // add the x minor divisions
        for (UInt32 i = 1; i <= this.VerticalDivisions; i++)
        {
            Line line = new Line()
            {
                Stroke = Brushes.White,
                StrokeThickness = 1,
                X1 = i * numberDivisionsPerMajorDivision * this.xScale,
                X2 = i * numberDivisionsPerMajorDivision * this.xScale,
                Y1 = xAxisLine.Y1 - 2,
                Y2 = xAxisLine.Y1 + 2,
            };
            this.XMinorDivisionLines.Add(line);
            this.canvas.Children.Add(line);
        }

        // add the y minor divisions
        for (int i = 1; i <= (int)this.HorizontalDivisions; i++)
        {
            Line line = new Line()
            {
                Stroke = Brushes.White,
                StrokeThickness = 1,
                Y1 = yAxisLine.Y2 - (i * this.yScale),
                Y2 = yAxisLine.Y2 - (i * this.yScale),
                X1 = -2,
                X2 = 2,
            };
            this.YMinorDivisionLines.Add(line);
            this.canvas.Children.Add(line);
        }
    }

    private void UpdateAxisSize()
    {
        this.AdjustAxis(this.xAxisLine, this.yAxisLine);
        // Clamps the cursor after a settings change shrinks the position range so it is not drawn
        // past the right edge.
        if (this.scanningPosition > this.numberOfDivisionsPerSecond)
        {
            this.scanningPosition = (int)this.numberOfDivisionsPerSecond;
        }
        this.RenderScanPositionAt(this.scanningPosition);
    }

    private void RenderScanPositionAt(int position)
    {
        // A negative position means no tick has happened yet; the cursor is left where it is.
        if(position >= 0)
        {
            this.xCursorLine.X1 = position * this.xScale;
            this.xCursorLine.Y1 = this.yAxisLine.Y1;
            this.xCursorLine.X2 = position * this.xScale;
            this.xCursorLine.Y2 = this.yAxisLine.Y2;
        }
    }

    private double YPositionForYValue(UInt64 value)
    {
        double axisScale = 1;

        // Values up to HorizontalDivisions keep a scale of 1; larger ones get a power of
        // HorizontalDivisions that brings them back under the top.
        if ((double)value / this.HorizontalDivisions > 1)
        {
            // Example with 100 divisions: value 5000 gives log100 about 1.85, floor 1, scale
            // 100^-1 = 0.01, plotting 50 divisions high.
            double exponent = -Math.Floor(Math.Log(value, this.HorizontalDivisions));
            axisScale = Math.Pow(this.HorizontalDivisions, exponent);
        }
        return axisScale;
    }

    private void PlotterValueChanged(CounterGraphViewModel plotter, bool replot)
    {
        // recompute the X and Y axis positions in response to a axis parameter change.

        foreach(Point point in plotter.Points)
        {
            UInt32 position = (UInt32)point.X;

            double x = position * this.xScale;
            double y = this.ActualHeight - (point.Y * plotter.GraphScale * this.yScale);
            plotter.MovePoint(position, new Point(x, y));
        }
    }

    private bool MaximumYValue(CounterGraphViewModel plotter, double newValue)
    {
        bool results = true;

        // Equal scale means nothing to re-plot, so false is returned.
        if (newValue == plotter.GraphScale)
        {
            results = false;  // no change.
        }
        else if (newValue > plotter.GraphScale)
        {
            foreach (Point point in plotter.Points)
            {
                // A larger scale is refused if any stored point would rise above the top division
                // at that scale.
                if (point.Y * newValue > this.HorizontalDivisions)
                {
                    results = false;
                    break;
                }
            }
        }

        // if the new value is larger than the current value, and the data points cannot fit in the
        // axis with the new value, then return false.

        return results;
    }

    private void StartTimer(UInt32 scanPeriod)
    {
        if (this.timer != null)
        {
            this.timer.Stop();
            this.timer.Interval = scanPeriod;
            this.timer.Start();
        }
    }

    #endregion
}
