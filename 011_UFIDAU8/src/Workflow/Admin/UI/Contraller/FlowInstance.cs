/*
 * Builds the workflow administration tree and list views, and reads workflow instance, release and
 * voucher data. Category trees come from ProcessModelManager: each kind is filled with its child
 * kinds and cells, and setChildKinds then turns it recursively into TreeNodes whose Tag is a
 * dotted string of account, year, id and a type code. Cells outside any kind are appended after
 * the kinds. Instance nodes are added under a flow node by resolving its PDID and listing
 * instances through the InstanceManager each object holds. Static helpers query the database
 * directly, open and close their own connection, log failures and return defaults instead of
 * throwing. UpdateVoucherState takes the dictionary from GetCfgFromAuditBizObjects and runs the
 * update it builds either in the current UFLTMService transaction or through the COM service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

using System.Data.Sql;
using UFIDA.U8.Audit.BusinessInfo;
using UFIDA.U8.Workflow.Admin.DataModel;

using UFIDA.U8.Framework.LTM.Service;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager;


namespace UFIDA.U8.Workflow.Admin.UI.Contraller
{
    /// <summary>
    /// Instance members need the two managers built in the constructor; static members need only a
    /// connection string or the agent they create.
    /// </summary>
    public class FlowInstance
    {
        /// <summary>
        /// Supplies the default engine server name, which GetFlowInstanceNode puts into every
        /// instance tag.
        /// </summary>
        private UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager engManager;
        /// <summary>
        /// Serves every instance list and PDID lookup below; it is built on the workflow connection
        /// string, not the login.
        /// </summary>
        private UFIDA.U8.WorkFlow.Admin.ProcessInstance.InstanceManager instanceManager;

        public FlowInstance()
        {
            this.engManager = null;
            this.instanceManager = null;

            // Both managers are created eagerly, so constructing a FlowInstance already needs a
            // valid login and the workflow connection string; if either call throws, no object is
            // returned.
            engManager = new UFIDA.U8.WorkFlow.Admin.Engine.EngineEnvironmentManager(LoginInfo.getU8Login());
            instanceManager = new UFIDA.U8.WorkFlow.Admin.ProcessInstance.InstanceManager(LoginInfo.getWFConString());
        }




        /// <summary>
        /// Maps 0, 1 and 2 to localized status text; any other value, such as 3 or -1, yields an
        /// empty string, so callers can display the result without a check.
        /// </summary>
        public static string ShowFlowInstanceImplementStatus(int _Type)
        {
            switch (_Type)
            {
                case 0: return ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00008");// "创建"; 
                case 1: return ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00009");// "完成"; 
                case 2: return ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00010");// "终止";
                default: return "";
            }
        }

        /// <summary>
        /// Returns list items for the top level of the flow list: one item per non-empty kind,
        /// carrying its fully built subtree, then one item per flow that belongs to no kind.
        /// </summary>
        public ArrayList GetTopListViewItem(String accountID, String year, String kind)
        {
            int type = 1;//type=1代表是流程实例,type=2代表的是流程流水
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            try
            {
                System.Collections.ArrayList topkinds = new System.Collections.ArrayList();
                // With no kind filter every top node is loaded; otherwise a single synthetic kind
                // stands in for the requested one.
                if (kind == "")
                {
                    topkinds = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.GetTopNodes(LoginInfo.getWFConString());
                }
                else
                {
                    // The synthetic kind carries only the id; its name, children and cells come
                    // from the getChildKinds and getKindCells calls in the loop.
                    UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind tmp = new UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind();
                    tmp.KindID = kind;
                    tmp.FatherID = "";
                    tmp.KindName = "";
                    topkinds.Add(tmp);
                }

                if (topkinds.Count > 0)
                {
                    for (int i = 0; i < topkinds.Count; i++)
                    {
                        // Each call's return value replaces the list element, so getKindCells
                        // receives the kind already carrying its child kinds, and the cast in the
                        // next lines relies on both calls returning a WorkFlowKind.
                        topkinds[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getChildKinds(LoginInfo.getWFConString(), (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i], type, year, accountID, true); ;
                        topkinds[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getKindCells(LoginInfo.getWFConString(), (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i], type, year, accountID, true);

                        TreeNode ktn = new TreeNode(((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i]).KindName);
                        ktn.ImageIndex = 18;
                        ktn.SelectedImageIndex = 19;
                        // The tag joins account, year, kind id and type; for account "001", year
                        // "2015" and kind "K01" it reads "001.2015.K01.1".
                        ktn.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i]).KindID + "." + type.ToString();
                        // Kinds for which KindIsNull is true produce no list item at all.
                        if (!((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i]).KindIsNull())
                        {
                            TreeNode childNode = setChildKinds(type, accountID, year, ktn, (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)topkinds[i]);
                            // The item shows the kind node's text and keeps the whole built
                            // TreeNode in Tag, while the uncategorized items below keep a dotted
                            // string, so consumers must check the Tag type.
                            ListViewItem lv = new ListViewItem(new string[] { childNode.Text }, -1, Color.Empty, Color.White, null);
                            lv.Tag = childNode;
                            lv.ImageIndex = 19;
                            list.Add(lv);
                        }
                    }
                }
                // Flows without a kind are fetched whatever the kind filter is, so they follow the
                // kind items even when a single kind was requested.
                System.Collections.ArrayList nokindCells = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getNOKindCells(LoginInfo.getWFConString(), type, year, accountID, true);
                if (nokindCells.Count > 0)
                {
                    for (int i = 0; i < nokindCells.Count; i++)
                    {
                        ListViewItem ctn = new ListViewItem(new string[] { ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nokindCells[i]).WorkflowName }, -1, Color.Empty, Color.White, null);
                        ctn.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nokindCells[i]).WK_ID + "." + type.ToString();
                        ctn.ImageIndex = 1;
                        list.Add(ctn);
                    }
                }

            }
            catch (Exception ex)//FTE
            {
                // Any failure is logged and shown as a warning; the method then returns the items
                // added so far, which may be none.
                FlowAdminException.LogException(ex);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            return list;
        }

        /// <summary>
        /// Fills the given flowNode with every non-empty top kind's subtree and then with the flows
        /// that belong to no kind, and returns that same node.
        /// </summary>
        public TreeNode GetFlowNode(String accountID, String year, TreeNode flowNode)
        {
            int type = 1;//type=1代表是流程实例,type=2代表的是流程流水
            System.Collections.ArrayList nodes = new System.Collections.ArrayList();

            try
            {
                // Unlike GetTopListViewItem there is no kind filter: all top nodes are always
                // loaded.
                nodes = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.GetTopNodes(LoginInfo.getWFConString());
                if (nodes.Count > 0)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // As above, child kinds are loaded first and cells second, each result
                        // replacing the element before it is cast back to WorkFlowKind.
                        nodes[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getChildKinds(LoginInfo.getWFConString(), (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i], type, year, accountID, true); ;
                        nodes[i] = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getKindCells(LoginInfo.getWFConString(), (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i], type, year, accountID, true);

                        TreeNode ktn = new TreeNode(((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i]).KindName);
                        ktn.ImageIndex = 18;
                        ktn.SelectedImageIndex = 19;
                        ktn.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i]).KindID + "." + type.ToString();
                        if (!((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i]).KindIsNull())
                        {
                            // setChildKinds fills ktn in place and returns it, so the complete
                            // kind subtree is attached directly under flowNode.
                            flowNode.Nodes.Add(setChildKinds(type, accountID, year, ktn, (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind)nodes[i]));
                        }
                    }
                }
                System.Collections.ArrayList nokindCells = UFIDA.U8.WorkFlow.Admin.ProcessModel.ProcessModelManager.getNOKindCells(LoginInfo.getWFConString(), type, year, accountID, true);
                if (nokindCells.Count > 0)
                {
                    for (int i = 0; i < nokindCells.Count; i++)
                    {
                        // Uncategorized flows become leaves with image 1 in both states; their tag
                        // ends in ".1" like the kind tags.
                        TreeNode ctn = new TreeNode(((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nokindCells[i]).WorkflowName);
                        ctn.Tag = accountID + "." + year + "." + ((UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell)nokindCells[i]).WK_ID + "." + type.ToString();
                        ctn.ImageIndex = 1;
                        ctn.SelectedImageIndex = 1;
                        flowNode.Nodes.Add(ctn);
                    }
                }

            }
            catch (Exception ex)//FTE
            {
                // After a failure the nodes already attached stay on flowNode, and the partly
                // filled node is still returned.
                FlowAdminException.LogException(ex);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + ex.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + ex.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            return flowNode;
        }
        /// <summary>
        /// Recursively adds the kind's child kinds and then its cells under krootNode, and returns
        /// the same node it was given, so callers may either use the return value or the node they
        /// passed.
        /// </summary>
        private TreeNode setChildKinds(int type, string accountID, string year, TreeNode krootNode, UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind wkind)
        {
            //先加载子节点
            foreach (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowKind cwkind in wkind.Childs)
            {
                // Each child kind gets the same tag layout and folder icons (18 closed, 19
                // selected) as the top kinds.
                TreeNode ckindNode = new TreeNode(cwkind.KindName);
                ckindNode.Tag = accountID + "." + year + "." + cwkind.KindID + "." + type.ToString();
                ckindNode.ImageIndex = 18;
                ckindNode.SelectedImageIndex = 19;
                // A child kind for which KindIsNull is true is skipped, together with everything
                // beneath it.
                if (!cwkind.KindIsNull())
                {
                    // The recursion fills ckindNode in place before it is attached, so deeper
                    // levels already exist when the node joins the tree.
                    ckindNode = setChildKinds(type, accountID, year, ckindNode, cwkind);
                    krootNode.Nodes.Add(ckindNode);
                }

            }
            // Cells are added after all child kinds, so under each kind the sub-kinds are listed
            // before the flows.
            foreach (UFIDA.U8.WorkFlow.Admin.ProcessModel.WorkFlowCell wcell in wkind.Cells)
            {
                TreeNode ccellNode;
                ccellNode = new TreeNode(wcell.WorkflowName);
                ccellNode.Tag = accountID + "." + year + "." + wcell.WK_ID + "." + type.ToString();
                ccellNode.ImageIndex = 1;
                ccellNode.SelectedImageIndex = 1;
                krootNode.Nodes.Add(ccellNode);
            }
            return krootNode;

        }
        //在第二级树中加载流程实例节点
        public TreeNode GetFlowInstanceNode(string accountID, string year, string flowID, TreeNode flowNode)
        {
            // Adds one node per instance of the flow flowID under flowNode; the server name is
            // read once and reused in every tag.
            string serverName = GetEngineServerName();

            // The flow id is mapped to its PDID; a null or empty result means nothing is listed
            // and flowNode is returned unchanged.
            string processid = GetPDIDFromWKID(accountID, year, flowID);

            if (processid != null && processid != "")
            {
                System.Data.DataSet instances = GetAllRelateInstances(serverName, accountID, year, processid);
                // Only the first table of the returned DataSet is read, and an empty table adds no
                // nodes.
                if (instances != null && instances.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = instances.Tables[0];
                    int i = 0;
                    int type = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        TreeNode instanceNode = new TreeNode(dr["PIID"].ToString());

                        // The instance tag has seven parts and ends in 0, where kind and flow tags
                        // end in 1; for example "001.2015.SRV.WK1.<PDID>.<PIID>.0".
                        instanceNode.Tag = accountID + "." + year + "." + serverName + "." + flowID + "." + processid + "." + dr["PIID"].ToString() + "." + type.ToString();
                        instanceNode.ImageIndex = 14;
                        instanceNode.SelectedImageIndex = 14;
                        flowNode.Nodes.Add(instanceNode);
                        i++;
                    }

                }
            }

            return flowNode;
        }
        /// <summary>
        /// Lists all instances of processid for the account and year through the instance manager.
        /// </summary>
        public System.Data.DataSet GetAllRelateInstances(string EngineServerName, string accountID, string year, string processid)
        {
            System.Data.DataSet dslist = instanceManager.GetAccountInstanceList(EngineServerName, accountID, year, processid);
            return dslist;
        }
        /// <summary>
        /// Paged variant: the paging and cursor values are passed through by reference, so whatever
        /// the instance manager writes to them reaches the caller.
        /// </summary>
        public System.Data.DataSet GetAllRelateInstances(string EngineServerName, string accountID, string year, string processid, string Filter, ref int PageSize, ref int CurPageNum, ref int PageNum, ref int TotalPages, ref int TotalRecords, ref int CursorBegin, ref int CursorEnd, ref int EndCursorBegin, ref int EndCursorEnd, ref string Action)
        {
            System.Data.DataSet dslist = instanceManager.GetAccountInstanceList(EngineServerName, accountID, year, processid, Filter, ref PageSize, ref CurPageNum, ref PageNum, ref TotalPages, ref TotalRecords, ref CursorBegin, ref CursorEnd, ref EndCursorBegin, ref EndCursorEnd, ref Action);
            return dslist;
        }
        /// <summary>
        /// Variant that lists instances by a single PIID.
        /// </summary>
        public System.Data.DataSet GetAllRelateInstances(string EngineServerName, string PIID)
        {
            System.Data.DataSet dslist = instanceManager.GetAccountInstanceList(EngineServerName, PIID);
            return dslist;
        }
        /// <summary>
        /// Thin wrapper around the instance manager's lookup from a flow id to its PDID.
        /// </summary>
        public string GetPDIDFromWKID(string accountID, string year, string WKID)
        {
            return instanceManager.GetPDIDFromWKID(accountID, year, WKID);
        }


        /// <summary>
        /// Thin wrapper around the instance manager's lookup from an instance id to its PDID.
        /// </summary>
        public string GetPDIDFromPIID(string PIID)
        {
            return instanceManager.GetPDIDFromPIID(PIID);
        }

        /// <summary>
        /// Resolves an instance to the flow release it runs on: the first query reads PDID and
        /// Version from the active flow, the second finds WK_ID, account and year for that PDID and
        /// version.
        /// </summary>
        public static void ReadInstanceInfo(string mConnectionString, string PIID, ref string AccountID, ref string Year, ref string ModelID)
        {
            string pdid = "";
            int PistVersion = 0;
            string strSelect = "select PDID,Version from WF_ActiveFlow WITH (NOLOCK) Where PIID =@PIID ";
            SqlConnection inst_conn;


            inst_conn = new SqlConnection(mConnectionString);
            try
            {


                SqlCommand inst_comm = new SqlCommand(strSelect, inst_conn);
                // The PIID must be a GUID string; new Guid throws FormatException otherwise, which
                // reaches the general catch below and is only logged.
                inst_comm.Parameters.Add(new SqlParameter("@PIID", System.Data.SqlDbType.UniqueIdentifier));
                inst_comm.Parameters["@PIID"].Value = new Guid(PIID);

                inst_conn.Open();

                SqlDataReader myReader;
                myReader = inst_comm.ExecuteReader();

                // Only the first matching row is used; if none matches, pdid stays empty and
                // PistVersion stays 0.
                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        pdid = myReader["PDID"].ToString();
                        PistVersion = Convert.ToInt32(myReader["Version"]);

                    }
                }
                // The reader must be closed before the second command runs, because a
                // SqlConnection without multiple active result sets allows only one open reader.
                myReader.Close();

                string strnSelectPre = "select WK_ID,cAcc_Id,cYear from  ";
                string strWhere = " where PDID=@PDID And Version=@Version ";

                // The union over the current and history release tables finds the release whether
                // it is current or superseded; union removes duplicate rows, and only the first
                // remaining row is read.
                strSelect = strnSelectPre + " Table_WorkFlowRelease WITH (NOLOCK) " + strWhere + " union " + strnSelectPre + " Table_WorkFlowReleaseHistory WITH (NOLOCK) " + strWhere;



                inst_comm = new SqlCommand(strSelect, inst_conn);
                inst_comm.Parameters.Add(new SqlParameter("@PDID", System.Data.SqlDbType.UniqueIdentifier));
                // When the first query found no row, pdid is "" and new Guid throws here, so the
                // ref outputs keep the values the caller passed in.
                inst_comm.Parameters["@PDID"].Value = new Guid(pdid);
                inst_comm.Parameters.Add(new SqlParameter("@Version", System.Data.SqlDbType.Int));
                inst_comm.Parameters["@Version"].Value = PistVersion;


                SqlDataReader WF_Ver_Reader;
                WF_Ver_Reader = inst_comm.ExecuteReader();

                if (WF_Ver_Reader.HasRows)
                {
                    if (WF_Ver_Reader.Read())
                    {
                        ModelID = WF_Ver_Reader["WK_ID"].ToString();
                        AccountID = WF_Ver_Reader["cAcc_Id"].ToString();
                        Year = WF_Ver_Reader["cYear"].ToString();

                    }
                }
                WF_Ver_Reader.Close();
            }
            catch (SqlException exp)//FTE
            {
                FlowAdminException.LogException(exp);

                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            catch (Exception exp)//FTE
            {
                FlowAdminException.LogException(exp);
            }
            finally
            {
                // The connection is closed on every path, including failed opens and a failure in
                // the second query.
                inst_conn.Close();
            }
        }


        /// <summary>
        /// Reads the start time, start performer and flag code of one active instance into the ref
        /// arguments, which keep their incoming values when no row matches.
        /// </summary>
        public static void ReadInstanceInfo(string mConnectionString, string PIID, ref string StartTime, ref string StartPerformer, ref int iFlag)
        {

            string strSelect = "select StartTime,StartPerformer,FlagCode from WF_ActiveFlow WITH (NOLOCK) Where PIID =@PIID ";
            SqlConnection inst_conn;


            inst_conn = new SqlConnection(mConnectionString);
            try
            {


                SqlCommand inst_comm = new SqlCommand(strSelect, inst_conn);
                inst_comm.Parameters.Add(new SqlParameter("@PIID", System.Data.SqlDbType.UniqueIdentifier));
                inst_comm.Parameters["@PIID"].Value = new Guid(PIID);

                inst_conn.Open();

                SqlDataReader myReader;
                myReader = inst_comm.ExecuteReader();

                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        StartTime = myReader["StartTime"].ToString();
                        StartPerformer = myReader["StartPerformer"].ToString();
                        // A NULL FlagCode makes Convert.ToInt32 throw InvalidCastException after
                        // StartTime and StartPerformer have already been assigned; the general
                        // catch then shows the warning.
                        iFlag = Convert.ToInt32(myReader["FlagCode"]);
                    }
                }
                myReader.Close();

            }
            catch (SqlException exp)//FTE
            {
                FlowAdminException.LogException(exp);

                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            catch (Exception exp)//FTE
            {
                FlowAdminException.LogException(exp);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );

            }
            finally
            {
                inst_conn.Close();
            }
        }

        /// <summary>
        /// Reads the release version of a PDID from the current release table only; history rows
        /// are not searched, and 0 is returned when no row matches or any error occurs.
        /// </summary>
        public static int GetVersionFromPDID(string mConnectionString, string PDID)
        {

            int Version = 0;
            string strSelect = "select Version from Table_WorkFlowRelease WITH (NOLOCK) Where PDID =@PDID ";

            SqlConnection inst_conn;
            inst_conn = new SqlConnection(mConnectionString);

            try
            {

                SqlCommand inst_comm = new SqlCommand(strSelect, inst_conn);
                inst_comm.Parameters.Add(new SqlParameter("@PDID", System.Data.SqlDbType.UniqueIdentifier));
                inst_comm.Parameters["@PDID"].Value = new Guid(PDID);

                inst_conn.Open();

                SqlDataReader myReader;
                myReader = inst_comm.ExecuteReader();

                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        // The value goes through ToString before the conversion, so a NULL column
                        // becomes "" and throws FormatException, which is caught and leaves
                        // Version at 0.
                        Version = Convert.ToInt32(myReader["Version"].ToString());
                    }
                }
                myReader.Close();

            }
            catch (SqlException exp)//FTE
            {
                FlowAdminException.LogException(exp);

                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            catch (Exception exp)//FTE
            {
                FlowAdminException.LogException(exp);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            finally
            {
                inst_conn.Close();
            }
            return Version;
        }

        /// <summary>
        /// Checks that the given design version exists for the PDID in the current or history
        /// release table and returns it; for version "3" the result is 3 if found and 0 otherwise.
        /// </summary>
        public static int GetDesignVersionFromVersion(string mConnectionString, string PDID, string version)
        {
            int Version = 0;
            string strSelect = "select DesignVersion from Table_WorkFlowRelease WITH (NOLOCK) Where PDID =@PDID And DesignVersion=@Version ";
            // union all keeps duplicates, but because only the first row is read, a design version
            // present in both tables still yields the same single value.
            strSelect += " union all select  DesignVersion from Table_WorkFlowReleaseHistory  WITH (NOLOCK) Where PDID =@PDID And DesignVersion=@Version ";
            SqlConnection inst_conn;
            inst_conn = new SqlConnection(mConnectionString);

            try
            {

                SqlCommand inst_comm = new SqlCommand(strSelect, inst_conn);
                inst_comm.Parameters.Add(new SqlParameter("@PDID", System.Data.SqlDbType.UniqueIdentifier));
                inst_comm.Parameters["@PDID"].Value = new Guid(PDID);
                inst_comm.Parameters.Add(new SqlParameter("@Version", System.Data.SqlDbType.Int));
                // A non-numeric version throws FormatException before the connection opens and
                // ends in the warning path with 0 returned; a null version converts to 0 and looks
                // up design version 0.
                inst_comm.Parameters["@Version"].Value = Convert.ToInt32(version);

                inst_conn.Open();

                SqlDataReader myReader;
                myReader = inst_comm.ExecuteReader();

                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        Version = Convert.ToInt32(myReader["DesignVersion"].ToString());
                    }
                }
                myReader.Close();

            }
            catch (SqlException exp)//FTE
            {
                FlowAdminException.LogException(exp);

                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            catch (Exception exp)//FTE
            {
                FlowAdminException.LogException(exp);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            finally
            {
                inst_conn.Close();
            }
            return Version;
        }




        /// <summary>
        /// Reads the version an active instance runs on from WF_ActiveFlow; 0 is returned when the
        /// PIID is unknown, malformed or the query fails.
        /// </summary>
        public static int GetVersionFromPIID(string mConnectionString, string PIID)
        {

            int Version = 0;
            string strSelect = "select Version from WF_ActiveFlow   WITH (NOLOCK) Where PIID =@PIID ";

            SqlConnection inst_conn;
            inst_conn = new SqlConnection(mConnectionString);

            try
            {

                SqlCommand inst_comm = new SqlCommand(strSelect, inst_conn);
                inst_comm.Parameters.Add(new SqlParameter("@PIID", System.Data.SqlDbType.UniqueIdentifier));
                inst_comm.Parameters["@PIID"].Value = new Guid(PIID);

                inst_conn.Open();

                SqlDataReader myReader;
                myReader = inst_comm.ExecuteReader();

                if (myReader.HasRows)
                {
                    if (myReader.Read())
                    {
                        Version = Convert.ToInt32(myReader["Version"].ToString());
                    }
                }
                myReader.Close();

            }
            catch (SqlException exp)//FTE
            {
                FlowAdminException.LogException(exp);

                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            catch (Exception exp)//FTE
            {
                FlowAdminException.LogException(exp);
                MessageBox.Show(
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00011") + exp.GetType() + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00012") + "\n" + exp.Message + ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00013"),
                    ProcessResourceManager.GetString("U8.WF.Admin.flowinstance.00014"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                    );
            }
            finally
            {
                inst_conn.Close();
            }
            return Version;
        }

        /// <summary>
        /// Delegates to the engine manager; the name it returns becomes the third part of every
        /// instance tag.
        /// </summary>
        public string GetEngineServerName()
        {
            return this.engManager.GetDefaultEngineServerName();
        }

        /// <summary>
        /// Adds one node per account under root, each already holding its release kinds and then
        /// its release models.
        /// </summary>
        public static void InitAccount(string conString, TreeNode root)
        {
            UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent ca = new UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent();
            System.Data.OleDb.OleDbDataReader odr = ca.getAllAccount(conString);

            while (odr.Read())
            {
                TreeNode node = new TreeNode(odr["cAcc_Name"].ToString());
                // The tag must be set before the two calls below, because getAllKind and
                // getRelateReleaseModels read the node's Tag as a WFNode.
                node.Tag = new WFNode(odr["cAcc_ID"].ToString().Trim(), NODETYPE.ACCOUNT);
                string accid = (node.Tag as WFNode).NodeID;
                SetAllReleaseKind(accid, node);
                SetReleaseModel(accid, node);
                root.Nodes.Add(node);
            }

            odr.Close();
        }
        /// <summary>
        /// Recursively adds the release kinds under rootNode; each kind is filled with its own
        /// sub-kinds and models before it is attached.
        /// </summary>
        public static void SetAllReleaseKind(string accid, TreeNode rootNode)
        {
            UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent ca = new UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent();
            // Each recursion level creates its own agent and reader, so the parent's reader is
            // still open while the child levels are read.
            System.Data.OleDb.OleDbDataReader odr = ca.getAllKind(rootNode.Tag as WFNode);
            if (odr.HasRows)
            {
                while (odr.Read())
                {
                    TreeNode node = new TreeNode(odr["KindName"].ToString(), 5, 6);
                    // As in InitAccount, the tag is assigned before recursing because the next
                    // getAllKind call reads it.
                    node.Tag = new WFNode(odr["KindID"].ToString().Trim(), NODETYPE.PROCESSKIND);
                    SetAllReleaseKind(accid, node);
                    SetReleaseModel(accid, node);
                    rootNode.Nodes.Add(node);
                }
                // Both branches close the reader; the HasRows test only decides whether the read
                // loop runs.
                odr.Close();

            }
            else


                odr.Close();
        }
        /// <summary>
        /// Attaches the released models of the account that belong to the node's WFNode as leaves
        /// with icon 2.
        /// </summary>
        public static void SetReleaseModel(string accid, TreeNode root)
        {
            UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent ca = new UFIDA.U8.Workflow.Admin.Contraller.ProcessMgrAgent();
            System.Data.OleDb.OleDbDataReader odr = ca.getRelateReleaseModels(accid, root.Tag as WFNode);
            {
                while (odr.Read())
                {
                    TreeNode node = new TreeNode(odr["WorkflowName"].ToString(), 2, 2);
                    node.Tag = new WFNode(odr["WK_ID"].ToString().Trim(), NODETYPE.PROCESSINST);
                    root.Nodes.Add(node);
                }
                odr.Close();
            }
        }
        /// <summary>
        /// 根据流程相应的业务对象获取流程实例
        /// </summary>
        /// <param name="PDID"></param>
        /// <param name="Year"></param>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        internal static List<WFInstance> GetExistInstance(string mConnectionString, string PDID, string Year, string AccountID)
        {
            // Returns the active instances (FlagCode 0) of PDID, each with its business object,
            // voucher and class description in the current UI language; the result is an empty
            // list when nothing matches or the query fails.
            SqlConnection conn = new SqlConnection(mConnectionString);
            List<WFInstance> list = new List<WFInstance>();

            // An empty PDID returns the empty list before any query runs.
            if (PDID == string.Empty)
                return list;


            try
            {

                string langid = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                // The invariant culture reports an empty name, so it falls back to "zh-CN" to
                // still match the language tables.
                if (langid == "") langid = "zh-CN";


                SqlCommand cmd = conn.CreateCommand();
                // The inner select limits WF_ActiveFlow to the PDID and FlagCode 0, the joins add
                // the localized object and class names, and the scalar subquery takes one person
                // name from the instance's tasks with cTK_State 0.
                cmd.CommandText = "select B.cBizObjectName,B.cBizObjectId,A.PIID,"
                                               + "A.VoucherCode,A.VoucherType,A.VoucherId,A.cBizEventId,A.StartTime,D.cClassNameDesc, "
                                               + " (select top 1 cPsn_Name from Table_Task join hr_hi_person on cProcInstID=A.PIID and cPsn_Num=cUserID where cTK_State=0 ) as cUserId "
                                            + " from (select PIID,VoucherCode, VoucherType,VoucherId,cBizEventId,StartTime,cBizObjectId from WF_ActiveFlow where PDID = @pdid and FlagCode = 0) as A "
                                            + " join AuditBizObjects_Lang B on A.cBizObjectId = B.cBizObjectId and B.Lang_ID = @langid  "
                                            + "  join AuditBizObjects C on B.cBizObjectId=C.cBizObjectId join cClassName_Lang D on C.cClassName=D.cClassName and D.Lang_ID = @langid ";
                       cmd.Parameters.Add(new SqlParameter("@year", Year));
                       cmd.Parameters.Add(new SqlParameter("@accid", AccountID));
                       cmd.Parameters.Add(new SqlParameter("@pdid", PDID));
                       cmd.Parameters.Add(new SqlParameter("@langid", langid));

                conn.Open();

                // CloseConnection closes the connection with the reader; the finally block still
                // closes it if it remains open, for example after a failure.
                SqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    WFInstance wfInst = new WFInstance();
                    // The indexer returns DBNull.Value rather than null for NULL columns, and
                    // DBNull converts to an empty string, so NULL fields end up as "".
                    wfInst.Category = dr["cClassNameDesc"] != null ? dr["cClassNameDesc"].ToString() : string.Empty;
                    wfInst.VoucherType = dr["VoucherType"] != null ? dr["VoucherType"].ToString() : string.Empty;
                    wfInst.VoucherCode = dr["VoucherCode"] != null ? dr["VoucherCode"].ToString() : string.Empty;
                    wfInst.CTime = dr["StartTime"] != null ? dr["StartTime"].ToString() : string.Empty;
                    wfInst.OperId = dr["cUserId"] != null ? dr["cUserId"].ToString() : string.Empty;
                    wfInst.VoucherId = dr["VoucherId"] != null ? dr["VoucherId"].ToString() : string.Empty;
                    wfInst.BizObjectId = dr["cBizObjectId"] != null ? dr["cBizObjectId"].ToString() : string.Empty;
                    wfInst.BizEventId = dr["cBizEventId"] != null ? dr["cBizEventId"].ToString() : string.Empty;
                    wfInst.BizObjectName = dr["cBizObjectName"] != null ? dr["cBizObjectName"].ToString() : string.Empty;
                    wfInst.Piid = dr["PIID"] != null ? dr["PIID"].ToString() : string.Empty;
                    list.Add(wfInst);

                }


            }
            catch (Exception ex)
            {
                // Failures are only logged; instances read before the failure stay in the returned
                // list.
                FlowAdminException.LogException(ex);
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
            return list;

        }
        /// <summary>
        /// 查找审核状态配置
        /// </summary>
        /// <param name="vouchertype">单据类型</param>
        /// <returns>状态配置: dict['srcTable'], dict['stateID'], dict['srcID']]</returns>
        public static Dictionary<string, string> GetCfgFromAuditBizObjects(string mConnectionString, string vouchertype)
        {
            // An empty voucher type returns null, whereas an unmatched type returns an empty
            // dictionary, so callers must handle both.
            SqlConnection conn = new SqlConnection(mConnectionString);
            if (vouchertype == string.Empty)
                return null;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            try
            {


                SqlCommand cmd = conn.CreateCommand();
                // The voucher type selects one active flow row to get its business object id,
                // whose srcTable, stateID and srcID settings are then read from AuditBizObjects.
                cmd.CommandText =
                    "select srcTable,stateID,srcID "
                  + "FROM AuditBizObjects as A inner join (select top 1 cBizObjectId, VoucherType from wf_activeflow "
                  + "where VoucherType=@voucherType) as F on A.cBizObjectId=F.cBizObjectId ";

                cmd.Parameters.Add(new SqlParameter("@voucherType", System.Data.SqlDbType.NVarChar, 40));
                cmd.Parameters["@voucherType"].Value = vouchertype;

                conn.Open();

                SqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                // Only the first row is used; without a row the dictionary stays empty and lacks
                // all three keys.
                if (dr.Read())
                {
                    // NULL settings are stored as null values, so the keys exist but may hold
                    // null.
                    dict.Add("srcTable", dr["srcTable"] == System.DBNull.Value ? null : dr["srcTable"].ToString());
                    dict.Add("stateID", dr["stateID"] == System.DBNull.Value ? null : dr["stateID"].ToString());
                    dict.Add("srcID", dr["srcID"] == System.DBNull.Value ? null : dr["srcID"].ToString());
                }
            }
            catch (Exception ex)
            {
                FlowAdminException.LogException(ex);
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
            return dict;
        }
        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="cfg">该条单据审核状态配置</param>
        /// <param name="voucherId">单据文件头ID</param>
        internal static void UpdateVoucherState(Dictionary<string, string> cfg, string voucherId)
        {
            // Builds "update <srcTable> set <stateID> where CONVERT(NVARCHAR(300),<srcID>) =
            // '<voucherId>'" from the three configuration values.
            System.Text.StringBuilder sbsql = new System.Text.StringBuilder();
            sbsql.Append(" update ");
            // cfg must contain all three keys: the empty dictionary from an unmatched lookup
            // throws KeyNotFoundException, and a null dictionary throws NullReferenceException.
            sbsql.Append(cfg["srcTable"]);
            sbsql.Append(" set ");
            // The stateID value is placed right after set as it stands, so it must itself be a
            // complete assignment for the statement to parse.
            sbsql.Append(cfg["stateID"]);
            sbsql.Append(" where ");
            // The key column is converted to NVARCHAR(300) so that it can be compared with the
            // quoted text id, whatever its column type.
            sbsql.Append(string.Format("CONVERT(NVARCHAR(300),{0})", cfg["srcID"]));
            sbsql.Append(" = ");
            // Single quotes in the id are doubled, so A'1 becomes 'A''1'; a null id formats as ''
            // and matches rows whose key converts to an empty string.
            sbsql.Append(string.Format("'{0}'", voucherId == null ? null : voucherId.Replace("'", "''")));
            UFLTMService u = new UFLTMService();
            // With an open service connection the update joins that connection's current
            // transaction and is neither committed nor rolled back here.
            if (u.State == CONNECTIONSTATE.Open)
            {
                System.Data.SqlClient.SqlConnection m_sqlConn = u.RequestConnection();
                System.Data.SqlClient.SqlTransaction sqltrans = u.RequestTransaction();
                System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand();

                comm.Connection = m_sqlConn;
                comm.Transaction = sqltrans;
                comm.CommandType = System.Data.CommandType.Text;
                comm.CommandText = sbsql.ToString();
                comm.ExecuteNonQuery();
            }
            else if (u.State == CONNECTIONSTATE.Close)
            {
                // With a closed service connection the statement runs through the COM service
                // instead; in any other state nothing is executed.
                Interop.UFLTMService.clsServiceClass com = new Interop.UFLTMService.clsServiceClass();
                com.Execute(sbsql.ToString());
            }
        }
    }
}
