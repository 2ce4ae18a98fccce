/*
 * Carries the default data-source code to a background thread. The form sets DefaultCode and then
 * starts ThreadRestartService, which passes the code to Common.SynTaskServicePara and afterwards
 * calls RestartService on the shared ConfigFromXML.
 */
using System;
using SelsaRo.U8.Framework.DataSourceConfig.BO;
using selsaro.VariousTech.securityAndCreditIdentity;
using System.Windows.Forms;
namespace SelsaRo.U8.Framework.DataSourceConfig.UI
{
  public   class SynTaskServicePara
    {
      private string m_DefaultCode;
      
      public SynTaskServicePara()
        { }

      public string DefaultCode { set { this.m_DefaultCode = value; } }

      /// <summary>
      /// Errors are shown in a message box from this worker thread and do not escape it.
      /// </summary>
      internal  void ThreadRestartService()
      {
          try
          {
              string DefaultCode = this.m_DefaultCode;
              Common com =new Common ();
              com.SynTaskServicePara(DefaultCode);
              
              Common.CallDataSourceBO().RestartService();
          }
          catch (Exception ex)
          { 
              CustomMsgBox.ShowMsg(ex.Message);
          }
      }

    }
}
