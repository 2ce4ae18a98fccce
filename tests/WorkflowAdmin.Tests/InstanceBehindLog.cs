/*
 * Seeds a released two-node model, an active instance holding one variable and a log row in the
 * workflow database, then opens that log row's instance through EngineLogList.ShowProcessInstance.
 * A timer started just before that call finds the InstanceInfo form, records the graph's shape
 * count and the variables grid's bound table, and closes the form. The assertions then check what
 * the tick captured.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI;
using UFIDA.U8.Workflow.GraphLib;
using Xunit;

namespace WorkflowAdmin.Tests
{
    // A log row leads to its process instance: InstanceInfo with FlowInstanceInfo shows the released model's
    // diagram and the instance's variables.
    [Collection("admin")]
    public class InstanceBehindLogTests
    {
        static void Exec(SqlConnection cn, string sql, params object[] values)
        {
            SqlCommand cmd = new SqlCommand(sql, cn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.Add(new SqlParameter("@p" + i, values[i]));
            cmd.ExecuteNonQuery();
        }

        [Fact]
        public void LogRowOpensTheInstanceWithItsDiagramAndVariables()
        {
            SignIn.Settings("");
            string err = "";
            bool retry = false;
            Assert.True(LoginObjectSG.GetLoginObjectSG().Login(ref err, ref retry), err);
            Guid piid = Guid.NewGuid(), pdid = Guid.NewGuid(), wkid = Guid.NewGuid();
            int logId;
            using (SqlConnection cn = new SqlConnection(LoginInfo.getWFConString()))
            {
                cn.Open();
                byte[] model = Encoding.UTF8.GetBytes("<Graph><Node ID='s' Text='Start'/><Node ID='a' Text='Approve'/><Connection From='s' To='a'/></Graph>");
                byte[] instance = Encoding.UTF8.GetBytes("<Instance State='1'><Variable Name='amount' Type='System.Int32' Value='5'/></Instance>");
                Exec(cn, "insert into Table_WorkFlowRelease(PDID,WK_ID,ProcessID,cAcc_Id,cYear,WorkflowName,DesignVersion,Version,BinaryData,Status) values(@p0,@p1,'leave','001',2024,'Leave',1,1,@p2,1)", pdid, wkid, model);
                Exec(cn, "insert into WF_ActiveFlow(PIID,PDID,Version,FlagCode,StartTime,StartPerformer,Instance) values(@p0,@p1,1,0,getdate(),'demo',@p2)", piid, pdid, instance);
                // WF_CurrentLog gets the PIID as text, while the other two inserts pass Guid
                // values.
                Exec(cn, "insert into WF_CurrentLog(PIID,LogApp,MesType,MesInfo,LogFromPC,CreateTime) values(@p0,1,0,'started','pc',getdate())", piid.ToString());
                // The highest ID is taken as this test's log row. That holds only if no other row
                // is inserted between the insert above and this query.
                logId = Convert.ToInt32(new SqlCommand("select max(ID) from WF_CurrentLog", cn).ExecuteScalar());
            }

            // These are sentinels. If no tick finds an InstanceInfo form, shapes stays -1 and
            // variables stays null, so the assertions below fail.
            int shapes = -1;
            DataTable variables = null;
            Timer close = new Timer { Interval = 300 };
            close.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is InstanceInfo)
                    {
                        FlowInstanceInfo info = (FlowInstanceInfo)f.Controls[0];
                        shapes = GraphControlGetter.GetGetter().CurrentGraphControl.Shapes.Count;
                        // dataGrid1 is private, so it is read by reflection. If its DataSource is
                        // not a DataSet, variables stays null.
                        DataGrid grid = (DataGrid)typeof(FlowInstanceInfo).GetField("dataGrid1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(info);
                        DataSet bound = grid.DataSource as DataSet;
                        variables = bound == null ? null : bound.Tables[grid.DataMember];
                        f.Close();
                        break;
                    }
            };
            // The timer starts before ShowProcessInstance and stops after it returns, so the tick
            // only acts on a form that this call opens.
            close.Start();
            new EngineLogList().ShowProcessInstance(logId.ToString());
            close.Stop();

            // The model has two Node elements and one Connection, and the test expects two shapes.
            Assert.Equal(2, shapes);
            Assert.NotNull(variables);
            Assert.Equal("amount", variables.Rows[0][0]);
            // Column 0 holds the variable name and column 2 holds its value, which is compared as
            // text.
            Assert.Equal("5", variables.Rows[0][2].ToString());
        }
    }
}
