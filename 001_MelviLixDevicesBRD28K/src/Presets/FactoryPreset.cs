/*
 * Defines the data model of a factory preset (header, attribute and DSP data), a user
 * configuration record, a change-notifying view model over the header, and a static provider that
 * reads and writes a preset as XML. Save emits elements under the names that Load queries. Both
 * methods switch the thread to the invariant culture so that numbers and dates are written and
 * parsed in the same format. Load reports any failure in a message box and returns null, while
 * Save lets exceptions reach the caller.
 */
using MelviLix.Audio.Components;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml;
using System;
using System.Windows;
using Core.Framework.Utility;
using Core.Framework.Services.Preset;

namespace MelviLix.Devices.BRD28K.Presets
{

    /// <summary>
    /// Holds the DSP section of a preset. The constructor gives it an empty filter list, fresh
    /// compressors, a Delay of 1 and a Volume of 0, and these defaults stay until Load or a caller
    /// sets other values.
    /// </summary>
    public class FactoryPresetDataInfo
    {

        #region Properties

        public List<Filter> Filters { get; set; }

        public RMSCompressor RmsComp { get; set; }

        public PeakCompressor PeakComp { get; set; }

        public byte Phase { get; set; }

        public ushort Delay { get; set; }

        public float Volume { get; set; }

        public string DummyData { get; set; }

        #endregion

        #region Constructor
        public FactoryPresetDataInfo()
        {
            Filters = new List<Filter>();
            RmsComp = new RMSCompressor();
            PeakComp = new PeakCompressor();
            Delay = 1;
            Volume = 0;
        }

        #endregion

    }

    /// <summary>
    /// Name and DummyData start as empty strings rather than null, and the byte fields start at 0.
    /// </summary>
    public class FactoryPresetHeaderInfo
    {

        #region Properties

        public string Name { get; set; }

        public byte Rev { get; set; }

        public byte Guid { get; set; }

        public byte Validity { get; set; }

        public string DummyData { get; set; }
        
        public byte Id { get; set; }
        #endregion

        #region Contrsuctor

        public FactoryPresetHeaderInfo()
        {
            Name = string.Empty;
            DummyData = string.Empty;
        }

        #endregion

    }

    /// <summary>
    /// Exposes header values for UI binding. Each setter raises a change notification only when the
    /// value actually differs, so assigning the same value again triggers no refresh.
    /// </summary>
    public class PresetFactoryHeaderViewModel: Caliburn.Micro.PropertyChangedBase
    {
        private  string m_headerName;
        private int m_Id;
        private int m_Guid;
        private int m_Rev;

