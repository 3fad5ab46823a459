using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Caliburn.Micro;
using MelviLix.SpeakerDeck;
using MelviLix.SpeakerDeck.ViewModels;
using Xunit;

namespace Melvilix.Tests.SpeakerDeck
{
    public class WorkspaceFileTests
    {
        // A deck entity as the deck hands it to Export (DeckEntityViewModel<T> holds a WPF-typed method and does not load under Mono).
        class Entity : Screen, IDeckEntity
        {
            public bool IsSelected { get; set; }
            public Guid ID { get; } = Guid.NewGuid();
            public Guid ParentID { get; set; }
            public bool IsGroup { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public int ZIndex { get; set; }
            public double Height { get; set; }
            public double Width { get; set; }
            public object Content { get; set; }
        }

        // Export zips workspace.xml at the root of the .kfrw (devices need WPF-typed models, so a label stands in for the items).
        [Fact]
        public void ExportWritesWorkspaceXmlIntoTheKfrw()
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".kfrw");
            var label = new Entity { Content = new LabelViewModel { Label = "Front" }, X = 10, Y = 20 };

            Assert.Equal(SpeakerDeckPresetResult.SuccesfullExported, SpeakerDeckPresetProvider.Export(file, new IDeckEntity[] { label }).Result);
            using (var zip = Ionic.Zip.ZipFile.Read(file))
            using (var xml = new MemoryStream())
            {
                zip["workspace.xml"].Extract(xml);
                xml.Position = 0;
                var item = XDocument.Load(xml).Root.Element("designeritem");
                Assert.Equal(new[] { "10", "20", "Front" }, new[] { (string)item.Attribute("x"), (string)item.Attribute("y"), (string)item.Element("label").Attribute("text") });
            }
            File.Delete(file);
        }

        // Import resolves each device's preset src inside the unpacked folder (Read itself holds WPF types
        // and does not load under Mono, so the check is called as Read calls it).
        [Theory]
        [InlineData("a1b2c3d4.xyz", true)]
        [InlineData("../outside.xyz", false)]
        [InlineData("../{0}x/sibling.xyz", false)]
        public void PresetPathOutsideTheUnpackedFolderIsRefused(string src, bool inside)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var getPresetFile = typeof(SpeakerDeckPresetProvider).GetMethod("GetPresetFile", BindingFlags.NonPublic | BindingFlags.Static);
            var name = string.Format(src, Path.GetFileName(folder));

            if (inside)
                Assert.Equal(Path.Combine(folder, name), ((FileInfo)getPresetFile.Invoke(null, new object[] { folder, name })).FullName);
            else
                Assert.IsType<InvalidDataException>(Assert.Throws<TargetInvocationException>(() => getPresetFile.Invoke(null, new object[] { folder, name })).InnerException);
        }
    }
}
