/*
 * Builds an OxyPlot PlotModel from a JSON response whose "DataSet" holds "ChartAxes" and
 * "ChartSeries" arrays. SetUpPlot walks each array in order and hands each entry to MakeAxis or
 * MakeSeries. Those two methods pick a per-type builder from the AxisType or SeriesType string,
 * and unknown types come back null and are skipped. Series are tied to axes only through the Key
 * strings copied from the JSON. The model is returned only when at least one axis and one series
 * were built.
 */
using System;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PowerTrackMobile;

using Xamarin;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;

namespace PowerTrackMobile.Helpers
{
	/// <summary>
	/// Every member is static, so calls share no state beyond the Global settings read while
	/// building.
	/// </summary>
	class OxyPlotHelper
	{
		/// <summary>
		/// Builds axes first, then series, then sets the legend. If "DataSet", "ChartAxes" or
		/// "ChartSeries" is missing, the indexer chain or Children() throws, and the matching try
		/// block ends with nothing added from it.
		/// </summary>
		public static PlotModel SetUpPlot(JObject jsonResponse) {
			
			PlotModel plotModel = new PlotModel();
			// An exception from any entry, such as an unknown Position name, stops this loop. Axes
			// added before it stay in the model, and the series loop still runs.
			try
			{
				foreach (JToken singleIncomingAxis in jsonResponse["DataSet"]["ChartAxes"].Children().ToList())
				{
					Axis newAxis = MakeAxis(singleIncomingAxis);
					if (newAxis != null)
					{
						// If there are existing axes already added to the chart with the same position & visibility, increase its tier value.
						int tierIncrement = plotModel.Axes.Count(p => p.Position == newAxis.Position && p.IsAxisVisible);
							
						// For example, with two visible Left axes already added, a third visible
						// Left axis gets PositionTier 2 and is drawn outside them. A hidden axis
						// keeps tier 0, and because only visible axes are counted it never pushes
						// later axes outward.
						if (tierIncrement > 0 && newAxis.IsAxisVisible)
						{
							newAxis.PositionTier = tierIncrement;
						}

						plotModel.Axes.Add(newAxis);
					}
				}
			}
			catch { }
			try
			{
				// Follows the same rule as the axis loop: the first failing entry ends the loop
				// and earlier series are kept. Entries whose builder returns null are dropped.
				foreach (JToken singleIncomingSeries in jsonResponse["DataSet"]["ChartSeries"].Children().ToList()) {
					Series newSeries = MakeSeries(singleIncomingSeries);
					if (newSeries != null) {
						plotModel.Series.Add(newSeries);
					}
				}
			}
			catch { }
			// The legend sits inside the plot at top centre on a white background. Its visibility
			// follows Global.IsLegendOn as it stands when the model is built.
			plotModel.LegendPosition = LegendPosition.TopCenter;
			plotModel.LegendPlacement = LegendPlacement.Inside;
			plotModel.LegendBackground = OxyColors.White;
			plotModel.IsLegendVisible = Global.IsLegendOn;

			// Callers get null rather than an empty chart when no axis or no series was built, so
			// they must check the result for null.
			if (plotModel.Axes.Count > 0 && plotModel.Series.Count > 0) {
				return plotModel;
			}
			else
			{
				return null;
			}

		}

		/// <summary>
		/// A missing or unrecognised AxisType falls to the default branch and returns null, which
		/// SetUpPlot skips.
		/// </summary>
		private static Axis MakeAxis(JToken axisJson) {
			Axis newAxis;
			switch (axisJson.Value<string>("AxisType"))
			{
				case "LinearAxis":
					newAxis = MakeLinearAxis(axisJson);
					break;
				case "LogarithmicAxis":
					newAxis = MakeLogarithmicAxis(axisJson);
					break;
				case "DateTimeAxis":
					newAxis = MakeDateTimeAxis(axisJson);
					break;
				case "TimeSpanAxis":
					newAxis = MakeTimeSpanAxis(axisJson);
					break;
				case "CategoryAxis":
					newAxis = MakeCategoryAxis(axisJson);
					break;
				case "LinearColorAxis":
					newAxis = MakeLinearColorAxis(axisJson);
					break;
				case "RangeColorAxis":
					newAxis = MakeRangeColorAxis(axisJson);
					break;
				case "MagnitudeAxis":
					newAxis = MakeMagnitudeAxis(axisJson);
					break;
				case "AngleAxis":
					newAxis = MakeAngleAxis(axisJson);
					break;
				default:
					return null;
			}
			#region Axis Formatting
			// These styles are set for every axis type, including the color, magnitude and angle
			// axes, whose builders set nothing else.
			newAxis.MinorGridlineStyle = OxyPlot.LineStyle.Automatic;
			newAxis.MajorGridlineStyle = OxyPlot.LineStyle.Automatic;
			#endregion Axis Formatting

			return newAxis;
		}

