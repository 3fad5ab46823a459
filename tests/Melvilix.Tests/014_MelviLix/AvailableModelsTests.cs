/*
 * Checks the models palette against stub device plug-ins that export only a group. The first test
 * feeds in two plug-ins with the same group type and expects a single Groups entry holding one
 * entity. The second publishes group requests on the aggregator the palette was built with and
 * expects each callback to receive a different instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using MelviLix.Models.ViewModels;
using Xunit;

namespace Melvilix.Tests.Models
{
    // Device models and their view models carry WPF-typed events and do not load under Mono: the groups a plug-in exports do.
    public class AvailableModelsTests
    {
        /// <summary>
        /// An empty group: every member returns a fixed value or does nothing, so only its type
        /// matters to the palette.
        /// </summary>
        public class Group : IEntityGroup
        {
            public int Count => 0;
            public string Name => "Group";
            public bool TryAdd(object value) => false;
            public void RemoveAt(int index) { }
            public void Remove(object value) { }
            public bool Contains(object value) => false;
            public int IndexOf(object value) => -1;
            public object this[int index] { get => null; set { } }
            public GroupMode Mode { get; set; }
            public BindableCollection<DeviceWrapperViewModel> DevicesChannelsSchema => null;
            public void InitializeWhitSchema(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode) { }
            public IEnumerator GetEnumerator() { yield break; }
        }

        /// <summary>
        /// Exports no models or view models and one group, under the type code 7.
        /// </summary>
        class Plugin : IDevicePlugin
        {
            public void Initialize() { }
            public IDictionary<object, Type> ExportedModels { get; } = new Dictionary<object, Type>();
            public IDictionary<object, IDictionary<FirmwareVersionRange, Type>> ExportedViewModels { get; } = new Dictionary<object, IDictionary<FirmwareVersionRange, Type>>();
            public IDictionary<object, Type> ExportedGroups { get; } = new Dictionary<object, Type> { { 7, typeof(Group) } };
        }

        // Two plug-ins export the same group type: the palette shows it once, under "Groups".
        [Fact]
        public void PaletteListsEachGroupTypeOnceUnderGroups()
        {
            // Both plug-ins export the Group type under the same key.
            var palette = new ModelsViewModel(new EventAggregator(), new[] { new Plugin(), new Plugin() });

            ((IViewAware)palette).AttachView(new object());

            // The items are read after a view is attached; the single item is the Groups entry.
            Assert.Equal("Groups", palette.Items.Single().Name);
            // Etities holds one Group even though two plug-ins export it.
            Assert.IsType<Group>(palette.Items.Single().Etities.Cast<object>().Single());
        }

        // The workspace import asks for a group by its first member's type code and gets a new instance each time.
        [Fact]
        public void GroupRequestAnswersWithANewGroupOfThatType()
        {
            var events = new EventAggregator();
            var palette = new ModelsViewModel(events, new[] { new Plugin() });
            var answers = new List<object>();
            // Two identical requests are published, each with a callback that appends to answers.
            for (int i = 0; i < 2; i++)
            {
                var request = new AvailableModelsRequest { Command = AvailableModelsCommands.GetGroupIstance };
                // 7 is the key under which Plugin exports its group.
                request.Parameters.Add(AvailableModelsParameters.DeviceType, 7);
                request.Parameters.Add(AvailableModelsParameters.Callback, new Action<object>(answers.Add));
                events.Publish(request);
            }

            // Group does not override Equals, so Distinct compares references: a count of two
            // means two separate instances.
            Assert.Equal(2, answers.OfType<Group>().Distinct().Count());
            // Caliburn.Micro's EventAggregator holds subscribers by weak reference, so the palette
            // is kept alive until both requests have been answered.
            GC.KeepAlive(palette);
        }
    }
}
