/*
 * A read-only viewer control for a persisted process graph, built around one graph control. Each
 * LoadGrah overload fetches the graph from the database into a temporary file and opens it. It
 * then locks editing, highlights the path to each node's next nodes, hides tooltips and check
 * marks, lays the graph out and deletes the file. The constructor creates the graph control before
 * the designer code configures it, and every resize lays the graph out again. GetSevicesConfigs
 * and GetPDLDocument both build a ProcessVisitor over the currently loaded graph.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using peldavik.U8.SendMail.ProcessResourceManager;
using UFIDA.U8.Workflow.GraphLib;
using UFIDA.U8.Workflow.Designtime.Process.Node;
using System.Drawing.Drawing2D;
using UFIDA.U8.Workflow.ProcessControl;

namespace UFIDA.U8.Workflow.Admin.UI
{
	public partial class ctlProcessModel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Each instance of this control owns its own graph control, created during construction.
		/// </summary>
		private GraphLib.UI.GraphControl GFControler;
		/// <summary>
		/// 需要时将此图形应用持久化
		/// </summary>
		public bool LoadGrah(string GraphGuid,string ConnectionString)
		{
			try
			{
				
				//持久化
				persistent.XMLPersistent p=new persistent.XMLPersistent();
				// LoadData yields a file path. A null, empty or missing path returns false and
				// leaves the graph untouched.
				string FileName=p.LoadData(ConnectionString,GraphGuid);
				//使用持久化的图形
				if((FileName!=null)&&(FileName!="")&&File.Exists(FileName))
				{
					GFControler.ConnectionString=ConnectionString;
					// Open's result becomes the return value. The locking, highlighting, layout
					// and delete below run even when it is false.
					bool blnResult=GFControler.Open(FileName);
					GFControler.Locked=true;
					SetExecutePath(GFControler);
					//禁用显示TipText
					GFControler.EnableToolTip=false;
					foreach(NodeBase obj in GFControler.Shapes)
					{
						obj.ShowCheckStatus = false;
					}
					GFControler.StartLayout();
					
					//debug时不要注释掉这一行！否则生成的xml文件将越来越多！
					System.IO.File.Delete(FileName);
					return blnResult;
					
				}
				else
				{
					return false;
				}
			}
			catch(Exception exc)
			{
				// Any exception, including from Open or the delete, is only written to debug
				// output and reported as false.
				System.Diagnostics.Debug.WriteLine(exc.Message.ToString());
				return false;
			}
		}

		/// <summary>
		/// Same sequence as the two-argument overload, but the lookup also uses account, year and
		/// version, and exceptions are swallowed without output.
		/// </summary>
		public bool LoadGrah(string accountID,string year, string GraphGuid,string version, string ConnectionString)
		{
			try
			{
				
				//持久化
				persistent.XMLPersistent p=new persistent.XMLPersistent();
				string FileName=p.LoadData(ConnectionString,accountID, year, GraphGuid,version);
				//使用持久化的图形
				if((FileName!=null)&&(FileName!="")&&File.Exists(FileName))
				{
					GFControler.ConnectionString=ConnectionString;
					bool blnResult=GFControler.Open(FileName);
					GFControler.Locked=true;
					SetExecutePath(GFControler);
					//禁用显示TipText
					GFControler.EnableToolTip=false;
					foreach(NodeBase obj in GFControler.Shapes)
					{
						obj.ShowCheckStatus = false;
					}
					GFControler.StartLayout();
					
					//debug时不要注释掉这一行！否则生成的xml文件将越来越多！
					System.IO.File.Delete(FileName);
					return blnResult;
					
				}
				else
				{
					return false;
				}
			}
			catch(Exception)
			{
				return false;
			}
		}

		private GraphLib.LayoutFactory.runableDelegate LayoutDel=null;

		/// <summary>
		/// For each node, a connection is drawn red, dashed and medium weight when its target
		/// connector belongs to one of that node's NextNodes. Every other connection keeps its
		/// loaded style.
		/// </summary>
		private void SetExecutePath(GraphLib.UI.GraphControl ghCon)
		{
			//遍历所有节点和连接线，设置当前执行路径的显示样式
			//step1.获取所有的Nodes
			GraphLib.ShapeCollection nodes=ghCon.Shapes;
			//step2.获取所有的Connections
			foreach(NodeBase node in nodes)
			{
				foreach(Connector conor in node.Connectors)
				{
					foreach(Connection connection in conor.Connections)
					{
						foreach(NodeBase nextNode in node.NextNodes)
						{
							if(connection.To.BelongsTo==nextNode)
							{
								connection.LineColor=System.Drawing.Color.Red;
								connection.LineWeight=ConnectionWeight.Medium;
								connection.LineStyle=DashStyle.Dash;
							}
						}

					}
				}	
			}
		}

		public InvokeObjectCollection GetSevicesConfigs()
		{
			// A fresh GUID is passed as the file name argument, and only the visitor's ConfigsList
			// is used.
			ProcessVisitor pVisitor=new ProcessVisitor(GFControler,System.Guid.NewGuid().ToString());
			return pVisitor.ConfigsList;
		}

		public bool GetPDLDocument(string FileName)
		{
			try
			{
				// True means only that the visitor constructor did not throw.
				ProcessVisitor pVisitor=new ProcessVisitor(GFControler,FileName);
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ctlProcessModel()
		{
			try
			{
				// The graph control must exist before InitializeComponent, which sets its
				// properties and adds it to Controls.
				if(GFControler==null)
					GFControler=new GraphLib.UI.GraphControl();
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				//
				GFControler.Clear();
				// These run after InitializeComponent, so they override its StopStartLayout=false
				// setting.
				GFControler.StopStartLayout=true;
				GFControler.Locked=true;//禁用工具箱编辑
				InitGraphControl(GFControler);
				this.Resize += new EventHandler(ctlProcessModel_Resize);
			}
			catch(Exception e)
			{
				// Setup failures are only traced, and the control is still created.
				System.Diagnostics.Trace.WriteLine(e.Message,ProcessResourceManager.GetString("U8.WF.Admin.ctlprocessmodel.00198"));
			}
			// Registered outside the try block, so F1 help works even if graph setup failed.
			this.KeyUp += new KeyEventHandler(ctlProcessModel_KeyUp);
		}

		private void ctlProcessModel_KeyUp(object sender, KeyEventArgs e)
		{
			if(e.KeyCode==Keys.F1){
				Agency.ShowHelp("0");
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GFControler
			// 
			GFControler.AllowAddConnection = true;
			GFControler.AllowAddShape = true;
			GFControler.AllowDeleteConnection = false;
			GFControler.AllowDeleteShape = true;
			GFControler.AllowDrop = true;
			GFControler.AllowMoveShape = true;
			GFControler.AutomataPulse = 100;
			GFControler.AutoScroll = true;
			GFControler.BackgroundColor = System.Drawing.Color.White;
			GFControler.BackgroundImagePath = null;
			GFControler.BackgroundType = ((UFIDA.U8.Workflow.GraphLib.CanvasBackgroundType)(0));
			GFControler.CanDragConnection = false;
			GFControler.ConnectionString = "";
			GFControler.DefaultConnectionEnd = ((UFIDA.U8.Workflow.GraphLib.ConnectionEnd)(6));
			GFControler.DefaultConnectionPath = "Default";
			GFControler.Dock = System.Windows.Forms.DockStyle.Fill;
			GFControler.DoTrack = false;
			GFControler.EnableContextMenu = true;
			GFControler.EnableLayout = false;
			GFControler.EnableToolTip = true;
			GFControler.ExtendDefineInfo = null;
			GFControler.FileName = null;
			GFControler.GradientBottom = System.Drawing.Color.White;
			GFControler.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
			GFControler.GradientTop = System.Drawing.Color.LightSteelBlue;
			GFControler.GraphLayoutAlgorithm = UFIDA.U8.Workflow.GraphLib.GraphLayoutAlgorithms.RankLeftRight;
			GFControler.GridSize = 20;
			GFControler.IsDirty = false;
			GFControler.Location = new System.Drawing.Point(0, 0);
			GFControler.Name = "GFControler";
			GFControler.RestrictToCanvas = true;
			GFControler.ShowAutomataController = false;
			GFControler.ShowGrid = false;
			GFControler.Size = new System.Drawing.Size(432, 232);
			GFControler.Snap = false;
			GFControler.StopPaint = false;
			GFControler.StopStartLayout = false;
			GFControler.TabIndex = 0;
			GFControler.Text = "graphControl1";
			GFControler.Zoom = 1F;
			// 
			// ctlProcessModel
			// 
			this.Controls.Add(GFControler);
			this.Name = "ctlProcessModel";
			this.Size = new System.Drawing.Size(432, 232);
			this.ResumeLayout(false);

		}
		#endregion

		private void ctlProcessModel_Resize(object sender, EventArgs e)
		{
			try
			{
				// Any layout exception during resize is ignored.
				GFControler.StartLayout();
			}
			catch
			{ }
		}
	}
}
