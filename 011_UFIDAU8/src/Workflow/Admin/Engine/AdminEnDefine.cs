namespace UFIDA.U8.WorkFlow.Admin.Engine
{
	#region 日志簿枚举
	/// <summary>
	/// 日志簿类型的枚举
	/// </summary>
	public enum LogBookType
	{
		/// <summary>
		/// 当前
		/// </summary>
		LivingLogBook = 1,
		/// <summary>
		/// 归档
		/// </summary>
		HistoryLogBook = 2,
		/// <summary>
		/// 审计日志
		/// </summary>
		AuditLog = 3,
		/// <summary>
		/// 审计成功日志
		/// </summary>
		SendmailSuccessLog = 4,
		/// <summary>
		/// 审计失败日志
		/// </summary>
		SendmailFailedLog = 5,
		/// <summary>
		/// 用户不存在
		/// </summary>
		SendmailUserNoFoundLog = 6	
	}
	#endregion

	#region 日志导出格式枚举
	/// <summary>
	/// 日志导出格式的枚举
	/// </summary>
	public enum LogBookExportType
	{
		/// <summary>
		/// 纯文本文件
		/// </summary>
		Append = 1,
		/// <summary>
		/// Excel文件
		/// </summary>
		XmlFile = 2
	}
	#endregion


	#region 引擎状态枚举
	/// <summary>
	/// 引擎状态的枚举
	/// </summary>
	public enum EngineState
	{
		/// <summary>
		/// 运行
		/// </summary>
		 Run =1,
		/// <summary>
		/// 停止 
		/// </summary>
		 Stop = 2,
		/// <summary>
		/// 暂停
		/// </summary>
		 Pause = 3,
		/// <summary>
		/// 未知
		/// </summary>
		 Unknown = 9
	}
	#endregion

	#region 日志系统状态枚举
	/// <summary>
	/// 日志系统的枚举
	/// </summary>
	public enum LogApp
	{
		/// <summary>
		/// 引擎
		/// </summary>
		 Engine=1,
		/// <summary>
		/// 工作流设计器
		/// </summary>
		ProcessDesigner=2,
		/// <summary>
		/// 工作流运行控制台
		/// </summary>
		AdminConsole=3
	}
	#endregion

}
