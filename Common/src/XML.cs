/*
 * Two XPath helpers: one loads a file and selects nodes, the other collects the inner text of
 * nodes matched under a given node.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Common
{
    public class XML
    {
        public static XmlNodeList LoadXMLNodeList(String xmlFilePath, String xPath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs or external
            // entities.
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            return doc.SelectNodes(xPath);
        }

        public static List<string> LoadXmlNodeInnerText(XmlNode xmlNode, String childNodeName)
        {
            List<string> list = new List<string>();
            XmlNodeList childNodeList = xmlNode.SelectNodes(childNodeName);
            foreach(XmlNode childNode in  childNodeList)
            {
                list.Add(childNode.InnerText);
            }
            return list;
        }
    }
}
