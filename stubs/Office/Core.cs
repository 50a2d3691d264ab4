// Stand-in for the Office core types (Microsoft.Office.Core): the ribbon interfaces and the custom
// XML parts of a document, which do their work on System.Xml.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
        void Invalidate();
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    /// <summary>The custom XML parts of a document, or a selection of them.</summary>
    public class CustomXMLParts : IEnumerable
    {
        private readonly List<CustomXMLPart> parts;

        public CustomXMLParts() : this(new List<CustomXMLPart>()) { }

        private CustomXMLParts(List<CustomXMLPart> parts)
        {
            this.parts = parts;
        }

        public int Count { get { return parts.Count; } }

        /// <summary>
        /// In this stub the empty default makes LoadXml throw XmlException, unlike Office, where
        /// Add with no XML creates an empty part.
        /// </summary>
        public CustomXMLPart Add(string XML = "")
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(XML);
            CustomXMLPart part = new CustomXMLPart(document);
            parts.Add(part);
            return part;
        }

        /// <summary>The parts whose root element is in this namespace; a live view is not kept.</summary>
        public CustomXMLParts SelectByNamespace(string NamespaceURI)
        {
            return new CustomXMLParts(parts.Where(p => p.NamespaceURI == NamespaceURI).ToList());
        }

        public IEnumerator GetEnumerator()
        {
            return parts.GetEnumerator();
        }
    }

    public class CustomXMLPart
    {
        private readonly XmlDocument document;

        internal CustomXMLPart(XmlDocument document)
        {
            this.document = document;
        }

        /// <summary>
        /// Internal in this stub; in Office, CustomXMLPart.NamespaceURI is a public read-only
        /// property.
        /// </summary>
        internal string NamespaceURI { get { return document.DocumentElement.NamespaceURI; } }

        public CustomXMLNodes SelectNodes(string XPath)
        {
            return new CustomXMLNodes(document.SelectNodes(XPath).Cast<XmlNode>());
        }

        public CustomXMLNode SelectSingleNode(string XPath)
        {
            XmlNode node = document.SelectSingleNode(XPath);
            return node == null ? null : new CustomXMLNode(node);
        }
    }

    public class CustomXMLNodes : IEnumerable
    {
        private readonly List<CustomXMLNode> nodes;

        internal CustomXMLNodes(IEnumerable<XmlNode> nodes)
        {
            this.nodes = nodes.Select(n => new CustomXMLNode(n)).ToList();
        }

        public int Count { get { return nodes.Count; } }

        public IEnumerator GetEnumerator()
        {
            return nodes.GetEnumerator();
        }
    }

    /// <summary>An element or an attribute of a custom XML part.</summary>
    public class CustomXMLNode
    {
        private readonly XmlNode node;

        internal CustomXMLNode(XmlNode node)
        {
            this.node = node;
        }

        public CustomXMLNodes Attributes
        {
            get { return new CustomXMLNodes(node.Attributes == null ? Enumerable.Empty<XmlNode>() : node.Attributes.Cast<XmlNode>()); }
        }

        public string BaseName { get { return node.LocalName; } }

        public string Text
        {
            get { return node is XmlAttribute ? node.Value : node.InnerText; }
            set
            {
                if (node is XmlAttribute)
                {
                    node.Value = value;
                }
                else
                {
                    node.InnerText = value;
                }
            }
        }

        public void Delete()
        {
            XmlAttribute attribute = node as XmlAttribute;
            if (attribute != null)
            {
                attribute.OwnerElement.Attributes.Remove(attribute);
            }
            else
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        /// <summary>Appends the XML (an element, an XML declaration allowed) as the last child.</summary>
        public void AppendChildSubtree(string XML)
        {
            XmlDocument subtree = new XmlDocument();
            subtree.LoadXml(XML);
            node.AppendChild(node.OwnerDocument.ImportNode(subtree.DocumentElement, true));
        }
    }
}
