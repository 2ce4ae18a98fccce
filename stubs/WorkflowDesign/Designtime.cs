// Stand-in for the workflow designer's design-time assembly (UFIDA.U8.Workflow.Designtime), which is not
// available here: the diagram node with its activity data, the service calls (InvokeObject) a process makes,
// the designer's entry interfaces and the process visitor (UFIDA.U8.Workflow.ProcessControl). Only what the
// workflow admin calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UFIDA.U8.Workflow.GraphLib;
using UFIDA.U8.Workflow.Designtime.Process.DataModel;
using UFIDA.U8.Workflow.Designtime.Process.Node;

namespace UFIDA.U8.Workflow.Designtime.Process.DataModel
{
    /// <summary>The activity behind a diagram node.</summary>
    public class ActivityDataModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>The service the activity calls, or null.</summary>
        public InvokeObject Invoke { get; set; }
    }
}

namespace UFIDA.U8.Workflow.Designtime.Process.DataModel.data
{
    /// <summary>Hands out unique keys (used for temporary file names).</summary>
    public static class SingletonKey
    {
        public static string GetKey()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}

namespace UFIDA.U8.Workflow.Designtime.Process.Node
{
    /// <summary>A process node on the diagram.</summary>
    public class NodeBase : Shape
    {
        public ActivityDataModel DataModel { get; set; }
        public ActivityStatus Status { get; set; }
        public bool ShowStatus { get; set; }
        public bool ShowCheckStatus { get; set; }

        /// <summary>The nodes this node's connections lead to.</summary>
        public IList<NodeBase> NextNodes
        {
            get
            {
                var next = new List<NodeBase>();
                foreach (Connector c in Connectors)
                    foreach (Connection conn in c.Connections)
                    {
                        var n = conn.To.BelongsTo as NodeBase;
                        if (n != null && !next.Contains(n)) next.Add(n);
                    }
                return next;
            }
        }
    }

    /// <summary>A service call of a process: the MOM integration point it reaches (entity tag, application type,
    /// message type, application tag) and the value bound to it when the process is released.</summary>
    public class InvokeObject
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string[] ServiceProperty { get; set; }
        public bool IsStart { get; set; }
        public string EventID { get; set; }
        public string Value { get; private set; }

        public void SetValue(string value)
        {
            Value = value;
        }
    }

    public class InvokeObjectCollection : IEnumerable
    {
        readonly List<InvokeObject> items = new List<InvokeObject>();

        public int Count { get { return items.Count; } }
        public void Add(InvokeObject item) { items.Add(item); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace UFIDA.U8.Workflow.Designtime.Process.WorkflowAppCall
{
    /// <summary>How the designer opens the admin, handing it its sign-in object.</summary>
    public interface IAdminDesignerCall
    {
        void CallAdmin(object LoginObject);
    }
}

namespace UFIDA.U8.Workflow.Designtime.ExcuterExtend
{
    /// <summary>What a publish add-in is told of the sign-in and the process.</summary>
    public interface ILoginInfo
    {
        SelsaRo.U8.Framework.Login.UI.clsLogin U8LoginObject { get; set; }
        string ModelID { get; set; }
        string PDID { get; set; }
        string Year { get; set; }
        string ConnectionString { get; set; }
        string AccID { get; set; }
    }

    /// <summary>An add-in told when a process is published or stopped.</summary>
    public interface IPublishAddIn
    {
        void OnPublished(ILoginInfo loginInfo, string param);
        void OnStoped(ILoginInfo loginInfo, string param);
    }
}

namespace UFIDA.U8.Workflow.ProcessControl
{
    /// <summary>Walks a process diagram and gathers the service calls of its nodes.</summary>
    public class ProcessVisitor
    {
        public ProcessVisitor(GraphLib.UI.GraphControl graph, string fileName)
        {
            ConfigsList = new InvokeObjectCollection();
            if (graph == null) return;
            foreach (Shape s in graph.Shapes)
            {
                var node = s as NodeBase;
                if (node != null && node.DataModel != null && node.DataModel.Invoke != null)
                    ConfigsList.Add(node.DataModel.Invoke);
            }
        }

        public InvokeObjectCollection ConfigsList { get; private set; }
    }
}
