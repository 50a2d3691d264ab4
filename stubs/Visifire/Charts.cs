// Stand-in for the Visifire chart library: the Visifire.Charts types ChartUtil uses. It holds the
// chart's titles, axes, series and points; it draws nothing (a chart renderer is not rebuilt).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Visifire.Charts
{
    public enum RenderAs { StackedColumn, Pie, Spline }

    public enum IntervalTypes { Months }

    public enum ChartValueTypes { DateTime }

    /// <summary>
    /// Unlike Visifire's Chart, this control only stores what is set on it and draws nothing, and
    /// no DataPoint here ever raises its MouseLeftButtonDown event.
    /// </summary>
    public class Chart : Control
    {
        public bool ToolBarEnabled { get; set; }
        public bool ScrollingEnabled { get; set; }
        public bool View3D { get; set; }
        public List<Title> Titles { get; } = new List<Title>();
        public List<Axis> AxesX { get; } = new List<Axis>();
        public List<Axis> AxesY { get; } = new List<Axis>();
        public List<DataSeries> Series { get; } = new List<DataSeries>();
    }

    public class Title
    {
        public string Text { get; set; }
        public Thickness Padding { get; set; }
    }

    public class Axis
    {
        public double AxisMinimum { get; set; }
        public string Suffix { get; set; }
        public IntervalTypes IntervalType { get; set; }
        public double Interval { get; set; }
        public string ValueFormatString { get; set; }
    }

    public class DataSeries
    {
        public RenderAs RenderAs { get; set; }
        public List<DataPoint> DataPoints { get; } = new List<DataPoint>();
        public string LegendText { get; set; }
        public ChartValueTypes XValueType { get; set; }
    }

    public class DataPoint
    {
        public string AxisXLabel { get; set; }
        public string ToolTipText { get; set; }
        public string LegendText { get; set; }
        public double YValue { get; set; }
        public object XValue { get; set; }
        public double MarkerSize { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonDown;
    }
}
