/*
 * Hosts the work area that shows one user control at a time and keeps a browser-like history of
 * shown controls in the list from Agency.GetUserControlList, with CurrentControl marking the
 * current position. Refresh(UserControl) appends a control and trims the history, while GoBack and
 * GoForward move through it by locating CurrentControl in the list. Each of these three ends by
 * enabling the windows-menu button only for instance detail views. Toolbar actions are dispatched
 * on the type of the current control. Model actions on a folder list first re-check that the
 * selected flow still exists and usually ask for confirmation, and instance actions forward to the
 * instance list or the detail view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using UFIDA.U8.Workflow.Admin.UI.Contraller;
using System.Collections;
using System.Diagnostics;
using log4net;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public class AdminWorkPlace : UserControl
    {
        public AdminWorkPlace()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Created by InitializeComponent, but the first Refresh(UserControl) takes it out of
        /// Controls, because that call clears the host.
        /// </summary>
        public ListView listView1;
        /// <summary>
        /// Null until the first Refresh(UserControl); the parameterless Refresh and the fallback
        /// branch of Reload call through it, so a control must have been shown before they run.
        /// </summary>
        public UserControl CurrentControl = null;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 清除已经显示的arraylist控件并，加载新的
        /// </summary>
        /// <param name="controlvalue"></param>
        public void Refresh(UserControl controlvalue)
        {
            // Clears the host before adding, so only one control is docked at a time.
            this.Controls.Clear();

            // History is trimmed before the append. With 6 entries, one is dropped and the new one
            // is added, leaving 6 again; with 5 or fewer, nothing is dropped. Calls through this
            // method therefore never grow the list past 6.
            if (Agency.GetUserControlList().Count > 5)
            {
                bool removed = false;
                //把FlowInstanceInfo控件优先移除
                foreach (UserControl uc in Agency.GetUserControlList())
                {
                    // The first instance detail control found is dropped in preference to the
                    // oldest entry; removing an item inside the foreach works only because the
                    // loop breaks right after.
                    if (uc is UFIDA.U8.Workflow.Admin.UI.FlowInstanceInfo)
                    {
                        Agency.GetUserControlList().Remove(uc);
                        removed = true;
                        break;
                    }
                }
                // With no detail control in the history, the oldest entry at index 0 is dropped
                // instead.
                if (!removed) Agency.GetUserControlList().RemoveAt(0);

            }
            // The new control always goes at the end, whatever position GoBack left CurrentControl
            // at, so entries after that position stay in the history.
            Agency.GetUserControlList().Add(controlvalue);
            controlvalue.Dock = DockStyle.Fill;

            CurrentControl = controlvalue;
            this.Controls.Add(controlvalue);
            SetWindowsMenuButton();
        }
        public override void Refresh()
        {
            base.Refresh();
            // Refreshes this host first, then the shown control.
            CurrentControl.Refresh();
        }
        /// <summary>
        /// 把当前控件移除使得它垃圾回收
        /// </summary>
        public void ControlDispose()
        {
            // Removes CurrentControl's entry from the history only when it is found above index 0.
            // CurrentControl itself keeps pointing at the control, and the host still displays it.
            ArrayList userControlsList = Agency.GetUserControlList();
            if (userControlsList != null && userControlsList.Count > 0)
            {
                for (int i = 0; i < userControlsList.Count; i++)
                {
                    UserControl uc = (UserControl)userControlsList[i];
                    if (uc.Equals(CurrentControl))
                    {
                        try
                        {
                            if (i > 0)
                            {
                                userControlsList.RemoveAt(i);
                            }
                        }
                        catch (Exception er)
                        {
                            Console.WriteLine(er.Message);
                            // If the removal throws, the message goes to the console and the loop
                            // goes on to later entries instead of stopping.
                            continue;
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 后退和前进这两个方法有很重要的区别,后退目前的控件总是对当前的引用,而且控件的数目也没有减少.
        /// 通过这么处理既避免了uc被垃圾回收,又不会一直占用内存.
        /// </summary>
        public void GoBack()
        {
            // Finds CurrentControl by Equals and shows the entry just before it. At index 0, or
            // when CurrentControl is not in the list, the display stays unchanged. No entry is
            // removed, so GoForward can return to the control being left.
            ArrayList userControlsList = Agency.GetUserControlList();
            #region 我的后退方案
            if (userControlsList != null && userControlsList.Count > 0)
            {
                for (int i = 0; i < userControlsList.Count; i++)
                {
                    UserControl uc = (UserControl)userControlsList[i];
                    if (uc.Equals(CurrentControl))
                    {
                        try
                        {
                            if (i > 0)
                            {
                                // Clearing first keeps the previous control from being stacked on
                                // top of the current one.
                                this.Controls.Clear();
                                UserControl ucBack = (UserControl)userControlsList[i - 1];
                                bool flag=ucBack.Disposing;
                                ucBack.Dock = DockStyle.Fill;
                                ucBack.Show();
                                CurrentControl = ucBack;
                                this.Controls.Add(ucBack);
                            }
                        }
                        catch (Exception er)
                        {
                            Console.WriteLine(er.Message);
                            // A failure while switching is written to the console, and the search
                            // goes on to later entries.
                            continue;
                        }
                        break;
                    }
                }
            }
            #endregion
            // Runs even when nothing moved, so the button state always matches CurrentControl.
            SetWindowsMenuButton();
        }
        public void GoForward()
        {
            // Mirrors GoBack by showing the entry after CurrentControl; at the last entry nothing
            // changes. Unlike GoBack, there is no exception handling around the switch.
            ArrayList userControlsList = Agency.GetUserControlList();
            #region 我的前进方案
            if (userControlsList != null && userControlsList.Count > 0)
            {
                for (int i = 0; i < userControlsList.Count; i++)
                {
                    UserControl uc = (UserControl)userControlsList[i];
                    if (uc.Equals(CurrentControl))
                    {
                        if (i < userControlsList.Count - 1)
                        {
                            //先清空否则后悔和前进会累加，致使界面是上上或下下的
                            this.Controls.Clear(); 
                            UserControl ucBack = (UserControl)userControlsList[i + 1];
                            ucBack.Dock = DockStyle.Fill;
                            ucBack.Show();
                            CurrentControl = ucBack;
                            this.Controls.Add(ucBack);
                        }
                        break;
                    }
                }
            }
            #endregion
            SetWindowsMenuButton();
        }

        /// <summary>
        /// The windows-menu button is enabled exactly when CurrentControl is a FlowInstanceInfo,
        /// and disabled for any other control or for null.
        /// </summary>
        public void SetWindowsMenuButton()
        {
            if (CurrentControl is FlowInstanceInfo)
            {
                Agency.SetWindowsMenuButtonEnable(true);
            }
            else
            {
                Agency.SetWindowsMenuButtonEnable(false);
            }
        }

        
        #region  与界面右侧有关的方法窗口的调用
        /// <summary>
        /// These two methods do nothing unless an instance detail view is shown.
        /// </summary>
        public void ShowInstanceVariable()
        {
            if (CurrentControl is FlowInstanceInfo)
            {
                FlowInstanceInfo ctr = (FlowInstanceInfo)CurrentControl;
                ctr.ShowDataGrid();
            }

        }
        public void ShowInstanceTime()
        {
            if (CurrentControl is FlowInstanceInfo)
            {
                FlowInstanceInfo ctr = (FlowInstanceInfo)CurrentControl;
                ctr.ShowListView();
            }

        }
        #endregion



        #region 模型相关方法

        /// <summary>
        /// Releases the selected model after a yes/no confirmation. If the folder list has a
        /// selected flow ID that GetFlowModelForBool reports as absent on the workflow connection,
        /// the user is told, then this host, the model tree and the work place are refreshed, and
        /// the method returns without asking. With an empty ID the check is skipped and the
        /// confirmation still appears.
        /// </summary>
        public void Effect()
        {
            try
            {
                if (CurrentControl is FlowFolderList)
                {


                    //返回搜索界面 
                    if (!string.IsNullOrEmpty((CurrentControl as FlowFolderList).SelectFlowID))
                    {
                        if (!UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), (CurrentControl as FlowFolderList).SelectFlowID))
                        {
                            MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
                            Refresh();
                            Agency.GetFlowModelTreeView().Refresh();
                            // Reload on the work place re-queries the current list so that the
                            // missing model disappears from it.
                            Agency.GetWorkPlace().Reload();
                            return;
                        }
                    }

                    string title = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00375");
                    string message = (peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.frmprocessrelease.00376"));
                    DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        FlowFolderList ctr = (FlowFolderList)CurrentControl;

                        ctr.ReleaseProcess();
                    }
                }

            }
            catch (Exception er)
            {
                // Logs the exception and then its inner exception as a separate entry; nothing is
                // rethrown, so a failed release shows only in the log.
                ConsoleLogHelper.LogError(er);
                ConsoleLogHelper.LogError(er.InnerException);
            }
        }
        /// <summary>
        /// Cancels publication of the selected model, using the same existence check as Effect
        /// followed by a yes/no prompt. Unlike Effect, exceptions here are not caught.
        /// </summary>
        public void NoEffect()
        {
            if (CurrentControl is FlowFolderList)
            {


                //返回搜索界面 
                if (!string.IsNullOrEmpty((CurrentControl as FlowFolderList).SelectFlowID))
                {
                    if (!UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), (CurrentControl as FlowFolderList).SelectFlowID))
                    {
                        MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
                        Refresh();
                        Agency.GetFlowModelTreeView().Refresh();
                        Agency.GetWorkPlace().Reload();
                        return;
                    }
                }

                if (MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00299"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00300"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    FlowFolderList ctr = (FlowFolderList)CurrentControl;
                    ctr.CancelPublish();

                }

            }

        }
        /// <summary>
        /// Same check-then-confirm sequence, ending in ReusePublish.
        /// </summary>
        public void Reuse()
        {
            if (CurrentControl is FlowFolderList)
            {


                //返回搜索界面 
                if (!string.IsNullOrEmpty((CurrentControl as FlowFolderList).SelectFlowID))
                {
                    if (!UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), (CurrentControl as FlowFolderList).SelectFlowID))
                    {
                        MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
                        Refresh();
                        Agency.GetFlowModelTreeView().Refresh();
                        Agency.GetWorkPlace().Reload();
                        return;
                    }
                }

                if (MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00295"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00296"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    FlowFolderList ctr = (FlowFolderList)CurrentControl;
                    ctr.ReusePublish();

                }
            }
        }
        /// <summary>
        /// Same existence check, but UseOldPublish runs without any confirmation prompt.
        /// </summary>
        public void UseOld()
        {
            if (CurrentControl is FlowFolderList)
            {


                //返回搜索界面 
                if (!string.IsNullOrEmpty((CurrentControl as FlowFolderList).SelectFlowID))
                {
                    if (!UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), (CurrentControl as FlowFolderList).SelectFlowID))
                    {
                        MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
                        Refresh();
                        Agency.GetFlowModelTreeView().Refresh();
                        Agency.GetWorkPlace().Reload();
                        return;
                    }
                }

                FlowFolderList ctr = (FlowFolderList)CurrentControl;
                ctr.UseOldPublish();

            }
        }
        /// <summary>
        /// On a folder list, this pauses the model's publication after the check and the
        /// confirmation. On an instance list, it hands off to HangUpInstance with no prompt here.
        /// The two type tests are separate ifs, so each view reaches only its own branch.
        /// </summary>
        public void Hangup()
        {
            if (CurrentControl is FlowFolderList)
            {
                #region 暂时挂
                //返回搜索界面 
                if (!string.IsNullOrEmpty((CurrentControl as FlowFolderList).SelectFlowID))
                {
                    if (!UFIDA.U8.Workflow.Admin.UI.Contraller.FlowModel.GetFlowModelForBool(LoginInfo.getWFConString(), (CurrentControl as FlowFolderList).SelectFlowID))
                    {
                        MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Designer.Process.All.01"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
                        Refresh();
                        Agency.GetFlowModelTreeView().Refresh();
                        Agency.GetWorkPlace().Reload();
                        return;
                    }
                }

                if (MessageBox.Show(peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00293"), peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.00294"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    FlowFolderList ctr = (FlowFolderList)CurrentControl;
                    ctr.PausePublish();
                }
                #endregion
            }

            //挂起操作实例
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.HangUpInstance();
            }
            
        }

        #endregion


        #region 实例相关方法

        //删除实例
        public void Delete()
        {
            // Only an instance list handles delete; any other view ignores it.
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.DeleteInstance();
            }
        }

        //继续实例
        public void Run()
        {
            // Continue means different things per view. A folder list reuses the publication with
            // no existence check or prompt, while an instance list continues its selected
            // instance.
            if (CurrentControl is FlowFolderList)
            {
                FlowFolderList ctr = (FlowFolderList)CurrentControl;
                ctr.ReusePublish();
            }
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.ContinueInstance();
            }
        }

        //更新实例-Refresh直接调用的代码
        public void UpdateInstance()
        {
            // Forwarded to whichever of the instance list or detail view is current; other views
            // ignore it.
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.UpdateInstance();
            }
            if (CurrentControl is FlowInstanceInfo)
            {
                FlowInstanceInfo ctr = (FlowInstanceInfo)CurrentControl;
                ctr.UpdateInstance();
            }

        }

        #endregion


        #region 统一处理日志

        public void InstanceLog()
        {
            // Log viewing is forwarded the same way, to the instance list or the detail view.
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.ViewInstanceLog();
            }
            if (CurrentControl is FlowInstanceInfo)
            {
                FlowInstanceInfo ctr = (FlowInstanceInfo)CurrentControl;
                ctr.ViewInstanceLog();
            }
        }
        #endregion

        #region 刷新界面

        /// <summary>
        /// When the current control is one of the three list types, only that list is refreshed;
        /// the checks are else-ifs, so the first matching type wins.
        /// </summary>
        public void Reload()
        {

            if (CurrentControl is FlowFolderList)
            {
                FlowFolderList ctr = (FlowFolderList)CurrentControl;
                ctr.Refresh();
            }
            else if (CurrentControl is AuditLogList)
            {
                AuditLogList ctr = (AuditLogList)CurrentControl;
                ctr.Refresh();
            }
            else if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.Refresh();
            }
            //如果控件不符合，初始化时候有用
            else
            {
                // Both tree views are refreshed before the current control, and that last call
                // needs CurrentControl to be non-null.
                Agency.GetFlowModelTreeView().Refresh();
                Agency.GetFlowInstanceTreeView().Refresh();
                CurrentControl.Refresh();
            }
        }

        #endregion

        public void Open()
        {
            // Opening is forwarded to an instance list or a folder list; other views ignore it.
            if (CurrentControl is FlowInstanceList)
            {
                FlowInstanceList ctr = (FlowInstanceList)CurrentControl;
                ctr.Open();
            }
            if (CurrentControl is FlowFolderList)
            {
                FlowFolderList ctr = (FlowFolderList)CurrentControl;
                ctr.Open();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Deletes a model after confirmation. The model key comes from the model tree's selected
        /// node, not from the folder list's own selection.
        /// </summary>
        public void DelModel()
        {
            try
            {
                if (CurrentControl is FlowFolderList)
                {

                    string title = peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.confirmDeleteOrNot");
                    string message = (peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.flowfolderlist.ConfirmDelete"));
                    DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        FlowFolderList ctr = (FlowFolderList)CurrentControl;
                        TreeNode node = Agency.GetFlowModelTreeView().getSeletedTreeNode();
                        if (node != null)
                        {
                            // The tag is split on '.', and the third segment is the key: a tag
                            // "a.b.c" gives "c". With no selected node, or fewer than three
                            // segments, nothing is deleted.
                            string[] tagValues = node.Tag.ToString().Split('.');
                            if (tagValues.Length > 2)
                            {
                                ctr.DelModel(tagValues[2]);
                            }
                        }
                    }
                }
            }
            catch (Exception er)
            {
                ConsoleLogHelper.LogError(er);
                ConsoleLogHelper.LogError(er.InnerException);
            }
        }

        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(536, 456);
            this.listView1.TabIndex = 0;
            // 
            // AdminWorkPlace
            // 
            this.Controls.Add(this.listView1);
            this.Name = "AdminWorkPlace";
            this.Size = new System.Drawing.Size(536, 456);
            this.ResumeLayout(false);
        }
    }

}
