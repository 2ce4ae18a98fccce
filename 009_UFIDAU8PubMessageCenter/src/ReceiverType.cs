/*
 * Describes who receives a message as XML-serializable arrays of operators, customers and roles.
 * An AssignedType adds explicit mail, mobile, portal and IM targets. ToString returns the object
 * serialized by XmlSerializer, so its text is XML rather than a short summary.
 */
using System.Xml.Serialization;
using System.IO;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 消息的接受者类型
    /// </summary>
    [XmlType(Namespace = "UFIDA.U8.Pub.MessageCenter")]
    public class ReceiverType
    {
        /// <summary>
        /// 消息操作员
        /// </summary>      
        [XmlElement("Operator")]
        public string[] Operator;

        /// <summary>
        /// 消息客户
        /// </summary>        
        [XmlElement("Customer")]
        public string[] Customer;

        /// <summary>
        /// 角色
        /// </summary>        
        [XmlElement("Role")]
        public string[] Role;

        /// <summary>
        /// 指定的发送方式，
        /// </summary>
        public AssignedType Assigned;


        public override string ToString()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ReceiverType));

            StringWriter w = new StringWriter();
            serializer.Serialize(w, this);
            w.Close();

            // Closing the StringWriter does not clear its builder, so the serialized XML can still
            // be read after Close.
            return w.GetStringBuilder().ToString();



        }

    }

    [XmlType(Namespace = "UFIDA.U8.Pub.MessageCenter")]
    public class AssignedType
    {
        /// <summary>
        /// XmlElement on an array writes one Mail element per entry with no wrapper, so two
        /// addresses give two sibling Mail elements, and a null array writes none.
        /// </summary>
        [XmlElement("Mail")]
        public string[] Mail;

        [XmlElement("Mobile")]
        public string[] Mobile;

        [XmlElement("Portal")]
        public string[] Portal;

        [XmlElement("IM")]
        public string[] IM;
    }
}