		/// <summary>
		/// Each bound is read as nullable first, so an absent or null bound stays unset instead of
		/// becoming 0.
		/// </summary>
		private static LinearAxis MakeLinearAxis(JToken axisJson) {
			LinearAxis newAxis = new LinearAxis();
			if (axisJson.Value<double?>("Minimum") != null) {
				newAxis.Minimum = axisJson.Value<double>("Minimum");
			}
			if (axisJson.Value<double?>("Maximum") != null) {
				newAxis.Maximum = axisJson.Value<double>("Maximum");
			}
			#region Normal Axis Stuff
			newAxis.Key = axisJson.Value<string>("Key");
			newAxis.Title = axisJson.Value<string>("Title");
			// Enum.Parse is case-sensitive and throws on a missing or unknown position name, which
			// ends the axis loop in SetUpPlot.
			newAxis.Position = (AxisPosition)Enum.Parse(typeof(AxisPosition), axisJson.Value<string>("Position"));
			// A missing IsAxisVisible reads as false, so the axis is hidden and does not count
			// toward tier stacking.
			newAxis.IsAxisVisible = axisJson.Value<bool>("IsAxisVisible");
			#endregion Normal Axis Stuff
			#region Axis Formatting
			// MakeAxis sets these same styles again after this method returns.
			newAxis.MajorGridlineStyle = OxyPlot.LineStyle.Automatic;
			newAxis.MinorGridlineStyle = OxyPlot.LineStyle.Automatic;
			#endregion Axis Formatting
			return newAxis;
		}

		/// <summary>
		/// Copies the same properties as the linear axis and leaves the gridline styles to
		/// MakeAxis.
		/// </summary>
		private static LogarithmicAxis MakeLogarithmicAxis(JToken axisJson) {
			LogarithmicAxis newAxis = new LogarithmicAxis();
			if (axisJson.Value<double?>("Minimum") != null) {
				newAxis.Minimum = axisJson.Value<double>("Minimum");
			}
			if (axisJson.Value<double?>("Maximum") != null) {
				newAxis.Maximum = axisJson.Value<double>("Maximum");
			}
			#region Normal Axis Stuff
			newAxis.Key = axisJson.Value<string>("Key");
			newAxis.Title = axisJson.Value<string>("Title");
			newAxis.Position = (AxisPosition)Enum.Parse(typeof(AxisPosition), axisJson.Value<string>("Position"));
			newAxis.IsAxisVisible = axisJson.Value<bool>("IsAxisVisible");
			#endregion Normal Axis Stuff
			return newAxis;
		}

		private static DateTimeAxis MakeDateTimeAxis(JToken axisJson) {
			DateTimeAxis newAxis = new DateTimeAxis();
			// As on the linear axis, a missing bound is left for OxyPlot to fit to the data.
			if (axisJson.Value<DateTime?>("Minimum") != null) {
				newAxis.Minimum = DateTimeAxis.ToDouble(axisJson.Value<DateTime>("Minimum"));
			}
			if (axisJson.Value<DateTime?>("Maximum") != null) {
				newAxis.Maximum = DateTimeAxis.ToDouble(axisJson.Value<DateTime>("Maximum"));
			}
			#region Normal Axis Stuff
			newAxis.Key = axisJson.Value<string>("Key");
			newAxis.Title = axisJson.Value<string>("Title");
			newAxis.Position = (AxisPosition)Enum.Parse(typeof(AxisPosition), axisJson.Value<string>("Position"));
			newAxis.IsAxisVisible = axisJson.Value<bool>("IsAxisVisible");
			#endregion Normal Axis Stuff
			return newAxis;
		}

