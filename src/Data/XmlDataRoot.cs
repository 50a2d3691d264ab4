/*
 * Describes the root element of the add-in's custom XML part: it serializes as RalbeVo in the
 * add-in namespace with the fixed root id, and it supplies the XPath that finds that element
 * again.
 */
using System.Xml.Serialization;

namespace AlroNex.Data
{
    [XmlRoot(XmlConstant.RootName, Namespace = XmlConstant.RootNameSpace, IsNullable = false)]
    public class XmlDataRoot
    {
        public XmlDataRoot()
        {
            this.Id = XmlConstant.RootIdValue;
        }

        [XmlIgnore]
        public static string XPath
        {
            get { return XmlManager.PathById(XmlConstant.RootIdValue); }
        }
        
        [XmlIgnore]
        public string Xml
        {
            get { return XmlManager.GetXmlString(this); }
        }

        [XmlAttribute(XmlConstant.IdName)]
        public string Id { get; set; }
        
    }
    
}
