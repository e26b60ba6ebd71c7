/*
 * Stores named string settings and round-trips them through XML as attributes of one element named
 * by NodeName; for example, {a=1} becomes <ParameterDictionary a="1" />. LoadXml replaces the
 * contents from such a string and Xml builds one, while the getters return defaults for absent
 * names.
 */
using System.Collections.Generic;
using System.Xml;


namespace SYTAREX.Services.Types
{
    public class ParameterDictionary : Dictionary<string, string>
    {
        /// <summary>
        /// Set this before LoadXml or Xml to use another element name. The xml constructor always
        /// reads with the default name, because it loads before the caller can change the field.
        /// </summary>
        public string NodeName = "ParameterDictionary";

        public ParameterDictionary(string xml) 
        {
            LoadXml(xml);
        }

        public ParameterDictionary() { }

        /// <summary>
        /// An empty string leaves the dictionary empty. Any parse failure, or a root element with
        /// another name, is swallowed, leaving only the entries added before the failure.
        /// </summary>
        public void LoadXml(string Xml)
        {
            Clear();
            if (Xml.Length > 0)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver set, external entities and DTDs are not fetched while
                    // parsing.
                    doc.XmlResolver = null;
                    doc.LoadXml(Xml);
                    XmlElement el = (XmlElement)doc.SelectSingleNode(NodeName);
                    foreach (XmlAttribute attrib in el.Attributes)
                    {
                        this.Add(attrib.Name, attrib.Value);
                    }
                }
                catch {}
            }        
        }
        
        public string Xml
        {
            get
            {
                XmlDocument doc = new System.Xml.XmlDocument();
                XmlElement el = doc.CreateElement(NodeName);
                doc.AppendChild(el);
                foreach (string Key in this.Keys)
                    el.SetAttribute(Key, this[Key]);
                return doc.OuterXml;
            }
        }

        public string GetParameterValue(string Name) { return GetParameterValue(Name, ""); }
        /// <summary>
        /// A missing or empty value gives Default; any other text goes to SafeDataCaster.ToBool
        /// with false as its second argument.
        /// </summary>
        public bool GetParameterValuesBool(string Name, bool Default = true)
        {
            string s = GetParameterValue(Name);
            if (s.Length == 0)
                return Default;
            else
                return SafeDataCaster.ToBool(s, false);
        }
        public string GetParameterValue(string Name, string Default = "")
        {
            if (this.ContainsKey(Name))
                return this[Name];
            else
                return Default;
        }
    }
}
