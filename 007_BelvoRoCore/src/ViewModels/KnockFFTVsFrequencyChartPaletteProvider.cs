/*
 * Colors the bars of the knock FFT-versus-frequency chart by asking the view model whether each
 * point's X value, a frequency, lies in the spectrum band. Points outside the band get
 * DisabledBrush, gray unless replaced. Points inside get null, which leaves their normal fill.
 * OnBeginSeriesDraw does no per-draw setup.
 */
using SciChart.Charting.Visuals.PaletteProviders;
using System.Windows.Media;
using System.Windows;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
namespace BelvoRo.Core.ViewModels
{
    public class KnockFFTVsFrequencyChartPaletteProvider : IFillPaletteProvider
    {
        private KnockFFTVsFrequencyChartViewModel mViewModel;
        
        private Brush mDisabledBrush;
        public Brush DisabledBrush
        {
            get
            {
                return mDisabledBrush;
            }

            set
            {
                mDisabledBrush = value;
            }
        }

        public KnockFFTVsFrequencyChartPaletteProvider(KnockFFTVsFrequencyChartViewModel viewModel)
        {
            mViewModel = viewModel;

            mDisabledBrush = Brushes.Gray;

        }
        Brush IFillPaletteProvider.OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata)
        {

            // Reads the X value at this point's index from the series data and unboxes it as a
            // double before the band check.
            if (!mViewModel.IsFrequencyInSpectrumBand((double)rSeries.DataSeries.XValues[index]))
            {
                return mDisabledBrush;
            }

          

            return null;
        }
        public void OnBeginSeriesDraw(IRenderableSeries rSeries)
        {
        }
    }
}
