using System.Linq;
using System.Windows;
using Meltavex.Common.ComponentModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Shapes;


/// <summary>
/// Keeps the drawn points of one counter in two polylines: the current sample pass and the previous
/// one being overwritten.
/// </summary>
internal sealed class CounterGraphViewModel :
        ViewModel<PerformanceMonitorCounterViewModel>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="model">Model that this object presents a view of.</param>
    public CounterGraphViewModel(PerformanceMonitorCounterViewModel model)
        : base(model)
    {
        InitializeViewModel();
    }
    #region Overrides
    /// <summary>
    /// Dispose.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnInitializeViewModel();
        }
        base.Dispose(disposing);
    }
    #endregion
    #region Public Methods

    #region Properties
    public double GraphScale
    {
        get { return Model.GraphScale; }
        set
        {
            if (value != Model.GraphScale)
            {
                Model.GraphScale = value;
            }
        }
    }

    public IEnumerable<Point> Points
    {
        get
        {
            // Sorted by X on each read, since points may be added out of order when positions
            // wrap.
            return this.PointsInternal.OrderBy(p => p.X);
        }
    }
    #endregion

    /// <summary>
    /// Polyline holding the points of the current sample pass.
    /// </summary>
    public Polyline PrimaryPolyline
    {
        get
        {
            return primaryPolyline ?? (primaryPolyline =
                new Polyline
                {
                    Stroke = Model.ShapeFill,
                    StrokeThickness = 1.0
                });
        }
    }

    /// <summary>
    /// Polyline holding the points of the previous sample pass.
    /// </summary>
    public Polyline SecondaryPolyline
    {
        get
        {
            return secondaryPolyline ?? (secondaryPolyline =
                new Polyline
                {
                    Stroke = Model.ShapeFill,
                    StrokeThickness = 1.0
                });
        }
    }

    #endregion

    #region Private Properties

    private IList<Point> PointsInternal
    {
        get
        {
            return pointsInternal ??
                (pointsInternal = new List<Point>());
        }
    }

    private IDictionary<uint, Point> SamplePointMapping
    {
        get
        {
            return samplePointMapping ??
                (samplePointMapping = new Dictionary<uint, Point>());
        }
    }

    /// <summary>
    /// Sets the current sample position and adds or replaces the point at that position.
    /// </summary>
    /// <param name="samplePosition">Position of the point to add.</param>
    /// <returns>The newly added point.</returns>
    public Point UpdateSamplePoint(uint samplePosition)
    {
        currentSamplePosition = samplePosition;
        // Points are matched by X alone; SingleOrDefault throws if two points share a sample
        // position.
        System.Windows.Point point = PointsInternal.SingleOrDefault(p => p.X == samplePosition);
        // When no point matched, the default (0,0) point is searched for, so a stored point at
        // (0,0) would be replaced.
        var indexIfAlreadyPresent = PointsInternal.IndexOf(point);

        // Y is the scaled value: a value of 40 at scale 0.5 gives Y = 20.
        point = new System.Windows.Point(samplePosition, Model.GraphScale * Model.Value);

        if (indexIfAlreadyPresent >= 0)
        {
            PointsInternal[indexIfAlreadyPresent] = point;
        }
        else
        {
            PointsInternal.Add(point);
        }
        return point;
    }

    /// <summary>
    /// Sets the point for the current sample position.
    /// </summary>
    /// <param name="point">Point to add.</param>
    public void ReplaceCurrentPoint(System.Windows.Point point)
    {
        // With no stored point for this position, the default (0,0) point is removed from the
        // secondary line, which usually matches nothing.
        System.Windows.Point previousPoint = default(System.Windows.Point);
        if (SamplePointMapping.ContainsKey(currentSamplePosition))
        {
            previousPoint = SamplePointMapping[currentSamplePosition];
        }

        // If the sample counter position has been pulled back to the beginning, redistribute the window.
        if (currentSamplePosition == 0)
        {
            // Move the points of the finished pass to the secondary polyline.
            SecondaryPolyline.Points.Clear();
            foreach (var neg in PrimaryPolyline.Points)
            {
                SecondaryPolyline.Points.Add(neg);
            }

            PrimaryPolyline.Points.Clear();
        }

        PrimaryPolyline.Points.Add(point);

        // Remove the old point (overwritting sample window).
        SecondaryPolyline.Points.Remove(previousPoint);

        SamplePointMapping[currentSamplePosition] = point;
    }

    /// <summary>
    /// Moves the point at the given sample position.
    /// </summary>
    /// <param name="valuePosition">Sample position of the point.</param>
    /// <param name="point">New point.</param>
    public void MovePoint(uint valuePosition, System.Windows.Point point)
    {
        // Unknown positions are ignored.
        if (!SamplePointMapping.ContainsKey(valuePosition))
        {
            return;
        }
        var previousPoint = SamplePointMapping[valuePosition];
        var indexOfPreviousInPositiveSeries = PrimaryPolyline.Points.IndexOf(previousPoint);
        if (indexOfPreviousInPositiveSeries >= 0)
        {
            PrimaryPolyline.Points[indexOfPreviousInPositiveSeries] = point;
        }
        else
        {
            // A point not in the primary line is assumed to be in the secondary; if it is in
            // neither, IndexOf gives -1 and the indexer throws.
            var indexOfPreviousInNegativeSeries = SecondaryPolyline.Points.IndexOf(previousPoint);
            SecondaryPolyline.Points[indexOfPreviousInNegativeSeries] = point;
        }

        SamplePointMapping[valuePosition] = point;
    }


    /// <summary>
    /// Update shape based upon selection status.
    /// </summary>
    /// <param name="sender">Item whose property changed.</param>
    /// <param name="e">Property changed event args.</param>
    private void counter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "IsSelected":
                UpdateHighlight();
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Highlights the shape when the counter is selected, un-highlights it otherwise.
    /// </summary>
    private void UpdateHighlight()
    {
        if (Model.IsSelected)
        {
            // Selected counters are drawn at thickness 3, others at 1, on both polylines.
            PrimaryPolyline.StrokeThickness = 3;
            SecondaryPolyline.StrokeThickness = 3;
            return;
        }
        PrimaryPolyline.StrokeThickness = 1;
        SecondaryPolyline.StrokeThickness = 1;
    }


    /// <summary>
    /// Initializes the shape units.
    /// </summary>
    private void InitializeViewModel()
    {
        // Wire up to be called when a shape’s selection status changes (highlighting the shape).
        Model.PropertyChanged += counter_PropertyChanged;
    }

    /// <summary>
    /// Unsubscribing releases this graph from the counter so the counter does not keep it alive.
    /// </summary>
    private void UnInitializeViewModel()
    {
        // Rid us of encumbering references.
        Model.PropertyChanged -= counter_PropertyChanged;
    }

    #endregion
    #region Private Properties
    private IList<Point> pointsInternal;
    private IDictionary<uint, Point> samplePointMapping;
    private uint currentSamplePosition;
    private Polyline primaryPolyline;
    private Polyline secondaryPolyline;
    #endregion
}
