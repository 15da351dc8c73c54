/*
 * Colors each bar of a SciChart series by its Y value: the renderer calls OverrideFillBrush per
 * point, which compares that value against two optional thresholds and returns red, orange or no
 * override. The thresholds and their enable flags are read on every call.
 */
using System.Net.Sockets;

using System.Xml.Serialization;


using MotoSim.Common;
using MotoSim.Common.Core;
using MotoSim.Common.Protocol;
using MotoSim.Common.Services;
using MotoSim.Common.Interfaces;
using MotoSim.Common.ViewModels;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using SciChart.Charting.Visuals;
using SciChart.Data.Model;
using SciChart.Drawing.Common;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.CursorExtentions;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.TradeChart;
using SciChart.Charting.Visuals.Evo;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Gestures;
using SciChart.Charting.Model;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting;
using SciChart.Charting3D;
using SciChart.Machine;

namespace BelvoRo.Core.ViewModels
{
    class WarningErrorBarChartPaletteProvider : SciChart.Charting.Visuals.PaletteProviders.IFillPaletteProvider
    {
        public double WarningThreshold { get; set; }
        public double ErrorThreshold { get; set; }
        /// <summary>
        /// A disabled level skips its test, so with the error level off, a value above both
        /// thresholds falls through to orange.
        /// </summary>
        public bool EnableWarningThreshold { get; set; } 
        public bool EnableErrorThreshold { get; set; }

        public Brush OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata)
        {
            // Error is tested first, so red wins over orange. With warning 50 and error 80, Y 90
            // is red, 60 orange, 30 null. The unboxing cast requires the Y values to be stored as
            // double.
            if (this.EnableErrorThreshold && (double)rSeries.DataSeries.YValues[index] >= ErrorThreshold)
            {
                return Brushes.Red;
            }
            else if (this.EnableWarningThreshold && (double)rSeries.DataSeries.YValues[index] >= WarningThreshold)
            {
                return Brushes.Orange;
            }
            else
                return null;
        }
        /// <summary>
        /// Nothing is prepared per draw, since all state lives in the threshold properties.
        /// </summary>
        public void OnBeginSeriesDraw(IRenderableSeries rSeries)
        {
        }
    }
}
