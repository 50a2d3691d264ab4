/*
 * Builds Visifire charts from parallel lists of strings and adds each one to a caller-supplied WPF
 * Grid: a stacked column chart, a pie chart, or a two-series spline chart over dates. Each method
 * sizes and titles a new chart and sets up its axes. It then makes one data point per index of the
 * first list, parsing the matching value string with double.Parse, and attaches the same click
 * handler to every point. The chart is wrapped in a fresh inner Grid and appended, so repeated
 * calls stack charts rather than replace them. Any exception is passed to ErrorAdapter.saveerror
 * instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Visifire.Charts;
using System.Net.Http;
using AlroNex.Adapter;

namespace AlroNex.Util
{
    public class ChartUtil
    {
        private Color color = Color.FromRgb(28, 118, 229);

        /// <summary>
        /// 柱状图
        /// </summary>
        /// <param name="grid">在此grid控件画图</param>
        /// <param name="name">统计名称</param>
        /// <param name="valuex">名称集合</param>
        /// <param name="valuey">数量集合</param>
        /// <param name="datashow">展示集合</param>
        public void CreateChartColumn(Grid grid, string name, List<string> valuex, List<string> valuey, List<string> datashow)
        {
            // Errors such as a value string that double.Parse cannot read, or a value list shorter
            // than the label list, are caught and logged. Because the grid is only touched in the
            // last step, a failed call adds nothing to it.
            try
            {
                Visifire.Charts.Chart chart = new Visifire.Charts.Chart();
                chart.Width = 900;
                chart.Height = 450;
                chart.Margin = new Thickness(0, 0, 0, 0);
                chart.ToolBarEnabled = false;
                chart.ScrollingEnabled = false;
                chart.View3D = false;

                Visifire.Charts.Title title = new Visifire.Charts.Title();
                title.Text = name;
                title.Padding = new Thickness(0, 0, 0, 0);
                chart.Titles.Add(title);

                //Y轴样式
                Axis axisY = new Axis();
                // The Y axis is pinned at 0, so bars start from the baseline even when all the
                // counts are large.
                axisY.AxisMinimum = 0;//表示坐标最小为0，不显示负数
                axisY.Suffix = "人";
                chart.AxesY.Add(axisY);//添加到图表

                Visifire.Charts.DataSeries data = new Visifire.Charts.DataSeries();
                data.RenderAs = RenderAs.StackedColumn;
                Visifire.Charts.DataPoint dataPoint;
                // The label list sets the point count, and valuey and datashow are read at the
                // same index. Extra entries in those lists are ignored, while a shorter list
                // throws on the first missing index.
                for (int i = 0; i < valuex.Count; i++)
                {
                    dataPoint = new Visifire.Charts.DataPoint();
                    dataPoint.AxisXLabel = valuex[i];
                    // For valuey[i] = "12" and datashow[i] = "A,B", the tooltip reads "共12人：A,B".
                    dataPoint.ToolTipText = "共" + valuey[i] + "人：" + datashow[i];
                    // double.Parse uses the current culture, so a string such as "12.5" only
                    // parses where "." is the decimal separator.
                    dataPoint.YValue = double.Parse(valuey[i]);
                    dataPoint.MouseLeftButtonDown += dataPoint_MouseLeftButtonDown;
                    data.DataPoints.Add(dataPoint);
                }
                chart.Series.Add(data);
                Grid grid2 = new Grid();
                grid2.Children.Add(chart);
                // The chart sits inside its own Grid, so each call adds one self-contained child
                // to the target grid.
                grid.Children.Add(grid2);
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "ChartUtil.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// 饼图
        /// </summary>
        /// <param name="grid">所在控件</param>
        /// <param name="name">图表名称</param>
        /// <param name="valuex">标签集合</param>
        /// <param name="valuey">数值集合</param>
        public void CreateChartPie(Grid grid, string name, List<string> valuex, List<string> valuey)
        {
            try
            {
                Visifire.Charts.Chart chart = new Visifire.Charts.Chart();
                chart.Width = 580;
                chart.Height = 380;
                chart.Margin = new Thickness(100, 5, 10, 5);
                chart.ToolBarEnabled = false;
                chart.ScrollingEnabled = false;
                chart.View3D = false;
                Visifire.Charts.Title title = new Visifire.Charts.Title();
                title.Text = name;
                title.Padding = new Thickness(0, 10, 5, 0);
                chart.Titles.Add(title);

                Visifire.Charts.DataSeries series = new Visifire.Charts.DataSeries();
                series.RenderAs = RenderAs.Pie;
                Visifire.Charts.DataPoint dataPoint;
                // There is one slice per label, and each slice's share comes from the parsed value
                // at the same index of valuey.
                for (int i = 0; i < valuex.Count; i++)
                {
                    dataPoint = new Visifire.Charts.DataPoint();
                    dataPoint.AxisXLabel = valuex[i];
                    dataPoint.LegendText = "##" + valuex[i];
                    dataPoint.YValue = double.Parse(valuey[i]);
                    dataPoint.MouseLeftButtonDown += dataPoint_MouseLeftButtonDown;
                    series.DataPoints.Add(dataPoint);
                }
                chart.Series.Add(series);
                Grid grid2 = new Grid();
                grid2.Children.Add(chart);
                grid.Children.Add(grid2);
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "ChartUtil.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// 线性图
        /// </summary>
        /// <param name="grid">所在控件</param>
        /// <param name="name">图表名称</param>
        /// <param name="lsTime">连续时间</param>
        /// <param name="cherry">樱桃的数据集合</param>
        /// <param name="pineapple">菠萝的数据集合</param>
        public void CreateChartSpline(Grid grid, string name, List<DateTime> lsTime, List<string> cherry, List<string> pineapple)
        {
            try
            {
                Visifire.Charts.Chart chart = new Visifire.Charts.Chart();
                chart.Width = 580;
                chart.Height = 380;
                chart.Margin = new Thickness(100, 5, 10, 5);
                chart.ToolBarEnabled = false;
                chart.ScrollingEnabled = false;
                chart.View3D = false;

                Visifire.Charts.Title title = new Visifire.Charts.Title();
                title.Text = name;
                title.Padding = new Thickness(0, 10, 5, 0);
                chart.Titles.Add(title);

                //X轴样式
                Axis axisX = new Axis();
                // Ticks fall one month apart and show only the month number, so a March date is
                // labelled "03月".
                axisX.IntervalType = IntervalTypes.Months;
                axisX.Interval = 1;
                axisX.ValueFormatString = "MM月";
                chart.AxesX.Add(axisX);

                //Y轴样式
                Axis axisY = new Axis();
                axisY.AxisMinimum = 0;//表示坐标最小为0，不显示负数
                axisY.Suffix = "斤";
                chart.AxesY.Add(axisY);

                Visifire.Charts.DataSeries series1 = new Visifire.Charts.DataSeries();
                series1.LegendText = "樱桃";//设置图例
                series1.RenderAs = RenderAs.Spline;
                // The X values are DateTime, which lets the month-based axis above place the
                // points by date rather than by index.
                series1.XValueType = ChartValueTypes.DateTime;

                Visifire.Charts.DataPoint dataPoint;
                // Both series use lsTime for their X positions and its count for their length. The
                // cherry and pineapple lists must each hold at least lsTime.Count numeric strings,
                // or the call ends in the catch block.
                for (int i = 0; i < lsTime.Count; i++)
                {
                    dataPoint = new Visifire.Charts.DataPoint();
                    dataPoint.XValue = lsTime[i];
                    dataPoint.YValue = double.Parse(cherry[i]);
                    dataPoint.MarkerSize = 8;
                    dataPoint.MouseLeftButtonDown += dataPoint_MouseLeftButtonDown;
                    series1.DataPoints.Add(dataPoint);
                }
                chart.Series.Add(series1);

                Visifire.Charts.DataSeries series2 = new Visifire.Charts.DataSeries();
                series2.LegendText = "菠萝";//设置图例
                series2.RenderAs = RenderAs.Spline;
                series2.XValueType = ChartValueTypes.DateTime;

                // The second series reuses the dataPoint variable, but each pass makes a new
                // DataPoint object, so the points of the first series are not changed.
                for (int i = 0; i < lsTime.Count; i++)
                {
                    dataPoint = new Visifire.Charts.DataPoint();
                    dataPoint.XValue = lsTime[i];
                    dataPoint.YValue = double.Parse(pineapple[i]);
                    dataPoint.MarkerSize = 8;
                    dataPoint.MouseLeftButtonDown += dataPoint_MouseLeftButtonDown;
                    series2.DataPoints.Add(dataPoint);
                }
                chart.Series.Add(series2);
                Grid grid2 = new Grid();
                grid2.Children.Add(chart);
                grid.Children.Add(grid2);
            }
            catch (Exception e)
            {
                ErrorAdapter.saveerror("error", "ChartUtil.cs", e.Message, e.StackTrace);
            }
        }

        private void dataPoint_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