        public string Name
        {
            get { return m_headerName; }
            set
            {
                if (m_headerName != value)
                {
                    m_headerName = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public int Id
        {
            get { return m_Id; }
            set
            {
                if (!m_Id.Equals(value))
                {
                    m_Id = value;
                    NotifyOfPropertyChange(() => Id);
                }

            }
        }

        public int Guid
        {
            get { return m_Guid; }
            set
            {
                if (!m_Guid.Equals(value))
                {
                    m_Guid = value;
                    NotifyOfPropertyChange(() => Guid);
                }

            }
        }

        public int Rev
        {
            get { return m_Rev; }
            set
            {
                if (!m_Rev.Equals(value))
                {
                    m_Rev = value;
                    NotifyOfPropertyChange(() => Rev);
                }

            }
        }

        public PresetFactoryHeaderViewModel()
        {
            
        }
        /// <summary>
        /// Copies Name, Id, Guid and Rev from the header, widening the bytes to int; Validity is
        /// not carried over. A null header throws on the first property read.
        /// </summary>
        public PresetFactoryHeaderViewModel(FactoryPresetHeaderInfo header)
        {
            Name = header.Name;
            Id = header.Id;
            Guid = header.Guid;
            Rev = header.Rev;
        }
        /// <summary>
        /// Performs the same copy as the header constructor but on an existing instance, so bound
        /// views are notified for each field that changes.
        /// </summary>
        public void InitializeWhitHeader(FactoryPresetHeaderInfo header)
        {
            Name = header.Name;
            Id = header.Id;
            Guid = header.Guid;
            Rev = header.Rev;
        }


    }
    /// <summary>
    /// Describes one user configuration slot; Brd28KConfigurablePresetInfo holds four of these.
    /// Every field is a byte and starts at 0.
    /// </summary>
    public class FactoryPresetUserConfigurationInfo
    {
        #region Properties

        public byte SpeakerGuid { get; set; }

        public byte SpeakerImpedance { get; set; }

        public byte Quantity { get; set; }

        public byte PairWhitGuid { get; set; }

        public byte PairWhitQuantity { get; set; }

        public byte Balancing { get; set; }

        public byte SpeakerPresetId { get; set; }
        #endregion
    }
    /// <summary>
    /// Represents a complete factory preset. The constructor creates Header, Attribute and Data so
    /// that Load can assign their fields directly.
    /// </summary>
    public class FactoryPresetInfo : IPresetInfo
    {
        #region Properties
        public string Name { get; set; }
        public DateTime Date { get; set; }

        public int DeviceType { get; set; }

        public int PresetType { get; set; }

        public Version Ver { get; set; }

        public Version FwVersion { get; set; }

        public FactoryPresetHeaderInfo Header { get; set; }

        public FactoryPresetAttributeInfo Attribute { get; set; }

        public FactoryPresetDataInfo Data { get; set; }

        #endregion

        #region Constructor
        public FactoryPresetInfo()
        {
            Header = new FactoryPresetHeaderInfo();
            Attribute = new FactoryPresetAttributeInfo();
            Data = new FactoryPresetDataInfo();
        }
        #endregion

    }
    public static class FactoryPresetProvider
    {

        #region static methods
        /// <summary>
        /// Reads each value from the file by XPath into a new FactoryPresetInfo. Any exception
        /// during parsing, such as a malformed number, too few version parts or an unknown filter
        /// type, is shown in a message box and makes the result null, so callers must check for
        /// null. DeviceType, PresetType and Ver are not read and keep their defaults.
        /// </summary>
        public static FactoryPresetInfo Load(string filepath)
        {

            // Convert calls that take no format provider, such as the byte and UInt16 conversions
            // below, follow the thread culture. Switching to invariant makes them parse with a '.'
            // decimal point whatever the user's locale; the finally block restores the original
            // culture.
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            FactoryPresetInfo presetInfo = new FactoryPresetInfo();

            try
            {
                XPathManager xpathMgr = new XPathManager(filepath);

                string version = xpathMgr.GetData<string>("//preset/device/@fwver");

                // fwver must contain at least major.minor. For example, "2.5" gives mayor 2 and
                // minor 5, hence Version(2, 5), and any extra part such as a build number is
                // dropped. A value with no dot throws, and Load then returns null.
                int mayor = Convert.ToInt32(version.Split('.')[0]);
                int minor = Convert.ToInt32(version.Split('.')[1]);

                presetInfo.Name = xpathMgr.GetData<string>("//preset/@name");
                presetInfo.Date = Convert.ToDateTime(xpathMgr.GetData("//preset/@date"), CultureInfo.InvariantCulture);
                presetInfo.FwVersion = new Version(mayor, minor);



                presetInfo.Header.Name = xpathMgr.GetData<string>("//header/name");
                presetInfo.Header.Rev = Convert.ToByte(xpathMgr.GetData("//header/revision"));
                presetInfo.Header.Guid = Convert.ToByte(xpathMgr.GetData("//header/guid"));
                presetInfo.Header.Validity = Convert.ToByte(xpathMgr.GetData("//header/validity"));
                presetInfo.Header.Id = Convert.ToByte(xpathMgr.GetData("//header/id"));


                // Convert.ToByte throws OverflowException for a value outside 0 to 255, and
                // Convert.ToUInt16 does the same for one outside 0 to 65535. Either case discards
                // the whole preset.
                presetInfo.Attribute.Pf = Convert.ToUInt16(xpathMgr.GetData("//attribute/pf"));
                presetInfo.Attribute.Pow = Convert.ToUInt16(xpathMgr.GetData("//attribute/pow"));
                presetInfo.Attribute.ImpLow = Convert.ToByte(xpathMgr.GetData("//attribute/impl"));
                presetInfo.Attribute.ImpHi = Convert.ToByte(xpathMgr.GetData("//attribute/imph"));
                presetInfo.Attribute.Type = Convert.ToByte(xpathMgr.GetData("//attribute/type"));
                presetInfo.Attribute.Sensibility = Convert.ToByte(xpathMgr.GetData("//attribute/sens"));
                presetInfo.Attribute.AdjustamentFactor = Convert.ToSingle(xpathMgr.GetData("//attribute/adjfactor"));



                // The node list is used only for its count; each field is then fetched with a
                // positional XPath. XPath positions start at 1, so loop index i maps to filter[i +
                // 1]; for example, i = 0 reads filter[1].
                IList<object> filtros = xpathMgr.GetAllData("//data/filters/filter");
                for (int i = 0; i < filtros.Count; ++i)
                {
                    Filter filtro = new Filter();
                    filtro.Frequency = Convert.ToSingle(xpathMgr.GetData("//data/filters/filter[" + (i + 1) + "]/frequency"), CultureInfo.InvariantCulture);
                    filtro.Boost = Convert.ToSingle(xpathMgr.GetData("//data/filters/filter[" + (i + 1) + "]/boost"), CultureInfo.InvariantCulture);
                    filtro.Q = Convert.ToSingle(xpathMgr.GetData("//data/filters/filter[" + (i + 1) + "]/q"), CultureInfo.InvariantCulture);
                    string filtrotype = xpathMgr.GetData<string>("//data/filters/filter[" + (i + 1) + "]/type");
                    // Enum.Parse matches the member name that Save writes with Type.ToString().
                    // The match is case-sensitive, and an unknown name throws, so one bad filter
                    // discards the whole preset.
                    filtro.Type = (FilterType)Enum.Parse(typeof(FilterType), filtrotype);
                    presetInfo.Data.Filters.Add(filtro);
                }

                presetInfo.Data.RmsComp.RMSTc = Convert.ToSingle(xpathMgr.GetData("//data/comprms/rmstc"), CultureInfo.InvariantCulture);
                presetInfo.Data.RmsComp.Hold = Convert.ToSingle(xpathMgr.GetData("//data/comprms/hold"), CultureInfo.InvariantCulture);
                presetInfo.Data.RmsComp.Decay = Convert.ToSingle(xpathMgr.GetData("//data/comprms/decay"), CultureInfo.InvariantCulture);
                presetInfo.Data.RmsComp.Curve = Convert.ToByte(xpathMgr.GetData("//data/comprms/curve"), CultureInfo.InvariantCulture);

                presetInfo.Data.PeakComp.Hold = Convert.ToSingle(xpathMgr.GetData("//data/comppeak/hold"), CultureInfo.InvariantCulture);
                presetInfo.Data.PeakComp.Decay = Convert.ToSingle(xpathMgr.GetData("//data/comppeak/decay"), CultureInfo.InvariantCulture);
                presetInfo.Data.PeakComp.Curve = Convert.ToByte(xpathMgr.GetData("//data/comppeak/curve"));


                presetInfo.Data.Phase = Convert.ToByte(xpathMgr.GetData("//data/phase"));
                
                presetInfo.Data.Delay = Convert.ToUInt16(xpathMgr.GetData("//data/delay"));
                presetInfo.Data.Volume = Convert.ToSingle(xpathMgr.GetData("//data/volume"));
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
                presetInfo = null;
            }
            finally
            {

                // Because this runs in finally, the caller's culture is back in place whether
                // parsing succeeded or failed.
                Thread.CurrentThread.CurrentCulture = oldCulture;

            }


            return presetInfo;
          
        }

        /// <summary>
        /// Writes the preset as indented UTF-8 XML, mirroring the element names and nesting that
        /// Load queries. Exceptions are passed on to the caller, and a failed save may leave a
        /// partial file.
        /// </summary>
        public static void Save(FactoryPresetInfo presetInfo, string filepath)
        {
            // The file is created or overwritten as soon as the writer is constructed, which
            // happens before the culture switch and before the try block begins.
            XmlTextWriter writer = new XmlTextWriter(filepath, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            

            // Float and date ToString calls below take no provider, so the invariant culture makes
            // them use the format Load parses; for example, 0.5 is written as "0.5" and not "0,5".
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {

                writer.WriteStartDocument();
                //Preset
                writer.WriteStartElement("preset");
                writer.WriteAttributeString("name", presetInfo.Name);
                // The date is written in the invariant default date format, which Load reads back
                // with Convert.ToDateTime under the invariant culture.
                writer.WriteAttributeString("date", presetInfo.Date.ToString());

                //Device
                writer.WriteStartElement("device");
                // Load reads back only fwver from this element; the type attribute is written, but
                // DeviceType is not restored when loading.
                writer.WriteAttributeString("type", presetInfo.DeviceType.ToString());
                writer.WriteAttributeString("fwver", presetInfo.FwVersion.ToString());


                //Header
                writer.WriteStartElement("header");
                writer.WriteElementString("name", presetInfo.Header.Name);
                writer.WriteElementString("revision", presetInfo.Header.Rev.ToString());
                writer.WriteElementString("guid", presetInfo.Header.Guid.ToString());
                writer.WriteElementString("validity", presetInfo.Header.Validity.ToString());
                writer.WriteElementString("id", presetInfo.Header.Id.ToString());
                writer.WriteEndElement();


                writer.WriteStartElement("attribute");
                writer.WriteElementString("pf", presetInfo.Attribute.Pf.ToString());
                writer.WriteElementString("pow", presetInfo.Attribute.Pow.ToString());
                writer.WriteElementString("impl", presetInfo.Attribute.ImpLow.ToString());
                writer.WriteElementString("imph", presetInfo.Attribute.ImpHi.ToString());
                writer.WriteElementString("type", presetInfo.Attribute.Type.ToString());
                writer.WriteElementString("sens", presetInfo.Attribute.Sensibility.ToString());
                writer.WriteElementString("adjfactor", presetInfo.Attribute.AdjustamentFactor.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("data");
                writer.WriteStartElement("filters");
                // Filters are written in list order, so Load's positional reads rebuild the list
                // in the same order.
                foreach (Filter filtro in presetInfo.Data.Filters)
                {
                    writer.WriteStartElement("filter");
                    writer.WriteElementString("frequency", filtro.Frequency.ToString());
                    writer.WriteElementString("boost", filtro.Boost.ToString());
                    writer.WriteElementString("q", filtro.Q.ToString());
                    // Writes the enum member name, which is the form Enum.Parse in Load expects.
                    writer.WriteElementString("type", filtro.Type.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();


                writer.WriteStartElement("comprms");
                writer.WriteElementString("rmstc", presetInfo.Data.RmsComp.RMSTc.ToString());
                writer.WriteElementString("hold", presetInfo.Data.RmsComp.Hold.ToString());
                writer.WriteElementString("decay", presetInfo.Data.RmsComp.Decay.ToString());
                writer.WriteElementString("curve", presetInfo.Data.RmsComp.Curve.ToString());
                writer.WriteEndElement();


                writer.WriteStartElement("comppeak");
                writer.WriteElementString("hold", presetInfo.Data.PeakComp.Hold.ToString());
                writer.WriteElementString("decay", presetInfo.Data.PeakComp.Decay.ToString());
                writer.WriteElementString("curve", presetInfo.Data.PeakComp.Curve.ToString());
                writer.WriteEndElement();


                writer.WriteElementString("phase", presetInfo.Data.Phase.ToString());
                writer.WriteElementString("delay", presetInfo.Data.Delay.ToString());
                writer.WriteElementString("volume", presetInfo.Data.Volume.ToString());
                writer.WriteEndElement();
                // Closes device, which was left open when header began. Header, attribute and data
                // are therefore all nested inside device, and Load's // queries still find them at
                // that depth.
                writer.WriteEndElement();
                
                writer.WriteEndElement();

                writer.Flush();


            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
                // Close runs in finally, so the writer and file handle are released on failure too.
                writer.Close();
            }
        }

        #endregion
    }
}