		private static TimeSpanAxis MakeTimeSpanAxis(JToken axisJson) {
			TimeSpanAxis newAxis = new TimeSpanAxis();
			if (axisJson.Value<TimeSpan?>("Minimum") != null) {
				newAxis.Minimum = TimeSpanAxis.ToDouble(axisJson.Value<TimeSpan>("Minimum"));
			}
			if (axisJson.Value<TimeSpan?>("Maximum") != null) {
				newAxis.Maximum = TimeSpanAxis.ToDouble(axisJson.Value<TimeSpan>("Maximum"));
			}
			#region Normal Axis Stuff
			newAxis.Key = axisJson.Value<string>("Key");
			newAxis.Title = axisJson.Value<string>("Title");
			newAxis.Position = (AxisPosition)Enum.Parse(typeof(AxisPosition), axisJson.Value<string>("Position"));
			newAxis.IsAxisVisible = axisJson.Value<bool>("IsAxisVisible");
			#endregion Normal Axis Stuff

			return newAxis;
		}

		/// <summary>
		/// Has no bounds; its extent is set by its labels.
		/// </summary>
		private static CategoryAxis MakeCategoryAxis(JToken axisJson) {
			CategoryAxis newAxis = new CategoryAxis();
			#region Normal Axis Stuff
			newAxis.Key = axisJson.Value<string>("Key");
			newAxis.Title = axisJson.Value<string>("Title");
			newAxis.Position = (AxisPosition)Enum.Parse(typeof(AxisPosition), axisJson.Value<string>("Position"));
			newAxis.IsAxisVisible = axisJson.Value<bool>("IsAxisVisible");
			#endregion Normal Axis Stuff
			// With GapWidth 0 there is no space left between neighbouring categories.
			newAxis.GapWidth = 0;

			// Labels are added in JSON order, so label n names the category that items with
			// categoryIndex n fall into. Any JSON value is accepted and turned into text with
			// ToString.
			if (axisJson["Labels"] != null) {
				foreach (var label in axisJson["Labels"].Children()) {
					newAxis.Labels.Add(label.ToString());
				}
			}

			return newAxis;
		}

		/// <summary>
		/// Returned with OxyPlot defaults; the JSON entry is not read, so this axis gets no Key,
		/// Title or Position from the response.
		/// </summary>
		private static LinearColorAxis MakeLinearColorAxis(JToken axisJson) {
			LinearColorAxis newAxis = new LinearColorAxis();
			return newAxis;
		}

		/// <summary>
		/// Also built from defaults alone, with the JSON entry ignored.
		/// </summary>
		private static RangeColorAxis MakeRangeColorAxis(JToken axisJson) {
			RangeColorAxis newAxis = new RangeColorAxis();
			return newAxis;
		}

		/// <summary>
		/// Also built from defaults alone, with the JSON entry ignored.
		/// </summary>
		private static MagnitudeAxis MakeMagnitudeAxis(JToken axisJson) {
			MagnitudeAxis newAxis = new MagnitudeAxis();
			return newAxis;
		}

		/// <summary>
		/// Also built from defaults alone, with the JSON entry ignored.
		/// </summary>
		private static AngleAxis MakeAngleAxis(JToken axisJson) {
			AngleAxis newAxis = new AngleAxis();
			return newAxis;
		}

		/// <summary>
		/// A missing or unknown SeriesType returns null, and SetUpPlot skips that series. Types
		/// whose builder copies only axis keys and title produce a series with no data.
		/// </summary>
		private static Series MakeSeries(JToken seriesJson) {
			switch (seriesJson.Value<string>("SeriesType"))
			{
				case "AreaSeries":
					return MakeAreaSeries(seriesJson);
				case "BarSeries":
					return MakeBarSeries(seriesJson);
				case "BoxPlotSeries":
					return MakeBoxPlotSeries(seriesJson);
				case "CandleStickSeries":
					return MakeCandleStickSeries(seriesJson);
				case "ColumnSeries":
					return MakeColumnSeries(seriesJson);
				case "ContourSeries":
					return MakeContourSeries(seriesJson);
				case "FunctionSeries":
					return MakeFunctionSeries(seriesJson);
				case "HeatMapSeries":
					return MakeHeatMapSeries(seriesJson);
				case "HighLowSeries":
					return MakeHighLowSeries(seriesJson);
				case "IntervalBarSeries":
					return MakeIntervalBarSeries(seriesJson);
				case "LineSeries":
					return MakeLineSeries(seriesJson);
				case "PieSeries":
					return MakePieSeries(seriesJson);
				case "RectangleBarSeries":
					return MakeRectangleBarSeries(seriesJson);
				case "ScatterSeries":
					return MakeScatterSeries(seriesJson);
				case "StairStepSeries":
					return MakeStairStepSeries(seriesJson);
				case "StemSeries":
					return MakeStemSeries(seriesJson);
				case "TornadoBarSeries":
					return MakeTornadoBarSeries(seriesJson);
				case "TwoColorAreaSeries":
					return MakeTwoColorAreaSeries(seriesJson);
				case "TwoColorLineSeries":
					return MakeTwoColorLineSeries(seriesJson);
				default:
					return null;
			}

		}

