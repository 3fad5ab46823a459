/*
 * Answers XPath queries against an XML document embedded in the assembly, which the constructor
 * loads once into a navigator that every call shares. GetAllData is the only query path and
 * returns the string value of each matching node. The other methods build their XPath by pasting
 * arguments into quoted attribute tests. Some then read a single attribute through index [0], so
 * no match throws ArgumentOutOfRangeException. Others fetch name, guid and permission lists for
 * deviceui or groupui entries and pair them by position into UIEntityInfo objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using System.Reflection;
using Core.Framework.Services.UI;
using Core.Modules.UserPrivileges;

namespace Core.Framework.Services
{
    [Export(typeof(IDataProvider))]
    public class DataProvider : IDataProvider
    {
        private XPathDocument doc;
        private XPathNavigator nav;
        private string fileName = "Initializer.xml";
        /// <summary>
        /// Must match the embedded resource's manifest name exactly, including its dotted prefix,
        /// or GetManifestResourceStream finds nothing.
        /// </summary>
        private string resourcePath = "Core.Framework.Services.DataProvider.Initializer.xml";

        public DataProvider()
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.resourcePath);

            // XPathDocument reads the whole stream here and keeps the nodes in memory, so later
            // queries never touch the stream again and the document cannot change after
            // construction.
            doc = new XPathDocument(stream);
            nav = doc.CreateNavigator();
        }

        #region method
        /// <summary>
        /// Returns the first match's string value, or null when nothing matches; the catch handles
        /// indexing an empty list, since GetAllData already swallows its own errors.
        /// </summary>
        public object GetData(string query)
        {
            object data = null;
            try
            {

                data = GetAllData(query)[0];
            }
            catch
            {
                data = null;
            }
        	return data;
        }

        public IList<object> GetAllData(string query)
        {
            IList<object> ret = new List<object>();
            // Any exception from compiling or iterating ends the query and returns what was
            // gathered so far, so an invalid XPath looks the same to callers as a query with no
            // match.
            try
            {
                XPathExpression expr = nav.Compile(query);
                XPathNodeIterator nodes = nav.Select(expr);
                // For an attribute node Value is its text; results keep document order.
                while (nodes.MoveNext())
                    ret.Add(nodes.Current.Value);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            return ret;
        }

        public string GetGroupAssemblyFromDeviceType(int type)
        {
            // Two hops: for type 5 the first query reads //device[@type='5']/@grouptype, say 3,
            // and the second reads //group[@type='3']/@assembly. A missing node at either step
            // throws ArgumentOutOfRangeException and a non-numeric grouptype throws
            // FormatException.
            int groupType = Convert.ToInt32(GetAllData("//device[@type='" + type + "']/@grouptype")[0]);

            string assembly = Convert.ToString(GetAllData("//group[@type='" + groupType + "']/@assembly")[0]);

            return assembly;
        }

        public IEnumerable<UIEntityInfo> GetUIEntityInfoForDevice(int type)
        {
            // get the options of the device
            List<object> uilist = GetAllData("//device[@type='" + type + "']/deviceui/@name") as List<object>;
            // The three lists are joined by index, so each deviceui needs name, guid and
            // permission; the count check covers only name and guid, and a shorter permission list
            // makes permission[i] throw.
            List<object> uiguid = GetAllData("//device[@type='" + type + "']/deviceui/@guid") as List<object>;
            List<object> permission = GetAllData("//device[@type='" + type + "']/deviceui/@permission") as List<object>;

            List<UIEntityInfo> options = new List<UIEntityInfo>();

            if (uilist.Count == uiguid.Count)
            {
                for (int i = 0; i < uilist.Count; i++)
                {
                    int val = Convert.ToInt32(permission[i]);
                    string name = Convert.ToString(uilist[i]);
                    int guid = Convert.ToInt32(uiguid[i]);
                    // Permission 0 entries are always listed, permission 1 only while the current
                    // user is Root, and any other value is dropped; every entry starts with IsOpen
                    // false.
                    if (val == 0)
                        options.Add(new UIEntityInfo(name, guid, false));
                    else if(val == 1 && User.Privilege == Privileges.Root)
                        options.Add(new UIEntityInfo(name, guid, false));
                }
            }
            return options;
        }

        public IEnumerable<UIEntityInfo> GetUIEntityInfoForDevice(int type, Privileges privileges)
        {
            // get the options of the device
            List<object> uilist = GetAllData("//device[@type='" + type + "']/deviceui/@name") as List<object>;
            List<object> uiguid = GetAllData("//device[@type='" + type + "']/deviceui/@guid") as List<object>;
            List<object> permission = GetAllData("//device[@type='" + type + "']/deviceui/@permission") as List<object>;

            List<UIEntityInfo> options = new List<UIEntityInfo>();

            if (uilist.Count == uiguid.Count)
            {
                for (int i = 0; i < uilist.Count; i++)
                {
                    int val = Convert.ToInt32(permission[i]);
                    string name = Convert.ToString(uilist[i]);
                    int guid = Convert.ToInt32(uiguid[i]);
                    // Exact match on the numeric permission: an entry is kept only when it equals
                    // privileges, so entries for every other level, lower ones included, are left
                    // out.
                    if ((Privileges)val==privileges)
                        options.Add(new UIEntityInfo(name, guid, false));
                }
            }
            return options;
        }

        public IEnumerable<UIEntityInfo> GetUIEntityInfoForGroup(int type)
        {
            // get the options of the device
            List<object> uilist = GetAllData("//group[@type='" + type + "']/groupui/@name") as List<object>;
            // Same pairing and permission rules as the device version, applied to groupui entries
            // of the group with this type.
            List<object> uiguid = GetAllData("//group[@type='" + type + "']/groupui/@guid") as List<object>;
            List<object> permission = GetAllData("//group[@type='" + type + "']/groupui/@permission") as List<object>;

            List<UIEntityInfo> options = new List<UIEntityInfo>();

            if (uilist.Count == uiguid.Count)
            {
                for (int i = 0; i < uilist.Count; i++)
                {
                    int val = Convert.ToInt32(permission[i]);
                    string name = Convert.ToString(uilist[i]);
                    int guid = Convert.ToInt32(uiguid[i]);
                    if (val == 0)
                        options.Add(new UIEntityInfo(name, guid, false));
                    else if (val == 1 && User.Privilege == Privileges.Root)
                        options.Add(new UIEntityInfo(name, guid, false));
                }
            }
            return options;
        }

        public string GetAssemblyForDeviceUI(uint deviceType, uint uiGuid)
        {
            // The guid test compares attribute text, e.g. deviceType 2 and uiGuid 7 give
            // //device[@type='2']/deviceui[@guid='7']/@assembly, so a stored 07 would not match;
            // no match throws.
            return Convert.ToString(
                GetAllData("//device[@type='" 
                    + deviceType 
                    + "']/deviceui[@guid='" 
                    + uiGuid 
                    + "']/@assembly")[0]);
        }

        public string GetAssemblyForGroupUI(uint groupType, int uiGuid)
        {
            return Convert.ToString(
                GetAllData("//group[@type='"
                    + groupType
                    + "']/groupui[@guid='"
                    + uiGuid
                    + "']/@assembly")[0]);
        }

        public IEnumerable<int> GetAddressForDeviceUI(int type,string uiname,int dspid)
        {
            try
            {
                List<int> ret = new List<int>();
                // The list attribute is comma-separated: 10,11,12 becomes [10, 11, 12]; spaces
                // around a number are accepted, but an empty item such as one from a trailing
                // comma is not.
                var strList=Convert.ToString(GetAllData("//device[@type='" + type + "']/deviceui[@name='" + uiname + "']/addresses[@dsp='" + dspid + "']/@list")[0]).Split(',');
                foreach(var adr in strList)
                {
                    ret.Add(Convert.ToInt32(adr));
                }
                return ret;
            }
            catch(Exception ex)
            {
                // Any failure, including no match, an apostrophe in uiname breaking the XPath, or
                // a bad number, is printed and yields an empty list, dropping numbers already
                // parsed.
                System.Console.WriteLine(ex);
                return new List<int>();
            }
        }
        
        public IEnumerable<UIEntityInfo> GetPresettableUIEntityInfoForDevice(int type)
        {
            // get the options of the device
            List<object> uilist = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@name") as List<object>;
            // Only deviceui entries whose presettable attribute is exactly the text true are
            // queried, and no privilege test follows, so all of them are returned.
            List<object> uiguid = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@guid") as List<object>;
            List<object> permission = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@permission") as List<object>;

            List<UIEntityInfo> options = new List<UIEntityInfo>();

            if (uilist.Count == uiguid.Count)
            {
                for (int i = 0; i < uilist.Count; i++)
                {
                    // Parsed for each entry, so a presettable entry without a numeric permission
                    // still throws here.
                    int val = Convert.ToInt32(permission[i]);
                    string name = Convert.ToString(uilist[i]);
                    int guid = Convert.ToInt32(uiguid[i]);
                    options.Add(new UIEntityInfo(name, guid, false));
                }
            }
            return options;
        }

        public IEnumerable<UIEntityInfo> GetPresettableUIEntityInfoForDevice(int type, Privileges privileges)
        {
            // get the options of the device
            List<object> uilist = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@name") as List<object>;
            List<object> uiguid = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@guid") as List<object>;
            List<object> permission = GetAllData("//device[@type='" + type + "']/deviceui[@presettable='true']/@permission") as List<object>;

            List<UIEntityInfo> options = new List<UIEntityInfo>();

            if (uilist.Count == uiguid.Count)
            {
                for (int i = 0; i < uilist.Count; i++)
                {
                    int val = Convert.ToInt32(permission[i]);
                    string name = Convert.ToString(uilist[i]);
                    int guid = Convert.ToInt32(uiguid[i]);
                    if ((Privileges)val == privileges)
                        options.Add(new UIEntityInfo(name, guid, false));
                }
            }
            return options;
        }
        #endregion
    }
}
