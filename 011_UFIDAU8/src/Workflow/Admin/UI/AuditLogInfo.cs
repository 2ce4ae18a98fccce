/*
 * Holds three string identifiers, Piid, Aid and Id, as plain get/set properties with no checks;
 * each stays null until assigned.
 */
namespace UFIDA.U8.Workflow.Admin.UI
{
	/// <summary>
	/// 邮件审批表。
	/// </summary>
	public class AuditLogInfo
	{
		#region private member variables

		private string _piid;
		private string _aid;
		private string _id;
		#endregion
		#region public properties

		public string  Piid
		{
			get{return _piid;}
			set{_piid = value;}
		}		
		public string  Aid
		{
			get{return _aid;}
			set{_aid = value;}
		}		
		public string  Id
		{
			get{return _id;}
			set{_id = value;}
		}		

		#endregion
	}
}
