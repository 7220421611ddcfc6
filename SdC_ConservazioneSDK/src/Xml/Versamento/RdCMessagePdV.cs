/*
 * Maps one RdCMessage element to and from a message text, a recipient, a binary object and a date.
 * UtilClient turns the object into Base64 text and back, and turns the date into a string and
 * back. Load expects all four child elements, and Save always writes all four, using empty CDATA
 * for missing text or a null object.
 */
using System;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    public class RdCMessagePdV : PdV_Element
    {
        // Campi del versamento
        public String Message { get; set; }
        public String RecipientMessage { get; set; }
        public Byte[] Object { get; set; }
        public DateTime Date { get; set; }


        public RdCMessagePdV()
        {
        }

        public RdCMessagePdV(XElement node, Version version)
        {
            Load(node, version);
        }


        public override void Load(XElement node, Version version)
        {
            Message = node.Element("RdCMessage_Message").Value;
            RecipientMessage = node.Element("RdCRecipient_Message").Value;
            // The object is kept as Base64 text inside the element.
            Object = UtilClient.StringBase64ToBytes(node.Element("RdCObject_Message").Value);
            Date = UtilClient.StringToUniversalDateTime(node.Element("RdCMessage_Date").Value);
        }

        public override XElement Save(Version version)
        {
            XElement node = new XElement("RdCMessage");

            // Null and empty text are written the same way, so Load returns an empty string in
            // both cases.
            if (!String.IsNullOrEmpty(Message))
            {
                node.Add(new XElement("RdCMessage_Message", new XCData(Message)));
            }
            else
            {
                node.Add(new XElement("RdCMessage_Message", new XCData(String.Empty)));
            }

            if (!String.IsNullOrEmpty(RecipientMessage))
            {
                node.Add(new XElement("RdCRecipient_Message", new XCData(RecipientMessage)));
            }
            else
            {
                node.Add(new XElement("RdCRecipient_Message", new XCData(String.Empty)));
            }

            if (Object != null)
            {
                node.Add(new XElement("RdCObject_Message", new XCData(UtilClient.BytesToStringBase64(Object))));
            }
            else
            {
                node.Add(new XElement("RdCObject_Message", new XCData(String.Empty)));
            }

            node.Add(new XElement("RdCMessage_Date", UtilClient.DateTimeToString(Date)));

            return node;
        }
    }
}
