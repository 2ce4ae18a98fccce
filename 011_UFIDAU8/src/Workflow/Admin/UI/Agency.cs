/*
 * Holds one process-wide Agency bound to the main AdminMain form and lets other UI code reach that
 * form's panes, tree views, settings and toolbars through static calls. CreateAgency must run
 * before the static getters that dereference the stored instance. Dispose clears that instance, so
 * the next CreateAgency binds whatever form it is given. The same file gathers small helpers: a
 * bitmap cache filled from embedded resources, the entry point the designer calls to open
 * administration after logging in, and classes of string and integer constants used as tool keys,
 * tree node types, statuses and image indices.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using UFIDA.U8.Workflow.Admin.UI;
using Infragistics.Win.UltraWinDock;
using Win = System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public class Agency
	{
        /// <summary>
        /// The single instance, null before CreateAgency and after Dispose. GetWorkPlace,
        /// GetAdminSetting, the two tree view getters, CallDesigner and GetUserControlList
        /// dereference it unchecked, so they throw NullReferenceException while it is null.
        /// ToolBarVisible skips its work instead.
        /// </summary>
        private static Agency _agency;
        private AdminMain _Form = null;
        /// <summary>
        /// Created empty with the instance. This class never adds to it; it only hands out the
        /// reference, so any change comes from code holding that reference.
        /// </summary>
        private ArrayList UserControlList = null;
        /// <summary>
        /// Private, so instances come only from CreateAgency.
        /// </summary>
        private Agency(AdminMain form)
		{
            _Form = form;
            UserControlList = new ArrayList();
		}

        /// <summary>
        /// Drops the reference only: the form is neither closed nor disposed, and the user control
        /// list is lost with the instance.
        /// </summary>
        public static void Dispose()
        {
			if(_agency != null)
				_agency = null;
        }

        /// <summary>
        /// Creates the instance on the first call only. Later calls return the existing one and
        /// ignore the form passed in, even if it differs, until Dispose resets it. No locking
        /// guards the null check.
        /// </summary>
        public static Agency CreateAgency(AdminMain form)
        {

            if (object.Equals(_agency , null))
                _agency = new Agency(form);
            return _agency;
        }

        public static Agency GetAgency()
		{
			return _agency;
		}

        /// <summary>
        /// These static forwarders all go to the form held by the stored instance and return
        /// whatever it gives back.
        /// </summary>
        public static AdminWorkPlace GetWorkPlace()
        {
            return _agency._Form.getAdminWorkPlace();
        }

        public static AdminSetting GetAdminSetting()
        {
            return _agency._Form.GetAdminSetting();
        }

        public static FlowInstanceTreeView GetFlowInstanceTreeView()
        {
            return _agency._Form.GetFlowInstanceTreeView();
        }

        public static FlowModelTreeView GetFlowModelTreeView()
        {
            return _agency._Form.GetFlowModelTreeView();
        }

        public static void CallDesigner()
        {
            _agency._Form.CallDesigner();
        }

        public static System.Collections.ArrayList GetUserControlList()
        {
            return _agency.UserControlList;
        }

        /// <summary>
        /// Acts on three view types; any other value, WorkPlace included, matches no case and does
        /// nothing.
        /// </summary>
        public void ShowWindow(ViewType _Type)
        {
            switch (_Type)
            {
                case ViewType.TreeView:
                    // The tree pane follows the toolbar state button: checked opens the pane
                    // holding adminLeft, unchecked closes it if it is open.
                    if (_Form.treeViewStateButtonTool.Checked)
                    {
                        _Form.ultraDockManager1.PaneFromControl(_Form.adminLeft).Closed = false;
                        
                    }
                    else
                    {
                        if(!_Form.ultraDockManager1.PaneFromControl(_Form.adminLeft).Closed)
                        {
                            _Form.ultraDockManager1.PaneFromControl(_Form.adminLeft).Closed = true;
                        }
                          
                        
                    }
                    break;
                // These two go through the static GetWorkPlace, and so through the stored instance
                // rather than this object's own form.
                case ViewType.InstanceVariable:
                    GetWorkPlace().ShowInstanceVariable();
                    break;
                case ViewType.InstanceTime:
                    GetWorkPlace().ShowInstanceTime();
                    break;

            }
        }

        #region GetServerTime
        /// <summary>
        /// Combines the login operating date with the database server's current time of day. For
        /// example, if the server reports 14:30:05, the result is the operating date plus 14:30:05,
        /// added to whatever time the parsed date already carries.
        /// </summary>
        public DateTime GetDBServerDateTime()
        {
            // DateTime.Parse sits outside the try, so an unparseable operating date throws to the
            // caller.
            DateTime result = DateTime.Parse(LoginInfo.Instance().UserData.operDate);
            UFIDA.U8.Workflow.Admin.UI.persistent.XMLPersistent p = new persistent.XMLPersistent();
            try
            {
                result += p.GetDBServerDateTime().TimeOfDay;
            }
            catch (Exception e)
            {
                // A failed server query only reaches debug output; the caller then gets the
                // operating date with no server time added.
                System.Diagnostics.Debug.WriteLine(e.Message.ToString());
            }
            
            return result;
        }

        /// <summary>
        /// Local machine clock, unlike GetDBServerDateTime, which uses the operating date and the
        /// server time.
        /// </summary>
        public DateTime GetNowDateTime()
        {
            return System.DateTime.Now;
        }
        #endregion GetServerTime        
        /// <summary>
        /// 帮助系统
        /// </summary>
        /// <param name="PageID">帮助页面标识</param>
        public static void ShowHelp(string PageID)
        {
        }

        /// <summary>
        /// 设置窗口菜单显示启用状态
        /// </summary>
        /// <param name="type"></param>
        public static void SetWindowsMenuButtonEnable(bool type)
        {
            // Uses the stored instance without a null check, unlike ToolBarVisible.
            GetAgency()._Form.SetWindowsMenuButtonEnable(type);
        }

        /// <summary>
        /// Maps a DockViewType value to a toolbar tab key. The literals equal
        /// ButtonKeyList.tabFlowView, tabSetting and tabFlowInstanceView. FlowModelView and any
        /// other value change nothing.
        /// </summary>
        public static void ShowToolBar(int _Type)
        {
            switch (_Type)
            {
                case DockViewType .FlowView :
                    GetAgency()._Form.ShowToolBar("tabFlowControl");
                    break;
                case DockViewType .Setting:
                    GetAgency()._Form.ShowToolBar("tabSetting");
                    break;
                case DockViewType .FlowInstanceView:
                    GetAgency()._Form.ShowToolBar("tabFlowInstanceControl");
                    break;
            }
        }

        public static void ToolBarVisible(int _Type)
        {
            // Before CreateAgency or after Dispose, the call is skipped instead of throwing.
            if (GetAgency() != null && GetAgency()._Form != null)
                GetAgency()._Form.ToolBarVisible(_Type);
        }
        /// <summary>
        /// Returns the left tree control or the work place control; any other view type yields
        /// null.
        /// </summary>
        public Control GetWindow(ViewType _Type)
        {
            switch (_Type)
            {
                case ViewType.TreeView:
                    return _Form.adminLeft;
                case ViewType.WorkPlace:
                    return _Form.adminWorkPlace;
            }
            return null;

        }
    }

    /// <summary>
    /// Only declares a parameterless void delegate type; the class has no other members.
    /// </summary>
    public class LayoutFactory
    {
        public delegate void RunableDelegate();   
    }

    /// <summary>
    /// Caches bitmaps loaded from the executing assembly's embedded resources, keyed by resource
    /// name, for the life of the process.
    /// </summary>
    public class BitmapContainer
    {
        /// <summary>
        /// Static table shared by all callers. Entries are never removed, and no locking guards
        /// reads or writes.
        /// </summary>
        static Hashtable _ImageList = new Hashtable();
        /// <summary>
        /// A cached name is returned straight from the table. Otherwise the manifest resource is
        /// read; a missing resource or a stream that is not an image raises an exception in the
        /// try, so the method returns null without caching, and the next call tries again.
        /// </summary>
        private static System.Drawing.Bitmap GetImage(string ImageName)
        {
            if (_ImageList.Contains(ImageName))
                return (System.Drawing.Bitmap)_ImageList[ImageName];

            System.Drawing.Bitmap _image = null;
            try
            {
                System.IO.Stream st = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ImageName);
                // The as cast yields null for an image that is not a Bitmap, and that null is
                // cached like any other result.
                _image = System.Drawing.Image.FromStream(st) as System.Drawing.Bitmap;
                st.Close();
                st = null;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                return null;
            }

            // Reached only after a load without exception, so names that failed never enter the
            // table.
            _ImageList.Add(ImageName, _image);

            return _image;
        }

        /// <summary>
        /// An empty path returns null without a lookup; any other string is treated as a resource
        /// name.
        /// </summary>
        public static System.Drawing.Bitmap GetBitmap(string ImagePath)
        {
            if (ImagePath != "")
            {
                return BitmapContainer.GetImage(ImagePath);
            }
            return null;
        }
    }
    /// <summary>
    /// Entry point the designer uses to open the administration window with its own login object.
    /// </summary>
    public class DesignerCaller : UFIDA.U8.Workflow.Designtime.Process.WorkflowAppCall.IAdminDesignerCall
    {
        /// <summary>
        /// LoginObject is cast to the login type first, so an object of another type throws
        /// InvalidCastException to the caller. A failed login returns silently; the error text and
        /// Resume flag filled by Login are not used.
        /// </summary>
        public void CallAdmin(object LoginObject)
        {
            string ErrorResult = "";
            bool Resume = false;
            
            LoginObjectSG loginMgr = LoginObjectSG.GetLoginObjectSG();
            bool ret = loginMgr.Login((SelsaRo.U8.Framework.Login.UI.clsLogin)LoginObject, ref ErrorResult, ref Resume);
            if (!ret)
                return;

            try
            {
                // Only failures from starting the application are caught; they are shown in a
                // message box, not rethrown.
                AdminMain.RunApplication(false);
            }
            catch (Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message);
            }

        }
    }

    /// <summary>
    /// 按钮键列表
    /// </summary>
    public class ButtonKeyList
    {
        /// <summary>
        /// Keys for menu items, buttons and toolbar tabs. Most values equal their constant's name,
        /// but tabFlowView, tabFlowInstanceView and mnuHide do not, so refer to the constant rather
        /// than guessing the string.
        /// </summary>
        public const string mnuMenu = "mnuMenu";
        //文件菜单

        public const string munPopupMenuFile = "munPopupMenuFile";
        public const string mnuFileOption = "mnuFileOption";
        public const string munFileExit = "munFileExit";

        //执行菜单
        public const string mnuAction = "mnuAction";
        public const string mnuCheck = "mnuCheck";

        //窗口菜单 
        public const string mnuWindow = "mnuWindow";
        

        //帮助菜单
        public const string mnuHelp = "mnuHelp";

        //树视图
        public const string mnuTreeView = "mnuTreeView";
        public const string btnInstanceVar = "btnInstanceVar";
        public const string btnInstanceTime = "btnInstanceTime";

        public const string mnuAbout = "mnuAbout";
        public const string mnuHelpDoc = "mnuHelpDoc";
        
        public const string btlGoBack = "btlGoBack";
        public const string btlGoForward = "btlGoForward";

        public const string btnEffect = "btnEffect";
        public const string btnNoEffect = "btnNoEffect";
        public const string btnUseOld = "btnUseOld";

        //单据
        public const string btnView = "btnView";
        public const string btnDelete= "btnDelete";

        public const string btnDelModel = "btnDelModel";
        public const string btnHangup = "btnHangup";

        public const string btnRun = "btnRun";

        public const string btnExit = "btnExit";

        public const string btnReload = "btnReload";

        public const string btnModeReuse = "btnModeReuse";

        public const string btnUpdateInstance = "btnUpdateInstance";
        public const string btnInstanceLog = "btnInstanceLog";
        
        //设计
        public const string btnCallDesigner = "btnCallDesigner";

        /// <summary>
        /// ShowToolBar passes these three tab values as literals, so a changed value here must be
        /// changed there as well.
        /// </summary>
        public const string tabSetting = "tabSetting";
        public const string tabFlowView = "tabFlowControl";
        public const string tabFlowInstanceView = "tabFlowInstanceControl";

        //引擎
        public const string btnEngineReg = "btnEngineReg";
        public const string btnEngineRegCancle = "btnEngineRegCancle";
        public const string btnRegMom = "btnRegMom";
        public const string btnCheck = "btnCheck";
        public const string btnStart = "btnStart";
        public const string btnStop = "btnStop";
        public const string btnSeeView = "btnSeeView";
        public const string btnDel = "btnDel";
        public const string btnRefresh = "btnRefresh";
        public const string btnArchive = "btnArchive";
        public const string btnExport = "btnExport";
        public const string btnPreview = "btnPreview";
        public const string btnPrint = "btnPrint";
        public const string btnClose = "btnClose";

        public const string mnuUpgrade = "mnuUpgrade";
        //审核自定义工作流工作项Key值
        public const string mnuAuditActionSetting = "mnuAuditActionSetting";
        //数据整理功能KEY值
        public const string mnuDataCompress = "mnuDataCompress";

        public const string mnuHide = "StateButtonHide";

        public const string btnDelLog = "btnDelLog";
        public const string btnReTaskSend = "btnReTaskSend";
        public const string btnInternet = "btnInternet";
        public const string btnIntranet = "btnIntranet";
    }

    /// <summary>
    /// Integer codes that ShowToolBar switches on and ToolBarVisible passes on to the form.
    /// </summary>
    public class DockViewType
    {
        public const int Setting = 0;
        public const int FlowView = 1;
        public const int FlowModelView = 2;
        public const int FlowInstanceView = 3;
    }

	public class ButtonAction
	{
        public const string Back = "Back";
        public const string Next = "Next";
        public const string Frist = "Frist";
        public const string Jump = "Jump";
        public const string End = "End";
	}

    /// <summary>
    /// Codes fall into ranges: 0 to 7 for engine groups, engines, logs and MomServer; 10 to 17 for
    /// flow models; 20 and up for instances, folder lists and the audit log. EngineGroupCancel is 7
    /// although it is listed second.
    /// </summary>
    public class TreeViewNodeType
    {
        public const int EngineGroup = 0; 
        public const int EngineGroupCancel = 7;
		public const int Engine = 1;
		public const int ActiveLog = 2;
		public const int HistoryLog = 3;
        public const int HistoryLogArchive = 4;
        public const int MomServer = 5;
        public const int EngineStop = 6;
        public const int FlowModel = 10;
        public const int FlowModelReleased = 11;
        public const int FlowModelReleasedCurrent = 12;
        public const int FlowModelReleasedHistory = 13;
        public const int FlowModelReleasedPause = 14;
        public const int FlowModelUnrelease = 15;
        public const int TreeViewFlowModelReleased = 16;
        public const int TreeViewFlowModelUnrelease = 17;
        public const int FlowInstance = 20;
        public const int FlowInstancePaused = 21;
        public const int FlowInstanceStoped = 22;
        //流程清单已删除节点和未删除节点
        public const int FlowFolderListDel = 23;
        public const int FlowFolderListNotDel = 24;
        public const int AuditLog = 25;
    }

    public class FlowModelType
    {
        public const int Unrelease = 0;
        public const int Released = 1;
        public const int FlowInstance = 2;
    }

    /// <summary>
    /// FlowModelStatus and FlowInstanceStatus both define Stop and Pause, but with different
    /// numbers (Stop is 3 here and 1 for instances), so compare codes only within one class.
    /// </summary>
    public class FlowModelStatus
    {

        public const int Use = 0;
        public const int Pause = 1;
        public const int Cancle = 2;
        public const int Stop = 3;

    }

    public class FlowInstanceStatus
    {
        public const int Running = 0;
        public const int Stop = 1;
        public const int Finish = 2;
        public const int Pause = 3;
        public const int Delete = 4;
    }

    public class FlowInstanceImplementStatus
    {
        public const int Running = 0;
        public const int Waiting = 1;
        public const int Finish = 2;
    }

    /// <summary>
    /// Log type codes; no constant has the value 3.
    /// </summary>
    public class EngineLogType
    {
        public const int Living = 0;
        public const int History = 1;
        public const int audtList = 2;
        public const int mailsuccess = 4;
        public const int mailfailed = 5;
        public const int usernofound = 6;
    }

    public class EngineLogAction
    {
        public const int Show = 0;
        public const int Clear = 1;
        public const int KeepInArchive = 2;
    }

    /// <summary>
    /// Values are not in declaration order, and AuditLog equals TreeViewNodeType.AuditLog (25).
    /// </summary>
    public class ImageKeyList
    {
        public const int Log = 5;
        
        public const int LogHistory = 17;

        public const int MomServer = 22;

        public const int EngineGroup = 3;

        public const int Sys = 15;

        public const int Engine = 2;

        public const int EngineStop = 4;

        public const int Flow = 1;

        public const int Bill = 11;

        public const int Year = 12;

        public const int FlowUsed = 7;

        public const int FlowNew = 6;

        public const int FlowInstnce = 14;

        public const int FolderOpen = 18;
        public const int FolderClose = 19;

        public const int FlowList = 20;
        //审计日志节点图片索引
        public const int AuditLog = 25;
    }

}
