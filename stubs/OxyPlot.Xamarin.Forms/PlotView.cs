// Stand-in for the OxyPlot.Xamarin.Forms package, which no package registry here serves at a
// version that fits OxyPlot.Core 2.0: a View holding a bindable PlotModel. It renders nothing;
// the plot renderer of a device is not rebuilt.
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }
}
