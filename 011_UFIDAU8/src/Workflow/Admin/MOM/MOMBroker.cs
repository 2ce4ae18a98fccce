/*
 * Registers a workflow engine in a message integration platform's catalog and removes it again,
 * through the SelsaRo MOM catalog API, against the database that the workflow connection string
 * reaches. Registration builds a chain of catalog entries in a fixed order: entity tag,
 * application type, message type, then a static and a dynamic application tag. Each step needs the
 * ID returned by the step before it. Write-off removes the two application tags and the message
 * type by their codes. The broker keeps only the platform name given at construction plus fixed
 * codes, so registration and write-off address the same catalog entries.
 */
using System;
using System.Text;

using SelsaRo.AIF.MOM.MOMIntegrationPortal;
using SelsaRo.AIF.MOM.MOMIntegrationPortal.API;
using SelsaRo.AIF.MOM.MOMProtocol;
using System.Data.SqlClient;
using System.Data;
using UFIDA.U8.Workflow.Common;
using ProcessResourceManager = peldavik.U8.SendMail.ProcessResourceManager;

namespace UFIDA.U8.WorkFlow.Admin.MOM
{
    /// <summary>
    /// 表示消息交互平台的操作对象
    /// </summary>
    public class MOMBroker
    {
        /// <summary>
        /// 检查消息交互平台是否正常
        /// </summary>
        /// <returns></returns>
        public ResultInfo Check()
        {
            ResultInfo result = new ResultInfo();
            result.Result = true;
            return result;
        }

        private string mOldEngineName = "";
        /// <summary>
        /// 取原工作流引擎名
        /// </summary>
        public string EngineName
        {
            get { return mOldEngineName; }
        }

        /// <summary>
        /// Platform name set at construction; registration passes it only to the
        /// ServiceEndpointConfiguration objects, while write-off uses it to decide whether to do
        /// anything at all.
        /// </summary>
        private string mMOMName = "";
        /// <summary>
        /// These codes, together with the two app tag codes below, are the keys both registration
        /// and write-off use, so changing one after entries exist makes write-off look for entries
        /// under the new code.
        /// </summary>
        private string sEntityTagCode = "U8ERP_V8.70";
        private string sEntityTagName = "U8ERP";

        private string sAppTypeCode = "WF";
        /// <summary>
        /// Instance field initializers run on every construction, so these display names are
        /// fetched from the resource manager each time a broker is created.
        /// </summary>
        private string sAppTypeName = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminsetting.00156"); //"工作流";

        private string sMsgTypeCode = "E_BaseMessage";
        private string sMsgTypeName = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00029"); //"工作流消息";

        /// <summary>
        /// The static tag is bound to the WFAppReceive endpoint and the dynamic tag to
        /// WFDynamicReceive on the same engine host.
        /// </summary>
        private string sAppTagStatic = "WorkFlowEngine";
        private string sAppTagDynamic = "WorkFlowEngine_Dynamic";

        /// <summary>
        /// 构造函数
        /// </summary>
        public MOMBroker(string MOMName)
        {
            mMOMName = MOMName;
        }

        /// <summary>
        /// Returns the workflow connection string unchanged, so the MOM catalog is reached through
        /// the workflow database connection.
        /// </summary>
        private string GetMOMConnString(string wfConnectionString)
        {
            return wfConnectionString;
        }