		/// <summary>
		/// XAxisKey and YAxisKey must match the Key of an axis built by SetUpPlot for the series to
		/// be drawn against that axis.
		/// </summary>
		private static AreaSeries MakeAreaSeries(JToken seriesJson) {
			AreaSeries newSeries = new AreaSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			// Each point's x and y are read as strings so each can be either a number or a date: a
			// value that parses as a double with a decimal point is used as is, anything else goes
			// through DateTime.Parse and DateTimeAxis conversion. For example x "2016-03-01" with y
			// "12.5" becomes a date-based x with y 12.5.
			if (seriesJson["Points"] != null) {
				foreach (var point in seriesJson["Points"].Children())
				{
					DataPoint thisPoint;
					var x = point.Value<string>("x");
					var y = point.Value<string>("y");
					double xnum;
					double ynum;
					// Numbers are parsed with the invariant culture and thousands separators
					// allowed, so "1,250.5" reads as 1250.5. Date strings go through
					// DateTime.Parse with the current culture, which throws on text it cannot
					// read, so this series and all later ones are not added.
					if (Double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out xnum)) {
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum)) {
							thisPoint = new DataPoint(xnum, ynum);
						}
						else {
							thisPoint = DateTimeAxis.CreateDataPoint(xnum, DateTime.Parse(y));
						}
					}
					else {
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum)) {
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), ynum);
						}
						else {
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), DateTime.Parse(y));
						}
					}
					newSeries.Points.Add(thisPoint);

				}
			}
			#region For Ranged Areas
			// Points2 holds a second boundary line for a ranged area, parsed with exactly the same
			// number-or-date rules as Points.
			if (seriesJson["Points2"] != null)
			{
				foreach (var point in seriesJson["Points2"].Children())
				{
					DataPoint thisPoint;
					var x = point.Value<string>("x");
					var y = point.Value<string>("y");
					double xnum;
					double ynum;
					if (Double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out xnum))
					{
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum))
						{
							thisPoint = new DataPoint(xnum, ynum);
						}
						else
						{
							thisPoint = DateTimeAxis.CreateDataPoint(xnum, DateTime.Parse(y));
						}
					}
					else
					{
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum))
						{
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), ynum);
						}
						else
						{
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), DateTime.Parse(y));
						}
					}
					newSeries.Points2.Add(thisPoint);

				}
			}
			#endregion For Ranged Areas
			return newSeries;
		}

		/// <summary>
		/// Each bar value comes from the item's "value" as text. If it does not parse, TryParse
		/// leaves myNum at 0, so the bar is added with zero length rather than skipped.
		/// </summary>
		private static BarSeries MakeBarSeries(JToken seriesJson) {
			BarSeries newSeries = new BarSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			newSeries.IsStacked = seriesJson.Value<bool>("IsStacked");
			// A missing IsStacked reads as false. Unlike the column builder, a missing StackGroup
			// stays null here.
			newSeries.StackGroup = seriesJson.Value<string>("StackGroup");
			if (seriesJson["Items"] != null)
			{
				foreach (var item in seriesJson["Items"].Children())
				{
					var dblString = item["value"].ToString();
					double myNum = 0;
					double.TryParse(dblString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out myNum);
					// A missing categoryIndex becomes -1, which OxyPlot treats as the item's
					// position in Items. So items without an index fill categories 0, 1, 2 in
					// order.
					newSeries.Items.Add(new BarItem(myNum, item.Value<int?>("categoryIndex") ?? -1));
				}
			}
			return newSeries;
		}

		/// <summary>
		/// Copies only the axis keys and title, so the series holds no items.
		/// </summary>
		private static BoxPlotSeries MakeBoxPlotSeries(JToken seriesJson) {
			BoxPlotSeries newSeries = new BoxPlotSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static CandleStickSeries MakeCandleStickSeries(JToken seriesJson) {
			CandleStickSeries newSeries = new CandleStickSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static ColumnSeries MakeColumnSeries(JToken seriesJson) {
			ColumnSeries newSeries = new ColumnSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			newSeries.IsStacked = seriesJson.Value<bool>("IsStacked");
			// Defaulting a missing StackGroup to "0" puts every stacked column series without a
			// group name into one shared stack.
			newSeries.StackGroup = seriesJson.Value<string>("StackGroup") ?? "0";
			// Stroke thickness is taken from Global.ColumnSeriesStrokeThickness at build time.
			newSeries.StrokeThickness = Global.ColumnSeriesStrokeThickness;
			if (seriesJson["Items"] != null)
			{
				foreach (var item in seriesJson["Items"].Children())
				{
					var dblString = item["value"].ToString();
					double myNum = 0;
					double.TryParse(dblString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out myNum);
					// The value and categoryIndex rules are the same as for bars: unparseable text
					// gives 0, and a missing index gives -1.
					newSeries.Items.Add(new ColumnItem(myNum, item.Value<int?>("categoryIndex") ?? -1));
				}
			}
			return newSeries;
		}

		/// <summary>
		/// Copies only the axis keys and title; no grid data is read.
		/// </summary>
		private static ContourSeries MakeContourSeries(JToken seriesJson) {
			ContourSeries newSeries = new ContourSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static FunctionSeries MakeFunctionSeries(JToken seriesJson) {
			FunctionSeries newSeries = new FunctionSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static HeatMapSeries MakeHeatMapSeries(JToken seriesJson) {
			HeatMapSeries newSeries = new HeatMapSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static HighLowSeries MakeHighLowSeries(JToken seriesJson) {
			HighLowSeries newSeries = new HighLowSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static IntervalBarSeries MakeIntervalBarSeries(JToken seriesJson) {
			IntervalBarSeries newSeries = new IntervalBarSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static LineSeries MakeLineSeries(JToken seriesJson) {
			LineSeries newSeries = new LineSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			// Smooth is optional: missing or null gives straight segments, while true switches to
			// a canonical spline through the same points.
			if (seriesJson.Value<bool?>("Smooth") ?? false) {
				newSeries.InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline;
			}

			if (seriesJson["Points"] != null) {
				foreach (var point in seriesJson["Points"].Children()) {
					DataPoint thisPoint;
					var x = point.Value<string>("x");
					var y = point.Value<string>("y");
					double xnum;
					double ynum;
					// Points follow the same number-or-date rules as the area series. For example,
					// x "3" with y "7.25" gives DataPoint(3, 7.25) directly.
					if (Double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out xnum)) {
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum)) {
							thisPoint = new DataPoint(xnum, ynum);
						}
						else {
							thisPoint = DateTimeAxis.CreateDataPoint(xnum, DateTime.Parse(y));
						}
					}
					else {
						if (Double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ynum)) {
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), ynum);
						}
						else {
							thisPoint = DateTimeAxis.CreateDataPoint(DateTime.Parse(x), DateTime.Parse(y));
						}
					}
					newSeries.Points.Add(thisPoint);

				}
			}
			return newSeries;
		}

		/// <summary>
		/// Only the title is copied; no axis keys and no slices are read.
		/// </summary>
		private static PieSeries MakePieSeries(JToken seriesJson) {
			PieSeries newSeries = new PieSeries();
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static RectangleBarSeries MakeRectangleBarSeries(JToken seriesJson) {
			RectangleBarSeries newSeries = new RectangleBarSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		/// <summary>
		/// Copies only the axis keys and title, so no scatter points are read.
		/// </summary>
		private static ScatterSeries MakeScatterSeries(JToken seriesJson) {
			ScatterSeries newSeries = new ScatterSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static StairStepSeries MakeStairStepSeries(JToken seriesJson) {
			StairStepSeries newSeries = new StairStepSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static StemSeries MakeStemSeries(JToken seriesJson) {
			StemSeries newSeries = new StemSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static TornadoBarSeries MakeTornadoBarSeries(JToken seriesJson) {
			TornadoBarSeries newSeries = new TornadoBarSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		private static TwoColorAreaSeries MakeTwoColorAreaSeries(JToken seriesJson) {
			TwoColorAreaSeries newSeries = new TwoColorAreaSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}

		/// <summary>
		/// Like the other builders without data handling, this copies only the axis keys and title.
		/// </summary>
		private static TwoColorLineSeries MakeTwoColorLineSeries(JToken seriesJson) {
			TwoColorLineSeries newSeries = new TwoColorLineSeries();
			newSeries.XAxisKey = seriesJson.Value<string>("XAxisKey");
			newSeries.YAxisKey = seriesJson.Value<string>("YAxisKey");
			newSeries.Title = seriesJson.Value<string>("Title");
			return newSeries;
		}
	}
}
