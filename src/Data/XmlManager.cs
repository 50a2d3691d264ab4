/*
 * Turns objects into XML strings with XmlSerializer and builds the XPath expressions that the data
 * classes run against the presentation's custom XML parts. Each path matches any element, at any
 * depth, whose named attribute has exactly the given text.
 */
using System.Xml.Serialization;
using System.Text;
using System.Xml;

namespace AlroNex.Data
{
    class XmlManager
    {
        
        /// <summary>
        /// 获取对象的xml字符串
        /// </summary>
        /// <param name="o"></param>
        /// <param name="ns"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static string GetXmlString(object o, XmlSerializerNamespaces ns = null, XmlWriterSettings settings = null)
        {
            StringBuilder sb = new StringBuilder();
            // The serializer is built for the runtime type of o, so a null o throws here.
            XmlSerializer xs = new XmlSerializer(o.GetType());
            using (XmlWriter xw = settings == null ? XmlWriter.Create(sb) : XmlWriter.Create(sb, settings))
            {
                if (ns != null)
                {
                    xs.Serialize(xw, o, ns);
                }
                else
                {
                    xs.Serialize(xw, o);
                }
                // Closing the writer flushes its buffered output into sb before sb is read below.
                xw.Close();
            }
            return sb.ToString();
        }

        
        /// <summary>
        /// 获取含有指定ID值属性节点的XPath
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string PathById(string id)
        {
            return $"//*[@{XmlConstant.IdName}='{id}']";
        }
        /// <summary>
        /// 获取问题的XPath
        /// </summary>
        /// <returns></returns>
        public static string GetQuestionXPathByQuestionId(string QuestionId)
        {
            return $"//*[@{XmlConstant.QuestionId}='{QuestionId}']";
        }
        public static string GetQuestionXPathBySlideId(int PPTSlideId)
        {
            return $"//*[@{XmlConstant.PPTSlideId}='{PPTSlideId}']";
        }
        public static string GetQuestionXPathBySlideIndex(int PPTSlideIndex)
        {
            return $"//*[@{XmlConstant.SlideIndex}='{PPTSlideIndex}']";
        }

        /// <summary>
        /// 根据系统的ID父节点
        /// </summary>
        /// <returns></returns>
        public static string GetSystemInfo()
        {
            // Matches the element whose RalbeVoSystemId attribute is RalbeVoSystem2018, which is
            // the value SystemInfo writes when it is created.
            return $"//*[@{XmlConstant.SystemId}='{XmlConstant.SystemIdValue}']";
        }
    }
}