        /// <summary>
        /// 根据指定的工作流数据库连接，完成工作流引擎在数据交互平台上的注册
        /// </summary>
        /// <param name="WFConString"></param>
        /// <param name="EngineServerName">工作流引擎服务器名</param>
        private ResultInfo InitWorkFlowEnrionment(string WFConString, string EngineServerName)
        {
            // The result starts as a success; each failing step overwrites Result and Message and
            // returns at once, so no later catalog step runs after a failure.
            ResultInfo result = new ResultInfo();
            result.Result = true;
            // Only empty or all-whitespace names are rejected here; a null EngineServerName throws
            // NullReferenceException from Trim before any registration.
            if (EngineServerName.Trim() == "")
            {
                result.Result = false;
                result.Message = "EngineServerName is null!";
                return result;
            }

            // 建立一个数据交互平台对象
            string sMOMConString = GetMOMConnString(WFConString);
            // One catalog object carries the connection for every registration call below.
            IntegrationCatalogDefinition oCatalogDef = new IntegrationCatalogDefinition(".");
            oCatalogDef.MOMDBConStr = sMOMConString;

            // 1)注册实体标识数据（U8单位标识）
            string sErrorString = "";
            // An ID above zero counts as success and is passed on, so the application type is
            // created under this entity tag; sErrorString is an out argument, so every call
            // overwrites it with that call's text.
            int iEntityTagID = oCatalogDef.RegisterEntityTag(sEntityTagCode, sEntityTagName, null, out sErrorString);
            if (iEntityTagID > 0)
            {
                // 2)注册应用类型（供销单据标识）
                int iAppTypeID = oCatalogDef.RegisterApplictionType(sAppTypeCode, sAppTypeName, null, iEntityTagID, out sErrorString);
                // Failures of the entity tag, application type or message type steps report a
                // localized message, not the platform's sErrorString.
                if (iAppTypeID > 0)
                {
                    // 3)注册消息类型（供销单据单据型）
                    string sContainerURL = "";
                    string sContainerNote = "";
                    // The message type is registered under iAppTypeID with an empty container URL.
                    int iMsgTypeID = oCatalogDef.RegisterMessageType(sMsgTypeCode, sMsgTypeName, sContainerURL, null, iAppTypeID, null, out sErrorString);
                    if (iMsgTypeID > 0)
                    {
                        #region 4)注册应用标识（WorkFlowEngine）

                        ServiceEndpointConfiguration oBaseInfo = new ServiceEndpointConfiguration(mMOMName);
                        // Each app tag gets its own Remoting protocol configuration; parameters
                        // are added by name, and the last three are passed with "credential" as an
                        // extra argument.
                        ProtocolConfiguration oAddressInfo = new ProtocolConfiguration("Remoting");

                        // 是否序列化
                        SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("BLOB");
                        currItem.Value = "false";
                        currItem.Description = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00030"); //"是否序列化";
                        oAddressInfo.AddProtocolParameter(currItem);

                        // URL
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("URL");
                        currItem.Display = true;
                        currItem.Value = "tcp://" + EngineServerName + ":5130/WFAppReceive";
                        currItem.Description = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00031"); // "远程对象的URL地址";
                        oAddressInfo.AddProtocolParameter(currItem);

                        // 注册工作流引擎应用
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("proxyname");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("proxyport");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("timeout");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("domain");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("username");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("password");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");

                        // Binds the static tag to the application type and to the single message
                        // type; a negative ID ends the method with the platform's error text.
                        int iAppTagStaticID = oCatalogDef.RegisterAppTag(sAppTagStatic, ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00032"), oAddressInfo, null, iAppTypeID, new int[] { iMsgTypeID }, out sErrorString); //"静态工作流程引擎",

                        // 如果不注册应用，则发SOAP消息的时候出错
                        if (iAppTagStaticID < 0)
                        {
                            result.Result = false;
                            result.Message = sErrorString;
                            return result;
                        }
                        #endregion

                        #region 注册动态引擎通讯

                        // A new ProtocolConfiguration is built, so the dynamic tag shares no
                        // parameter objects with the static one; only the URL path differs.
                        oBaseInfo = new ServiceEndpointConfiguration(mMOMName);
                        oAddressInfo = new ProtocolConfiguration("Remoting");

                        // 是否序列化
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("BLOB");
                        currItem.Value = "false";
                        currItem.Description = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00030"); //"是否序列化";
                        oAddressInfo.AddProtocolParameter(currItem);

                        // URL
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("URL");
                        currItem.Display = true;
                        currItem.Value = "tcp://" + EngineServerName + ":5130/WFDynamicReceive";
                        currItem.Description = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00031"); //"远程对象的URL地址";
                        oAddressInfo.AddProtocolParameter(currItem);

                        // 注册工作流引擎应用
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("proxyname");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("proxyport");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("timeout");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem);
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("domain");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("username");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");
                        currItem = new SelsaRo.AIF.MOM.MOMProtocol.ProtocolParameter("password");
                        currItem.Display = true;
                        currItem.Value = "";
                        currItem.Description = "";
                        oAddressInfo.AddProtocolParameter(currItem, "credential");

                        // The dynamic tag's ID is stored in iAppTagStaticID. If this call fails,
                        // the method returns failure while the static tag is already in the
                        // catalog.
                        iAppTagStaticID = oCatalogDef.RegisterAppTag(sAppTagDynamic, ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00035"), oAddressInfo, null, iAppTypeID, new int[] { iMsgTypeID }, out sErrorString); //"动态工作流程引擎",

                        // 如果不注册应用，则发SOAP消息的时候出错
                        if (iAppTagStaticID < 0)
                        {
                            result.Result = false;
                            result.Message = sErrorString;
                            return result;
                        }

                        #endregion
                    }
                    else
                    {
                        result.Result = false;
                        result.Message = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00036"); //注册消息类型出错";
                        return result;
                    }
                }
                else
                {
                    result.Result = false;
                    result.Message = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00037"); //"注册应用类型出错";
                    return result;
                }
            }
            else
            {
                result.Result = false;
                result.Message = ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.AdminBO.mombroker.00038"); //注册实体标识出错";
                return result;
            }

            // Reached only when no step reported failure.
            return result;
        }

        /// <summary>
        /// 根据指定的工作流数据库连接，完成工作流引擎在数据交互平台上的注册
        /// </summary>
        /// <param name="WFConString"></param>
        /// <param name="EngineName"></param>
        public ResultInfo RegWorkflowInfoInMOM(string WFConString, string EngineName)
        {
            // The EngineName argument becomes the host part of both tcp URLs, not a display name.
            return InitWorkFlowEnrionment(WFConString, EngineName);
        }

        /// <summary>
        /// 在数据交互平台上注销工作流引擎，表示工作流引擎被指定的MOM Server注册成功，现将其注销
        ///  <param name="WFConString"></param>
        /// </summary>
        public ResultInfo WriteoffWorkflowInfo(string WFConString)
        {
            ResultInfo result = new ResultInfo();
            result.Result = true;
            string sErrorString = "";
            // 首选判断是否选择了MOM
            if (this.mMOMName == "")
            {
                return result;
            }

            // 建立一个数据交互平台对象
            string sMOMConnString = GetMOMConnString(WFConString);
            IntegrationCatalogDefinition oCatalogDef = new IntegrationCatalogDefinition(".");
            oCatalogDef.MOMDBConStr = sMOMConnString;

            // 1)注销应用类型（供销单据标识）
            bool flag = oCatalogDef.UnRegisterAppTag(sEntityTagCode, sAppTypeCode, sAppTagStatic, out sErrorString);
            flag = oCatalogDef.UnRegisterAppTag(sEntityTagCode, sAppTypeCode, sAppTagDynamic, out sErrorString);
            // Each call overwrites flag and sErrorString; when the method returns normally, its
            // result still has Result set to true.
            flag = oCatalogDef.UnRegisterMsgType(sEntityTagCode, sAppTypeCode, sMsgTypeCode, out sErrorString);


            return result;
        }


    }
}
