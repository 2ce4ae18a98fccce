namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{	
	#region 流程模型使用状态枚举
	/// <summary>
	/// 使用状态的枚举
	/// </summary>
	public enum UseState
	{
		/// <summary>
		/// 正在使用
		/// </summary>
		Using  = 1,
		/// <summary>
		/// 停用
		/// </summary>
		StopUse = 2
	}
	#endregion 

	#region 流程模型发布状态枚举
	/// <summary>
	/// 发布状态的枚举
	/// </summary>
	public enum PublishState
	{
		/// <summary>
		/// 已发布
		/// </summary>
		Published  = 1,
		/// <summary>
		/// 未发布
		/// </summary>
		NoPublished  = 2
	}
	#endregion 
}

namespace UFIDA.U8.WorkFlow.Admin.ProcessInstance
{
	#region 流程实例状态枚举
	/// <summary>
	/// 运行状态的枚举
	/// </summary>
	public enum InstanceState
	{
		/// <summary>
		/// 运行中
		/// </summary>
		Runing =1,
		/// <summary>
		/// 挂起
		/// </summary>
		Hanging =2,
		/// <summary>
		/// 已终结
		/// </summary>
		Closed =3
	}
	#endregion
}
