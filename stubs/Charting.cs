/* STAND-IN for System.Windows.Forms.DataVisualization.Charting: Mono's assembly throws
 * NotImplementedException and no registry serves a replacement. Only the members GraphForm uses are
 * here. The chart draws its title and each enabled series as a line over the chart area, with a
 * legend of the series that are visible in it; nothing more. */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum Docking { Bottom }
    public enum SeriesChartType { Line }
    public enum ChartValueType { Int32, UInt32 }

    public class Title
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class Legend
    {
        public string Name { get; set; }
        public Docking Docking { get; set; }
    }

    public class Axis
    {
        /// <summary>
        /// Minimum and Maximum start at 0 here, unlike the library, whose default of NaN means
        /// automatic scaling.
        /// </summary>
        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public string Title { get; set; }
    }

    public class ChartArea
    {
        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        public void AddXY(double XValue, double YValue)
        {
            // Unlike the library's AddXY, which returns the new point's index, this returns
            // nothing.
            Add(new DataPoint { XValue = XValue, YValues = new double[] { YValue } });
        }
    }

    public class Series
    {
        private bool enabled = true, visibleInLegend = true;
        internal Chart Chart;

        public string Name { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public ChartValueType YValueType { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Chart?.Invalidate(); }
        }

        public bool IsVisibleInLegend
        {
            get { return visibleInLegend; }
            set { visibleInLegend = value; Chart?.Invalidate(); }
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        private readonly Chart owner;

        internal SeriesCollection(Chart Owner) { owner = Owner; }

        public Series FindByName(string Name)
        {
            foreach (Series Item in this) if (Item.Name == Name) return Item;
            return null;
        }

        protected override void InsertItem(int Index, Series Item)
        {
            Item.Chart = owner;
            base.InsertItem(Index, Item);
            owner.Invalidate();
        }
    }

    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color[] Palette = { Color.Blue, Color.Red, Color.Green, Color.Orange,
            Color.Purple, Color.Brown, Color.Teal, Color.Magenta };

        public Chart()
        {
            Series = new SeriesCollection(this);
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public List<Title> Titles { get; } = new List<Title>();
        public List<Legend> Legends { get; } = new List<Legend>();
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public SeriesCollection Series { get; }
        /// <summary>
        /// Only stored: unlike the library, this stub never binds series from it.
        /// </summary>
        public object DataSource { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Unlike the library's chart, this draws no axes, labels or gridlines, and it ignores
        /// AxisY, ChartType, the value types and Legend.Docking. Y always spans at least 0 to 100,
        /// widened to fit the points.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int i, k, top = 8;
            foreach (Title t in Titles)
            {
                SizeF size = g.MeasureString(t.Text, Font);
                g.DrawString(t.Text, Font, Brushes.Black, (Width - size.Width) / 2, top);
                top += (int)size.Height + 4;
            }
            Rectangle area = new Rectangle(40, top + 8, Width - 60, Height - top - 80);
            if (area.Width <= 0 || area.Height <= 0) return;
            g.DrawRectangle(Pens.Gray, area);

            double minX = 0, maxX = 0, minY = 0, maxY = 100;
            if (ChartAreas.Count > 0) { minX = ChartAreas[0].AxisX.Minimum; maxX = ChartAreas[0].AxisX.Maximum; }
            foreach (Series s in Series)
                foreach (DataPoint p in s.Points)
                {
                    minY = Math.Min(minY, p.YValues[0]);
                    maxY = Math.Max(maxY, p.YValues[0]);
                }
            double spanX = maxX > minX ? maxX - minX : 1, spanY = maxY - minY;

            int legendX = 40, legendY = Height - 56;
            for (i = 0; i < Series.Count; i++)
            {
                Series s = Series[i];
                using (Pen pen = new Pen(Palette[i % Palette.Length], 2))
                {
                    if (s.Enabled)
                    {
                        PointF[] points = new PointF[s.Points.Count];
                        for (k = 0; k < points.Length; k++)
                            points[k] = new PointF((float)(area.Left + (s.Points[k].XValue - minX) / spanX * area.Width),
                                                   (float)(area.Bottom - (s.Points[k].YValues[0] - minY) / spanY * area.Height));
                        if (points.Length > 1) g.DrawLines(pen, points);
                        else if (points.Length == 1) g.DrawEllipse(pen, points[0].X - 2, points[0].Y - 2, 4, 4);
                    }
                    if (s.IsVisibleInLegend)
                    {
                        int width = 40 + (int)g.MeasureString(s.Name, Font).Width;
                        if (legendX + width > Width) { legendX = 40; legendY += 18; }
                        g.DrawLine(pen, legendX, legendY + 7, legendX + 16, legendY + 7);
                        g.DrawString(s.Name, Font, Brushes.Black, legendX + 20, legendY);
                        legendX += width;
                    }
                }
            }
        }
    }
}
