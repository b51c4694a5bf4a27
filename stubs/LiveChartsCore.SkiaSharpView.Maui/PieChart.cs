// Plain stand-in for PieChart of the LiveChartsCore.SkiaSharpView.Maui package: holds its series and settings, draws nothing.
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using Paint = LiveChartsCore.Painting.Paint;

namespace LiveChartsCore.SkiaSharpView.Maui;

public class PieChart : View
{
    public static readonly BindableProperty SeriesProperty = BindableProperty.Create(nameof(Series), typeof(IEnumerable<ISeries>), typeof(PieChart));
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(IChartElement), typeof(PieChart));
    public static readonly BindableProperty LegendPositionProperty = BindableProperty.Create(nameof(LegendPosition), typeof(LegendPosition), typeof(PieChart), LegendPosition.Hidden);
    public static readonly BindableProperty LegendTextPaintProperty = BindableProperty.Create(nameof(LegendTextPaint), typeof(Paint), typeof(PieChart));
    public static readonly BindableProperty LegendTextSizeProperty = BindableProperty.Create(nameof(LegendTextSize), typeof(double), typeof(PieChart), 13d);

    public IEnumerable<ISeries> Series { get => (IEnumerable<ISeries>)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
    public IChartElement Title { get => (IChartElement)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public LegendPosition LegendPosition { get => (LegendPosition)GetValue(LegendPositionProperty); set => SetValue(LegendPositionProperty, value); }
    public Paint LegendTextPaint { get => (Paint)GetValue(LegendTextPaintProperty); set => SetValue(LegendTextPaintProperty, value); }
    public double LegendTextSize { get => (double)GetValue(LegendTextSizeProperty); set => SetValue(LegendTextSizeProperty, value); }

    public Engine CoreChart { get; } = new();

    public class Engine
    {
        /// <summary>
        /// Update does nothing here; in LiveCharts, updating the core chart measures and redraws
        /// it.
        /// </summary>
        public void Update() { }
    }
}
