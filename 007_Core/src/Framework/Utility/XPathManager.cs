/*
 * Loads an XML document from a file path or a stream into a read-only XPathDocument and answers
 * XPath queries as lists of node string values. Both constructors read through the same settings,
 * which forbid DTDs and resolve no external resources. GetData returns only the first match and
 * turns any failure into null or default, including no match or a failed cast.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.XPath;

namespace Core.Framework.Utility
{
    public class XPathManager
    {
        private string fileName;
        private XPathDocument doc;
        private XPathNavigator nav;

       

        public XPathManager(string filepath)
        {
            this.fileName = filepath;
            using (XmlReader reader = XmlReader.Create(this.fileName, CreateReaderSettings()))
                this.doc = new XPathDocument(reader);
            this.nav = this.doc.CreateNavigator();
        }
        public XPathManager(Stream stream)
        {
            using (XmlReader reader = XmlReader.Create(stream, CreateReaderSettings()))
                this.doc = new XPathDocument(reader);
            this.nav = this.doc.CreateNavigator();
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Prohibit makes loading throw XmlException on a document that carries a DTD, rather
            // than processing the DTD.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }

        public object GetData(string query)
        {
            object result = null;
            try
            {
                result = GetAllData(query)[0];
            }
            catch
            {
                result = null;
            }
            return result;
        }
        public T GetData<T>(string query)
        {
            T result = default(T);
            try
            {
                // The cast applies to the node's string Value, so it only works when T is string
                // or object. Other types, such as int, land in the catch and give default.
                result =(T)GetAllData(query)[0];
            }
            catch
            {
                result = default(T);
            }
            return result;
        }

        public IList<Object> GetAllData(string query)
        {

            IList<object> items = new List<object>();
            try
            {
                XPathExpression expr;
                // An invalid query throws here. The catch below turns this, and any error while
                // iterating, into an empty list.
                expr = nav.Compile(query);
                XPathNodeIterator iterator = nav.Select(expr);
                
                while (iterator.MoveNext())
                    items.Add(iterator.Current.Value);
              
                

                return items;
            }
            catch (Exception ex)
            {
                var error = ex.Message;

                items = new List<object>();
            }
            return items;
        }

    }
}
