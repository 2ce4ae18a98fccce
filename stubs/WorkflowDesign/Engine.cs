// Stand-in for the workflow engine's object model (UFIDA.U8.Workflow.Engine.Implement and
// UFIDA.U8.Workflow.Engine.Common.Definition), which is not available here: a process instance with its
// variables, its activities (nested in structured activities) and the path it has run. The engine stand-in
// (UFIDA.U8.Workflow.Common.EngineProxy) reads these from the instance rows. Only what the workflow admin calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UFIDA.U8.Workflow.Engine.Common.Definition;

namespace UFIDA.U8.Workflow.Engine.Common.Definition
{
    public interface IActivity
    {
        string ID { get; }
        string Name { get; }
    }

    /// <summary>The declared type of a process variable.</summary>
    public class VariableType
    {
        public VariableType(Type dataType)
        {
            DataType = dataType ?? typeof(string);
        }

        public Type DataType { get; private set; }
    }
}

namespace UFIDA.U8.Workflow.Engine.Implement
{
    public interface IVariable
    {
        string Name { get; }
        VariableType Type { get; }
        object Value { get; set; }
    }

    public class Variable : IVariable
    {
        public Variable(string name, VariableType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; private set; }
        public VariableType Type { get; private set; }
        public object Value { get; set; }
    }

    public abstract class Activity : IActivity
    {
        public string ID { get; set; }
        public string Name { get; set; }
        /// <summary>The activity's state, numbered as GraphLib.ActivityStatus.</summary>
        public int State { get; set; }
    }

    /// <summary>An activity that does one step.</summary>
    public class BasicActivity : Activity
    {
    }

    /// <summary>An activity made of other activities.</summary>
    public class StructureActivity : Activity
    {
        readonly List<IActivity> activities = new List<IActivity>();

        public IList<IActivity> Activities { get { return activities; } }
    }

    /// <summary>Activities run one after another.</summary>
    public class SequenceActivity : StructureActivity
    {
    }

    /// <summary>A running or finished process instance.</summary>
    public class Process
    {
        public Process()
        {
            Sequence = new SequenceActivity();
            Variables = new IVariable[0];
            ExecutionMap = new ArrayList();
        }

        /// <summary>The instance id.</summary>
        public string ID { get; set; }
        /// <summary>The process definition id.</summary>
        public string PDID { get; set; }
        /// <summary>0 created, 1 finished, 2 terminated.</summary>
        public int State { get; set; }
        public IVariable[] Variables { get; set; }
        public SequenceActivity Sequence { get; private set; }
        /// <summary>The ids of the activities in the order they ran.</summary>
        public ArrayList ExecutionMap { get; private set; }
    }
}
