/*
 * Tests for saving and loading BlueLine presets and for the byte layout of a model's private data.
 * A preset is saved to a temp file under a German culture and loaded back, and a file that is not
 * a KB preset must load as null. The non-public default-preset lookup is reached by reflection.
 * The private-data round trip runs a static callback inside a separate AppDomain, passing its
 * inputs and results through SetData and GetData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Core.Framework.Services;
using Core.Framework.Utility;
using Core.Modules.UserPrivileges;
using MelviLix.Devices.BlueLine;
using MelviLix.Devices.BlueLine.Presets;
using Xunit;

namespace Melvilix.Tests.BlueLine
{
    using Parameter = global::Core.Framework.Services.Parameter;

    public class BlueLineTests
    {
        [Fact]
        public void PresetSaveThenLoadGivesItBack()
        {
            var info = new KBPresetInfo { Name = "Live", DeviceType = 8, FwVersion = new Version(1, 0), Date = new DateTime(2024, 5, 6, 7, 8, 9) };
            // Among the values are a fraction and a negative number, so any number format that
            // depends on the culture would show up in the comparison below.
            info.DspA.Add(new UIEntityInfo("Input", 12, "MelviLix.UIs.RedLine", Privileges.Root), new List<Parameter> {
                new Parameter(0, 1) { Type = 4, SubType = 17, Value = 1234.5f }, new Parameter(0, 10) { Type = 1, SubType = 4, Value = -3.25f } });
            // The private bytes include 0 and 255, the lowest and highest byte values.
            info.PrivateData = new List<byte> { 1, 2, 0, 255 };
            info.Curves.Add(new KBDevice.CompressorCurve(89, "Curve\\limit+3dB.cmp", "limit+3dB"));
            var path = Path.GetTempFileName();
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1234.5 as "1234,5", so a save or load that depends on the current
            // culture would bring the value back wrong or fail.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                KBPreset.Save(info, path);
                var back = KBPreset.Load(path);
                // Save and Load must leave the thread's culture as they found it.
                Assert.Equal(CultureInfo.GetCultureInfo("de-DE"), Thread.CurrentThread.CurrentCulture);
                Assert.Equal(new object[] { "Live", 8, new Version(1, 0), info.Date }, new object[] { back.Name, back.DeviceType, back.FwVersion, back.Date });
                var ui = back.Uis.Single();
                Assert.Equal(new object[] { "Input", 12, Privileges.Root }, new object[] { ui.Name, ui.Guid, ui.Privilege });
                // The invariant culture keeps the dot in the expected strings. Id is the
                // Parameter's second constructor argument, 1 and 10.
                Assert.Equal(new[] { "1 4 17 1234.5", "10 1 4 -3.25" },
                    back.DspA.Values.Single().Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", p.Id, p.Type, p.SubType, p.Value)));
                Assert.Equal(info.PrivateData, back.PrivateData);
                // Only the curve's Id and name are compared; its file path is not checked.
                Assert.Equal("89 limit+3dB", back.Curves.Select(c => c.Id + " " + c.CurveName).Single());
            }
            finally
            {
                // The culture is restored even when an assertion fails, so later tests on this
                // thread see the original one.
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void AFileThatIsNoKbPresetIsRefused()
        {
            var path = Path.GetTempFileName();
            // The root is a preset, but its device and module content do not form a KB preset, so
            // Load must return null rather than throw.
            File.WriteAllText(path, "<preset name=\"x\" date=\"01/01/2020 00:00:00\" type=\"0\"><device type=\"3\"><module/></device></preset>");
            try { Assert.Null(KBPreset.Load(path)); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Each model the plug-in registers has an embedded default preset, found by the fallback lookup
        /// that Initialize uses, with the model's private block; the KRM33 one lists the input screen (12).
        /// </summary>
        [Theory]
        [InlineData(8, 53, 12)]
        public void EachRegisteredModelHasItsDefaultPreset(int type, int privateSize, int uiGuid)
        {
            // GetDefaultPreset is private and static; the parameter types pick the overload that
            // takes an int device type.
            var byType = typeof(KBPreset).GetMethod("GetDefaultPreset", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(int) }, null);
            var preset = (KBPresetInfo)byType.Invoke(null, new object[] { type });
            Assert.Equal(type, preset.DeviceType);
            Assert.Equal(privateSize, preset.PrivateData.Count);
            Assert.Equal(uiGuid, preset.Uis.Single().Guid);
            Assert.NotEmpty(preset.DspA.Values.Single());
        }

        /// <summary>
        /// The block name is relative to the MelviLix.Devices.BlueLine namespace, and "+" marks a
        /// nested type: Krm33PrivateData inside Krm33Device.
        /// </summary>
        [Theory]
        [InlineData("Krm33Device+Krm33PrivateData", 53)]
        public void PrivateDataBlockRoundTrips(string block, int size)
        {
            // Under Mono, loading a model's nested block type upsets later loads of the device model
            // types (they derive from DeviceBase): the round trip runs in a domain of its own.
            var domain = AppDomain.CreateDomain(block, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The callback runs in the other domain, so the block name goes in and the size
                // and differing fields come out as domain data.
                domain.SetData("block", block);
                domain.DoCallBack(RoundTripPrivateData);
                Assert.Equal(size, (int)domain.GetData("size"));
                // An empty string means no field changed in the round trip.
                Assert.Equal(string.Empty, (string)domain.GetData("differences"));
            }
            finally { AppDomain.Unload(domain); }
        }

        static void RoundTripPrivateData()
        {
            var domain = AppDomain.CurrentDomain;
            var layout = typeof(KBPresetInfo).Assembly.GetType("MelviLix.Devices.BlueLine." + (string)domain.GetData("block"), true);
            var data = Activator.CreateInstance(layout);
            var fields = layout.GetFields();
            // Every other field gets '7' if it is a char, otherwise the first seven characters of
            // its name, e.g. "Firmware" becomes "Firmwar".
            foreach (var field in fields.Where(f => f.Name != "SerialNumber"))
                field.SetValue(data, field.FieldType == typeof(char) ? (object)'7' : field.Name.Substring(0, Math.Min(7, field.Name.Length)));
            // A serial fills its whole 11-byte field.
            layout.GetField("SerialNumber").SetValue(data, Encoding.ASCII.GetBytes("K035A123456"));

            // Both conversion helpers are generic, so each is closed over the layout type before
            // it is invoked.
            var bytes = (byte[])typeof(Utilits).GetMethod("StructureToByteArray").MakeGenericMethod(layout).Invoke(null, new[] { data });
            var back = typeof(Utilits).GetMethod("ByteArrayToStructure").MakeGenericMethod(layout).Invoke(null, new object[] { bytes });
            domain.SetData("size", bytes.Length);
            // StructuralEqualityComparer compares arrays element by element, so the byte[] serial
            // counts as equal by content, not by reference.
            domain.SetData("differences", string.Join(" ", fields.Where(f => !StructuralComparisons.StructuralEqualityComparer.Equals(f.GetValue(data), f.GetValue(back))).Select(f => f.Name)));
        }
    }
}
