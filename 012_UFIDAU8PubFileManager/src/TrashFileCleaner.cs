using System;
using System.Xml;

namespace UFIDA.U8.Pub.FileManager
{
	/// <summary>
	/// TrashFileCleaner 的摘要说明。
	/// </summary>
    [System.Runtime.InteropServices.GuidAttribute("6729F3A0-5916-485F-88D0-494AD8B06409"), System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]    
    public class TrashFileCleaner
    {
		public TrashFileCleaner()
		{
		}

        /// <summary>
        /// 生成清理结果报表
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public string Alert(string xml)
        {
            // Unlike the cleaner, Alert catches nothing: a missing account or year attribute, or a
            // non-numeric year, throws to the caller.
            XmlDocument argsXML = new XmlDocument();
            argsXML.LoadXml(xml);

            XmlElement argsElement = argsXML.DocumentElement;
            string sAccount = argsElement.Attributes.GetNamedItem("account").InnerText;
            Int16 sYear = Int16.Parse(argsElement.Attributes.GetNamedItem("year").InnerText);
            // The year is written from the parsed Int16, so 02015 comes back as 2015.
            return string.Format(@"<alert success='1' description='文件清理执行完毕' account='{0}' year='{1}'>
					                <mail description=''/><sms description=''/></alert>", sAccount, sYear.ToString());
        }

        /// <summary>
        /// 清理一个帐套年度的无用文件（任务服务器调用），交给 FileCleaner.CleanOnTaskSvr
        /// </summary>
        public string CleanOnTaskSvr(string xml)
        {
            // A new FileCleaner, with its own login, file and account-finder clients, is built for
            // every call and not kept.
            return new FileCleaner(FileManagerBGServices.log).CleanOnTaskSvr(xml);
        }
	}
}
