/*
 * Exercises three BRD28K preset paths: a preset saved to a file by PresetProvider and loaded back,
 * a preset marshalled to a binary image and read back, and a factory preset written by
 * FactoryPresetProvider and read back through XPath queries. MakePreset builds the same small
 * preset for the first two tests: one UI entity with two DSP A parameters and one DSP B parameter
 * on channel 1, plus V1000 settings. AssertSameParameters then checks that the flattened DSP
 * parameter lists survived. Each file-based test deletes its temporary file in a finally block, so
 * a failing assert leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Framework.Services;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using Xunit;

namespace Melvilix.Tests.BRD28K
{
    public class BRD28KPresetTests
    {
        /// <summary>
        /// Generic so the file test can use the configurable subclass with the same contents. The
        /// values include a fractional float (1000.5) and a negative one (-3.25), so a lossy
        /// conversion on either path shows up as an inequality.
        /// </summary>
        static T MakePreset<T>() where T : Brd28KPresetInfo, new()
        {
            var p = new T { Name = "Live", DeviceType = 77, FwVersion = new Version(1, 2), Date = new DateTime(2020, 5, 6, 7, 8, 9) };
            var ui = new UIEntityInfo("Input", 28);
            p.Uis.Add(ui);
            p.DspA.Add(ui, new Dictionary<Channel, List<Parameter>> { { new Channel(1, "1"), new List<Parameter> {
                new Parameter(0, 3) { Type = 4, SubType = 1, Value = 1000.5f }, new Parameter(0, 4) { Type = 4, SubType = 2, Value = -3.25f } } } });
            p.DspB.Add(ui, new Dictionary<Channel, List<Parameter>> { { new Channel(1, "1"), new List<Parameter> {
                new Parameter(1, 200) { Type = 15, SubType = 0, Value = 1f } } } });
            p.V1000Info.Mode = V1000Mode.Delay; p.V1000Info.Delay = 12.5f; p.V1000Info.Delay2 = 3f; p.V1000Info.Preset = 7;
            return p;
        }

        /// <summary>
        /// Projects each parameter to an anonymous object, which has value equality, so the
        /// parameter classes need not override Equals. The sequences are compared element by
        /// element, so the order of parameters must also be kept.
        /// </summary>
        static void AssertSameParameters(Brd28KPresetInfo a, Brd28KPresetInfo b)
        {
            foreach (var pair in new[] { Tuple.Create(a.GetDspAParameter(), b.GetDspAParameter()), Tuple.Create(a.GetDspBParameter(), b.GetDspBParameter()) })
                Assert.Equal(pair.Item1.Select(x => new { x.Id, x.Type, x.SubType, x.Value }), pair.Item2.Select(x => new { x.Id, x.Type, x.SubType, x.Value }));
        }

        [Fact]
        public void PresetFileSavesAndLoadsBackAndRefusesOtherFiles()
        {
            // FIR filters cannot be built under Mono (012's FIRFilter holds WPF-typed components);
            // the output configurations take their place here.
            var preset = MakePreset<Brd28KConfigurablePresetInfo>();
            // Gives output configurations 2 and 3 distinct non-default bytes, checked after
            // loading as 5, 2 and 9.
            preset.Configurations[2].SpeakerGuid = 5; preset.Configurations[2].Quantity = 2; preset.Configurations[3].SpeakerPresetId = 9;
            // GetTempFileName creates the file at once; the finally block deletes it whatever the
            // asserts do.
            preset.FilePath = Path.GetTempFileName();
            try
            {
                PresetProvider.Save(preset);
                var loaded = PresetProvider.Load<Brd28KConfigurablePresetInfo>(preset.FilePath);
                Assert.NotNull(loaded);
                // One assert over object arrays covers the mixed header types. Date is compared
                // with the full original value, so the seconds (9) must come back too.
                Assert.Equal(new object[] { "Live", 77, new Version(1, 2), preset.Date }, new object[] { loaded.Name, loaded.DeviceType, loaded.FwVersion, loaded.Date });
                AssertSameParameters(preset, loaded);
                Assert.Equal(new object[] { V1000Mode.Delay, 12.5f, 3f, 7 }, new object[] { loaded.V1000Info.Mode, loaded.V1000Info.Delay, loaded.V1000Info.Delay2, loaded.V1000Info.Preset });
                Assert.Equal(new byte[] { 5, 2, 9 }, new[] { loaded.Configurations[2].SpeakerGuid, loaded.Configurations[2].Quantity, loaded.Configurations[3].SpeakerPresetId });

                // The file is now well-formed XML that is not a preset. Load must return null for
                // it rather than throw, checked here through the base preset type.
                File.WriteAllText(preset.FilePath, "<notapreset/>");
                Assert.Null(PresetProvider.Load<Brd28KPresetInfo>(preset.FilePath));
            }
            finally { File.Delete(preset.FilePath); }
        }

        [Fact]
        public void BinaryImageIs6144BytesAndReadsBack()
        {
            var asm = typeof(BRD28KPresetTests).Assembly;
            // Uses the base preset type, since the binary image has no output configurations to
            // check.
            var preset = MakePreset<Brd28KPresetInfo>();
            // A parameter with no type (type and subtype 0) has no table entry; its value is kept.
            preset.DspA.Values.Single().Values.Single().Add(new Parameter(0, 5) { Type = 0, SubType = 0, Value = 2f });
            var image = DevicePresetMarshaller.FromPresetInfoToBinary(preset, asm);
            Assert.Equal(6144, image.Length);
            // DSP A table: id 3 at address 259 (0x0103), type 4, subtype 1, after the 64-byte header.
            Assert.Equal(new byte[] { 0, 3, 1, 3, 4, 1 }, image.Skip(64).Take(6));
            // Device type 77 and firmware 1.2 are passed in by the caller, while the name "Live"
            // and the parameters come back from the image itself.
            var back = DevicePresetMarshaller.FromBinaryToPresetInfo<Brd28KPresetInfo>(image, 77, new Version(1, 2), asm);
            Assert.Equal("Live", back.Name);
            // The typeless parameter with value 2 is part of the DSP A list, so it must come back
            // with the same id and value.
            AssertSameParameters(preset, back);
            Assert.Equal(V1000Mode.Delay, back.V1000Info.Mode);
            Assert.Equal(7, back.V1000Info.Preset);
        }

        [Fact]
        public void FactoryPresetFileKeepsChannelSettings()
        {
            // Three filters of different types, both compressors, delay, phase and volume all get
            // non-default values, so each XML field can be told apart.
            var preset = new FactoryPresetInfo { Name = "Factory", FwVersion = new Version(2, 3), Date = new DateTime(2021, 1, 2) };
            preset.Header.Name = "Spk"; preset.Header.Id = 2; preset.Header.Guid = 9;
            preset.Data.Filters.Add(new Filter { Frequency = 80, Boost = -3, Q = 0.7f, Type = FilterType.LOWSHELF });
            preset.Data.Filters.Add(new Filter { Frequency = 1000, Boost = 2.5f, Q = 1.41f, Type = FilterType.PEQ });
            preset.Data.Filters.Add(new Filter { Frequency = 40, Boost = 0, Q = 0.5f, Type = FilterType.FIRSTORDERHIGHPASS });
            preset.Data.RmsComp.RMSTc = 0.2f; preset.Data.RmsComp.Hold = 5; preset.Data.RmsComp.Decay = 1.5f; preset.Data.RmsComp.Curve = 3;
            preset.Data.PeakComp.Hold = 2; preset.Data.PeakComp.Decay = 0.5f; preset.Data.PeakComp.Curve = 4;
            preset.Data.Delay = 480; preset.Data.Phase = 1; preset.Data.Volume = -6;
            var path = Path.GetTempFileName();
            try
            {
                // Load names MessageBox (PresentationFramework), which Mono cannot compile, so the
                // file is read here with the queries and parsing Load uses.
                FactoryPresetProvider.Save(preset, path);
                var x = new global::Core.Framework.Utility.XPathManager(path);
                // Version(2, 3) has two components, so its text is "2.3".
                Assert.Equal(new object[] { "Factory", "2.3", "Spk", "2", "9" }, new[] { "//preset/@name", "//preset/device/@fwver", "//header/name", "//header/id", "//header/guid" }.Select(q => x.GetData(q)));
                var types = x.GetAllData("//data/filters/filter/type").Cast<string>().Select(t => (FilterType)Enum.Parse(typeof(FilterType), t));
                Assert.Equal(preset.Data.Filters.Select(f => f.Type), types);
                // XPath indexes from 1, so filter[2] is the second filter added: 1000 Hz with Q
                // 1.41.
                Assert.Equal(new object[] { "0.2", "5", "1.5", "3", "2", "0.5", "4", "480", "1", "-6", "1000", "1.41" },
                    new[] { "comprms/rmstc", "comprms/hold", "comprms/decay", "comprms/curve", "comppeak/hold", "comppeak/decay", "comppeak/curve", "delay", "phase", "volume", "filters/filter[2]/frequency", "filters/filter[2]/q" }
                        .Select(q => x.GetData("//data/" + q)));

                // A preset that cannot be written (no firmware version) is an error to the caller.
                preset.FwVersion = null;
                // ThrowsAny passes for any exception type, derived ones included, so this pins
                // only that Save fails.
                Assert.ThrowsAny<Exception>(() => FactoryPresetProvider.Save(preset, path));
            }
            finally { File.Delete(path); }
        }
    }
}
