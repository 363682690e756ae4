/*
 * Tests OxyPlotHelper.SetUpPlot by feeding it JSON replies built from strings and checking the
 * PlotModel it returns. The checks cover tiers for axes on one side, skipping of unknown types, a
 * null result for missing axes or series, points that mix numbers and dates, culture-independent
 * decimals, and axis positions and bounds. Plot wraps axis and series objects into
 * DataSet.ChartAxes and ChartSeries; Axis builds one axis object. The JSON uses single quotes,
 * which JObject.Parse accepts.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PowerTrackMobile.Helpers;
using Xunit;

namespace PowerTrackMobile.Tests
{
	public class OxyPlotHelperTests
	{
		/// <summary>
		/// Minimal line series: one point, using x and y as axis keys.
		/// </summary>
		const string Line = "{ 'SeriesType': 'LineSeries', 'XAxisKey': 'x', 'YAxisKey': 'y', 'Points': [ { 'x': '1', 'y': '2' } ] }";

		public OxyPlotHelperTests()
		{
			// xUnit builds a new instance for every test, so each one starts from the invariant
			// culture unless it sets another.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		static PlotModel Plot(string axes, string series)
		{
			return OxyPlotHelper.SetUpPlot(JObject.Parse("{ 'DataSet': { 'ChartAxes': [" + axes + "], 'ChartSeries': [" + series + "] } }"));
		}

		static string Axis(string type, string position, bool visible)
		{
			// bool.ToString gives "True" or "False", lowered to a JSON literal.
			return "{ 'AxisType': '" + type + "', 'Position': '" + position + "', 'IsAxisVisible': " + visible.ToString().ToLower() + " }";
		}

		[Fact]
		public void AxesOnOneSideGetRisingTiersAndHiddenOnesNone()
		{
			var plot = Plot(string.Join(",",
				Axis("LinearAxis", "Left", true),
				Axis("LinearAxis", "Left", true),
				Axis("LinearAxis", "Left", false),
				Axis("CategoryAxis", "Bottom", true),
				Axis("LinearAxis", "Left", true)), Line);

			// Visible Left axes get tiers 0, 1, 2 in order; the hidden Left axis and the single
			// Bottom axis get 0.
			Assert.Equal(new[] { 0, 1, 0, 0, 2 }, plot.Axes.Select(a => a.PositionTier));
		}

		[Fact]
		public void UnknownAxisAndSeriesTypesAreSkipped()
		{
			// The PolarAxis and the SplineSeries are dropped, and the rest of the reply is still
			// read.
			var plot = Plot(Axis("PolarAxis", "Left", true) + "," + Axis("LinearAxis", "Left", true),
				"{ 'SeriesType': 'SplineSeries' }," + Line);

			Assert.IsType<LinearAxis>(Assert.Single(plot.Axes));
			Assert.IsType<LineSeries>(Assert.Single(plot.Series));
		}

		[Fact]
		public void ReplyWithoutAxesOrSeriesGivesNoPlot()
		{
			// No axes, no series, or no DataSet at all each give null instead of a plot.
			Assert.Null(Plot("", Line));
			Assert.Null(Plot(Axis("LinearAxis", "Left", true), ""));
			Assert.Null(OxyPlotHelper.SetUpPlot(JObject.Parse("{ 'OK': false }")));
		}

		[Fact]
		public void PointsMixNumbersAndDates()
		{
			// Replace adds string Minimum and Maximum bounds before the axis object's closing
			// brace.
			var plot = Plot(Axis("DateTimeAxis", "Bottom", true).Replace("}", ", 'Minimum': '2016-03-01', 'Maximum': '2016-03-02' }"),
				"{ 'SeriesType': 'LineSeries', 'Points': [ { 'x': '1.5', 'y': '2' }, { 'x': '2016-03-01T06:00:00', 'y': '12.5' }, { 'x': '3', 'y': '2016-03-02' } ] }");

			// Each coordinate is read on its own: "1.5" and "3" as numbers, date strings as
			// DateTimeAxis doubles.
			Assert.Equal(new[]
			{
				new DataPoint(1.5, 2),
				new DataPoint(DateTimeAxis.ToDouble(new DateTime(2016, 3, 1, 6, 0, 0)), 12.5),
				new DataPoint(3, DateTimeAxis.ToDouble(new DateTime(2016, 3, 2)))
			}, ((LineSeries)plot.Series[0]).Points);
			// The string Minimum bound is read as a date too.
			Assert.Equal(DateTimeAxis.ToDouble(new DateTime(2016, 3, 1)), plot.Axes[0].Minimum);
		}

		[Fact]
		public void NumbersHaveDecimalPointsWhateverTheCulture()
		{
			// es-ES writes decimals with a comma, yet "1.5" must still read as 1.5.
			CultureInfo.CurrentCulture = new CultureInfo("es-ES");
			var plot = Plot(Axis("CategoryAxis", "Bottom", true),
				"{ 'SeriesType': 'LineSeries', 'Points': [ { 'x': '1.5', 'y': '12.5' } ] }, { 'SeriesType': 'ColumnSeries', 'Items': [ { 'value': '2.5', 'categoryIndex': 0 } ] }");

			Assert.Equal(new DataPoint(1.5, 12.5), ((LineSeries)plot.Series[0]).Points.Single());
			Assert.Equal(2.5, ((ColumnSeries)plot.Series[1]).Items.Single().Value);
		}

		[Fact]
		public void AxesReadEveryPositionAndLeaveMissingBoundsToTheData()
		{
			var plot = Plot(string.Join(",",
				Axis("DateTimeAxis", "Bottom", true),
				Axis("TimeSpanAxis", "Top", true),
				Axis("LogarithmicAxis", "Left", true),
				Axis("LinearAxis", "Right", true)), Line);

			Assert.Equal(new[] { AxisPosition.Bottom, AxisPosition.Top, AxisPosition.Left, AxisPosition.Right }, plot.Axes.Select(a => a.Position));
			// The date and time-span axes have no bounds in the reply, so they stay NaN and
			// OxyPlot fits them to the data.
			Assert.All(plot.Axes.Take(2), a => Assert.True(double.IsNaN(a.Minimum) && double.IsNaN(a.Maximum)));
		}
	}
}
