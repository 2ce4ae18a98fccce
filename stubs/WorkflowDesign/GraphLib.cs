// Stand-in for the workflow designer's diagram library (UFIDA.U8.Workflow.GraphLib, .UI and .LayoutFactory),
// which is not available here: a plain WinForms control that opens a process diagram file, keeps its shapes
// and connections, draws them (boxes, arrows, activity states) and lays them out. Only what the workflow admin
// calls. The diagram file is this stand-in's own plain XML:
//   <Graph>
//     <Node ID="a1" Text="Start" X="20" Y="20" Width="100" Height="40" />   (X, Y, Width, Height optional;
//           a node that calls a service adds Service="entity tag|application type|message type|application tag",
//           and Start="true" Event="event id" when the call starts the process)
//     <Connection From="a1" To="a2" />
//   </Graph>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using UFIDA.U8.Workflow.Designtime.Process.Node;
using UFIDA.U8.Workflow.Designtime.Process.DataModel;

namespace UFIDA.U8.Workflow.GraphLib
{
    public enum CanvasBackgroundType { Solid = 0, Gradient = 1, Image = 2, FlatColor = 3 }

    public enum ConnectionEnd { None = 0, RightFilledArrow = 2, Indepentent = 6 }

    public enum GraphLayoutAlgorithms { TopDown, RankLeftRight, SpringEmbedder }

    public enum ConnectionWeight { Thin = 1, Medium = 2, Bold = 3, Thick = 4 }

    /// <summary>The state of an activity as the diagram shows it (values as the engine numbers them).</summary>
    public enum ActivityStatus { Initial = 0, Running = 1, Completed = 2, Suspended = 3, Terminated = 4, Error = 5 }

    /// <summary>A box on the diagram.</summary>
    public class Shape
    {
        readonly List<Connector> connectors = new List<Connector>();

        public Shape()
        {
            connectors.Add(new Connector(this));
            Size = new Size(100, 40);
        }

        public string Text { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Rectangle Bounds { get { return new Rectangle(Location, Size); } }

        /// <summary>The points where connections start and end.</summary>
        public IList<Connector> Connectors { get { return connectors; } }
    }

    /// <summary>A point of a shape that connections leave from or arrive at.</summary>
    public class Connector
    {
        readonly List<Connection> connections = new List<Connection>();

        public Connector(Shape belongsTo)
        {
            BelongsTo = belongsTo;
        }

        public Shape BelongsTo { get; private set; }

        /// <summary>The connections that leave from this connector.</summary>
        public IList<Connection> Connections { get { return connections; } }
    }

    /// <summary>An arrow from one connector to another.</summary>
    public class Connection
    {
        public Connection(Connector from, Connector to)
        {
            From = from;
            To = to;
            LineColor = Color.Black;
            LineWeight = ConnectionWeight.Thin;
            LineStyle = DashStyle.Solid;
        }

        public Connector From { get; private set; }
        public Connector To { get; private set; }
        public Color LineColor { get; set; }
        public ConnectionWeight LineWeight { get; set; }
        public DashStyle LineStyle { get; set; }
    }

    public class ShapeCollection : IEnumerable
    {
        readonly List<Shape> items = new List<Shape>();

