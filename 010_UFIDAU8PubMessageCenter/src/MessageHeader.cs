/*
 * Defines XML-serializable data for a message header in the "UFIDA.U8.Pub.MessageCenter"
 * namespace. The header carries sender, account, year, subject, attachment and token text plus a
 * receiver description. Receivers are split into operator, customer and role lists and an assigned
 * set of delivery channels.
 */
namespace UFIDA.U8.Pub.MessageCenter
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "UFIDA.U8.Pub.MessageCenter")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "UFIDA.U8.Pub.MessageCenter", IsNullable = false)]
    public class MessageHeader
    {
        public ReceiverType Receiver;

        public int StyleId;

        /// <summary>
        /// XmlSerializer writes StyleId only when this flag is true, so set it after assigning
        /// StyleId; it is set on deserialization when the element is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StyleIdSpecified;

        public string Sender;

        public string SenderType;

        public string Account;

        public string Year;

        public string Subject;

        public string Attached;

        public string UserToken;
       
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "UFIDA.U8.Pub.MessageCenter")]
    public class ReceiverType
    {
        /// <summary>
        /// Each array entry becomes a repeated sibling element with no wrapping array element; a
        /// null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Operator")]
        public string[] Operator;
        [System.Xml.Serialization.XmlElementAttribute("Customer")]
        public string[] Customer;
        [System.Xml.Serialization.XmlElementAttribute("Role")]
        public string[] Role;

        public AssignedType Assigned;

        /// <summary>
        /// Builds a new serializer on each call and writes into a StringWriter, so the text starts
        /// with a utf-16 XML declaration.
        /// </summary>
        public override string ToString()
        {
            System.Xml.Serialization.XmlSerializer _serializer = new System.Xml.Serialization.XmlSerializer(typeof(ReceiverType));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            _serializer.Serialize(writer, this);
            writer.Close();
            return writer.GetStringBuilder().ToString();
        }

    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "UFIDA.U8.Pub.MessageCenter")]
    public class AssignedType
    {
        /// <summary>
        /// Each channel list uses the same repeated-element layout as the receiver lists.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Mail")]
        public string[] Mail;
        [System.Xml.Serialization.XmlElementAttribute("Mobile")]
        public string[] Mobile;
        [System.Xml.Serialization.XmlElementAttribute("Portal")]
        public string[] Portal;
        [System.Xml.Serialization.XmlElementAttribute("IM")]
        public string[] IM;
    }
}
