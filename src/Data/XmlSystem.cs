/*
 * Keeps the add-in's system record, a SystemInfo element with FileId and Tel attributes, in the
 * presentation's custom XML parts, and copies the phone number into an account.txt file under the
 * user path. Reads find the element with XmlManager.GetSystemInfo in each part selected by the
 * add-in namespace. Writes change attributes of an existing element in place, and only the FileId
 * write creates the element when a part lacks one. So SaveFileId is what brings the record into
 * being, while SaveRememberTel, apart from writing the file, only updates a record that already
 * exists. Errors are logged and swallowed.
 */
using Microsoft.Office.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Xml.Serialization;
using Microsoft.Office.Interop.PowerPoint;
using AlroNex.Util;

namespace AlroNex.Data
{
    public class XmlSystem
    {
        /// <summary>
        /// 获取微课ppt的FileId
        /// </summary>
        /// <returns></returns>
        public static string GetFileId()
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    // The first part that has a SystemInfo gives the FileId.
                    CustomXMLNode node = item?.SelectSingleNode(XmlManager.GetSystemInfo());
                    if(node != null)
                    {
                        SystemInfo systemInfo = new SystemInfo(node);
                        return systemInfo.FileId;
                    }
                    
                }
                // Null both when no part has the record and on failure, so a caller cannot tell
                // these two cases apart.
                return null;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlSystem.cs", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Returns the stored phone number, falling back to the first line of account.txt when the
        /// parts give a blank one. Unlike GetFileId, the loop keeps going after a match, so when
        /// several parts hold a record the last one wins.
        /// </summary>
        public static string GetRememberTel()
        {
            string tel = null;
            try
            {

                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNode node = item?.SelectSingleNode(XmlManager.GetSystemInfo());
                    if (node != null)
                    {
                        SystemInfo systemInfo = new SystemInfo(node);
                        tel = systemInfo.Tel;
                    }

                }
                if (StringUtil.IsBlank(tel))
                {
                    String filename = "account.txt";
                    if (System.IO.File.Exists(Globals.ThisAddIn.baseuserpath + filename))
                    {
                        // The file is read with the system's default ANSI code page, the same
                        // encoding SaveRememberTel writes with.
                        using (System.IO.StreamReader file = new System.IO.StreamReader(Globals.ThisAddIn.baseuserpath + filename, System.Text.Encoding.Default))
                        {
                            string str = file.ReadLine();
                            tel = str.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlSystem.cs", e.Message, e.StackTrace);

            }
            return tel;
        }

        /// <summary>
        /// Writes tel into the Tel attribute of every part's record and then overwrites account.txt
        /// with it. Parts without a record are skipped and not given one, so before SaveFileId has
        /// run the number reaches only the file.
        /// </summary>
        public static void SaveRememberTel(String tel)
        {
            try
            {

                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNode node = item?.SelectSingleNode(XmlManager.GetSystemInfo());
                    if (node == null)
                    {
                        continue;
                    }
                    foreach (CustomXMLNode inode in node.Attributes)
                    {
                        if ("Tel".Equals(inode.BaseName))
                        {
                            inode.Text = tel;
                        }
                    }

                }
                String filename = "account.txt";
                // The directory and the file are created first. File.Create returns an open
                // stream, which is closed at once to release the file.
                if (!System.IO.Directory.Exists(Globals.ThisAddIn.baseuserpath))
                {
                    System.IO.Directory.CreateDirectory(Globals.ThisAddIn.baseuserpath);
                }
                if (!System.IO.File.Exists(Globals.ThisAddIn.baseuserpath + filename))
                {
                    System.IO.FileStream fs = System.IO.File.Create(Globals.ThisAddIn.baseuserpath + filename);
                    fs.Close();
                }
                if (System.IO.File.Exists(Globals.ThisAddIn.baseuserpath + filename))
                {
                    // The second argument turns append off, so the file holds only this one line,
                    // in the default ANSI encoding that GetRememberTel reads back.
                    System.IO.StreamWriter file = new System.IO.StreamWriter(Globals.ThisAddIn.baseuserpath + filename, false, System.Text.Encoding.Default);
                    file.WriteLine(tel);
                    file.Close();
                }

            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlSystem.cs", e.Message, e.StackTrace);

            }
            
        }

        /// <summary>
        /// 保存微课ppt的FileId
        /// </summary>
        public static void SaveFileId(String fileid)
        {
            try
            {

                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                // A presentation without parts gets a root part first, so the loop below has a
                // part to add the record to.
                if (customXMLParts.Count< 1)
                {
                    //判断是否有根节点，如果没有则创建
                    XmlDataRoot xmlDataRoot = new XmlDataRoot();
                    activePresentation.CustomXMLParts.Add(xmlDataRoot.Xml);
                    customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                }
                foreach (CustomXMLPart item in customXMLParts)
                {
                    //已有系统信息节点时只修改其FileId
                    CustomXMLNode systemNode = item.SelectSingleNode(XmlManager.GetSystemInfo());
                    if (systemNode != null)
                    {
                        foreach (CustomXMLNode inode in systemNode.Attributes)
                        {
                            if ("FileId".Equals(inode.BaseName))
                            {
                                inode.Text = fileid;
                            }
                        }
                        // Skipping the creation step means a part that already has a record never
                        // gets a second one.
                        continue;
                    }
                    // The record is appended under the root element of the same part when that
                    // part has one.
                    CustomXMLNode node1 = item.SelectSingleNode(XmlDataRoot.XPath);
                    if (node1 == null)
                    {
                        //创建根节点
                        XmlDataRoot xmlDataRoot = new XmlDataRoot();
                        // The new root is added as a separate part, so the root node is selected
                        // in that new part.
                        node1 = activePresentation.CustomXMLParts.Add(xmlDataRoot.Xml).SelectSingleNode(XmlDataRoot.XPath);
                    }

                    //创建系统信息节点
                    SystemInfo system = new SystemInfo(fileid,"");
                    // The new record carries the FileId and an empty Tel; Tel stays empty until
                    // SaveRememberTel writes it.
                    system.CreateNode(node1);
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlSystem.cs", e.Message, e.StackTrace);

            }
        }

        /// <summary>
        /// Serialized as SystemInfo, with the RalbeVoSystemId attribute that GetSystemInfo
        /// matches.
        /// </summary>
        [XmlType(XmlConstant.SystemItemName)]
        public class SystemInfo
        {
            [XmlAttribute(XmlConstant.SystemId)]
            public string Id { get; set; }
            [XmlAttribute("FileId")]
            public string FileId { get; set; }
            [XmlAttribute("Tel")]
            public string Tel { get; set; }

            [XmlText]
            public string Value { get; set; }

            /// <summary>
            /// Both constructors that build a new record set Id to the fixed system value; without
            /// it, GetSystemInfo would not find the element again.
            /// </summary>
            public SystemInfo()
            {
                this.Id = XmlConstant.SystemIdValue;
            }

            public SystemInfo(String fileid,String tel)
            {
                this.Id = XmlConstant.SystemIdValue;
                this.FileId = fileid;
                this.Tel = tel;
            }

            /// <summary>
            /// Reads FileId and Tel back by attribute BaseName. The RalbeVoSystemId attribute is
            /// not copied, so Id stays null here. Value is assigned inside the loop, so a node with
            /// no attributes leaves it null.
            /// </summary>
            public SystemInfo(CustomXMLNode node)
            {
                foreach (CustomXMLNode item in node.Attributes)
                {
                    if ("FileId".Equals(item.BaseName))
                    {
                        this.FileId = item.Text;
                    }
                    if ("Tel".Equals(item.BaseName))
                    {
                        this.Tel = item.Text;
                    }
                    this.Value = node.Text;
                }
            }

            [XmlIgnore]
            public string Xml
            {
                get
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    //为了使xml序列化的进行不来命名空间，即xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" 
                    //和xmlns:xsd="http://www.w3.org/2001/XMLSchema"
                    ns.Add(string.Empty, string.Empty);
                    return XmlManager.GetXmlString(this, ns);
                }
            }

            /// <summary>
            /// Appends the record as the last child of rootNode. A null parent throws, and
            /// SaveFileId's catch logs that.
            /// </summary>
            public void CreateNode(CustomXMLNode rootNode)
            {
                if (rootNode == null)
                {
                    throw new Exception("创建子节点时,父节点itemsNode为null或不存在子节点");
                }
                rootNode.AppendChildSubtree(Xml);
            }
        }
        
    }
}