        public int Count { get { return items.Count; } }
        public Shape this[int index] { get { return items[index]; } }
        public void Add(Shape shape) { items.Add(shape); }
        public void Clear() { items.Clear(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>Holds the diagram control that is being worked on.</summary>
    public class GraphControlGetter
    {
        static readonly GraphControlGetter getter = new GraphControlGetter();

        public static GraphControlGetter GetGetter() { return getter; }

        public UI.GraphControl CurrentGraphControl { get; set; }
    }

    /// <summary>The clock that makes the marks of running activities blink.</summary>
    public class ActivityStatusShowPulse
    {
        static ActivityStatusShowPulse pulse;
        readonly Timer timer = new Timer();

        ActivityStatusShowPulse()
        {
            timer.Interval = 500;
            timer.Tick += delegate
            {
                Phase = !Phase;
                if (StatusImageChanged != null) StatusImageChanged(this, EventArgs.Empty);
            };
        }

        public event EventHandler StatusImageChanged;

        /// <summary>Flips every half second; a running activity's mark is drawn only in one phase.</summary>
        public static bool Phase { get; private set; }

        public static void Start()
        {
            GetPulse().timer.Start();
        }

        public static ActivityStatusShowPulse GetPulse()
        {
            if (pulse == null) pulse = new ActivityStatusShowPulse();
            return pulse;
        }
    }
}

namespace UFIDA.U8.Workflow.GraphLib.LayoutFactory
{
    public delegate void runableDelegate();
}

namespace UFIDA.U8.Workflow.GraphLib.UI
{
    /// <summary>The diagram control.</summary>
    public class GraphControl : ScrollableControl
    {
        readonly ShapeCollection shapes = new ShapeCollection();

        public GraphControl()
        {
            DoubleBuffered = true;
            BackgroundColor = Color.White;
            GridSize = 20;
            Zoom = 1F;
        }

        public bool AllowAddConnection { get; set; }
        public bool AllowAddShape { get; set; }
        public bool AllowDeleteConnection { get; set; }
        public bool AllowDeleteShape { get; set; }
        public bool AllowMoveShape { get; set; }
        public int AutomataPulse { get; set; }
        public Color BackgroundColor { get; set; }
        public string BackgroundImagePath { get; set; }
        public CanvasBackgroundType BackgroundType { get; set; }
        public bool CanDragConnection { get; set; }
        public string ConnectionString { get; set; }
        public ConnectionEnd DefaultConnectionEnd { get; set; }
        public string DefaultConnectionPath { get; set; }
        public bool DoTrack { get; set; }
        public bool EnableContextMenu { get; set; }
        public bool EnableLayout { get; set; }
        public bool EnableToolTip { get; set; }
        public object ExtendDefineInfo { get; set; }
        public string FileName { get; set; }
        public Color GradientBottom { get; set; }
        public LinearGradientMode GradientMode { get; set; }
        public Color GradientTop { get; set; }
        public GraphLayoutAlgorithms GraphLayoutAlgorithm { get; set; }
        public int GridSize { get; set; }
        public bool IsDirty { get; set; }
        public bool Locked { get; set; }
        public bool RestrictToCanvas { get; set; }
        public bool ShowAutomataController { get; set; }
        public bool ShowGrid { get; set; }
        public bool Snap { get; set; }
        public bool StopPaint { get; set; }
        public bool StopStartLayout { get; set; }
        public float Zoom { get; set; }

        public ShapeCollection Shapes { get { return shapes; } }

        /// <summary>Empties the diagram.</summary>
        public void Clear()
        {
            shapes.Clear();
            FileName = null;
            IsDirty = false;
            Invalidate();
        }

        /// <summary>Reads a diagram file (see the top of this file); false when it is missing or not a diagram.</summary>
        public bool Open(string fileName)
        {
            Clear();
            if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
                return false;
            var doc = new XmlDocument();
            try { doc.Load(fileName); }
            catch (XmlException) { return false; }
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "Graph")
                return false;
            var byId = new Dictionary<string, NodeBase>();
            bool placed = true;
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Node"))
            {
                var node = new NodeBase();
                node.DataModel = new ActivityDataModel { ID = e.GetAttribute("ID"), Name = e.GetAttribute("Text") };
                node.Text = e.GetAttribute("Text");
                if (e.HasAttribute("Service"))
                    node.DataModel.Invoke = new InvokeObject { ID = node.DataModel.ID, Name = node.Text, ServiceProperty = e.GetAttribute("Service").Split('|'),
                        IsStart = e.GetAttribute("Start") == "true", EventID = e.GetAttribute("Event") };
                placed &= e.HasAttribute("X") && e.HasAttribute("Y");
                node.Location = new Point(Number(e, "X", 0), Number(e, "Y", 0));
                node.Size = new Size(Number(e, "Width", 100), Number(e, "Height", 40));
                byId[node.DataModel.ID] = node;
                shapes.Add(node);
            }
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Connection"))
            {
                NodeBase from, to;
                if (!byId.TryGetValue(e.GetAttribute("From"), out from) || !byId.TryGetValue(e.GetAttribute("To"), out to))
                    continue;
                from.Connectors[0].Connections.Add(new Connection(from.Connectors[0], to.Connectors[0]));
            }
            FileName = fileName;
            if (!placed) Layout(byId.Values);
            Invalidate();
            return true;
        }

        static int Number(XmlElement e, string name, int fallback)
        {
            int v;
            return int.TryParse(e.GetAttribute(name), out v) ? v : fallback;
        }

        /// <summary>Places the shapes in ranks along the connections (top down or left to right).</summary>
        void Layout(IEnumerable<NodeBase> nodes)
        {
            var rank = new Dictionary<NodeBase, int>();
            var all = new List<NodeBase>(nodes);
            var incoming = new HashSet<NodeBase>();
            foreach (var n in all) foreach (NodeBase next in n.NextNodes) incoming.Add(next);
            var queue = new Queue<NodeBase>();
            foreach (var n in all) if (!incoming.Contains(n)) { rank[n] = 0; queue.Enqueue(n); }
            if (queue.Count == 0 && all.Count > 0) { rank[all[0]] = 0; queue.Enqueue(all[0]); }
            while (queue.Count > 0)
            {
                var n = queue.Dequeue();
                foreach (NodeBase next in n.NextNodes)
                    if (!rank.ContainsKey(next)) { rank[next] = rank[n] + 1; queue.Enqueue(next); }
            }
            var used = new Dictionary<int, int>();
            foreach (var n in all)
            {
                int r;
                if (!rank.TryGetValue(n, out r)) r = 0;
                int i;
                used.TryGetValue(r, out i);
                used[r] = i + 1;
                n.Location = GraphLayoutAlgorithm == GraphLayoutAlgorithms.RankLeftRight
                    ? new Point(20 + r * 160, 20 + i * 80)
                    : new Point(20 + i * 140, 20 + r * 80);
            }
        }

        /// <summary>Sizes the scroll area to the diagram and redraws it.</summary>
        public void StartLayout()
        {
            var size = Size.Empty;
            foreach (Shape s in shapes)
                size = new Size(Math.Max(size.Width, s.Bounds.Right + 20), Math.Max(size.Height, s.Bounds.Bottom + 20));
            AutoScrollMinSize = new Size((int)(size.Width * Zoom), (int)(size.Height * Zoom));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (StopPaint) return;
            var g = e.Graphics;
            g.Clear(BackgroundColor);
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            g.ScaleTransform(Zoom, Zoom);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (Shape s in shapes)
                foreach (Connector c in s.Connectors)
                    foreach (Connection conn in c.Connections)
                        DrawConnection(g, conn);
            foreach (Shape s in shapes)
                DrawShape(g, s);
        }

        void DrawConnection(Graphics g, Connection conn)
        {
            Rectangle a = conn.From.BelongsTo.Bounds, b = conn.To.BelongsTo.Bounds;
            var p1 = new Point(a.Left + a.Width / 2, a.Top + a.Height / 2);
            var p2 = new Point(b.Left + b.Width / 2, b.Top + b.Height / 2);
            using (var pen = new Pen(conn.LineColor, (float)conn.LineWeight))
            {
                pen.DashStyle = conn.LineStyle;
                pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                g.DrawLine(pen, Edge(a, p2), Edge(b, p1));
            }
        }

        /// <summary>Where the line from the centre of r towards p leaves r.</summary>
        static Point Edge(Rectangle r, Point p)
        {
            float cx = r.Left + r.Width / 2f, cy = r.Top + r.Height / 2f, dx = p.X - cx, dy = p.Y - cy;
            if (dx == 0 && dy == 0) return Point.Round(new PointF(cx, cy));
            float t = Math.Min(dx == 0 ? float.MaxValue : r.Width / 2f / Math.Abs(dx), dy == 0 ? float.MaxValue : r.Height / 2f / Math.Abs(dy));
            return Point.Round(new PointF(cx + dx * t, cy + dy * t));
        }

        void DrawShape(Graphics g, Shape s)
        {
            var node = s as NodeBase;
            Color fill = Color.LightSteelBlue;
            if (node != null && node.ShowStatus)
            {
                switch (node.Status)
                {
                    case ActivityStatus.Completed: fill = Color.LightGreen; break;
                    case ActivityStatus.Running: fill = ActivityStatusShowPulse.Phase ? Color.Gold : Color.LightYellow; break;
                    case ActivityStatus.Suspended: fill = Color.Orange; break;
                    case ActivityStatus.Terminated:
                    case ActivityStatus.Error: fill = Color.LightCoral; break;
                }
            }
            using (var brush = new SolidBrush(fill))
                g.FillRectangle(brush, s.Bounds);
            g.DrawRectangle(Pens.DimGray, s.Bounds);
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(s.Text ?? "", Font, Brushes.Black, s.Bounds, format);
        }
    }
}
