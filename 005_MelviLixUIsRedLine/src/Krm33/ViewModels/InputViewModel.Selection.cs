/*
 * Enumerations for picking one of ten filters and one of four channels; with no explicit values,
 * members number from zero.
 */
using Core.Framework.Plugins;
using Caliburn.Micro;

namespace MelviLix.UIs.RedLine.Krm33.ViewModels
{
    public enum SelectedFilter {
        Filtro1,
        Filtro2,
        Filtro3,
        Filtro4,
        Filtro5,
        Filtro6,
        Filtro7,
        Filtro8,
        Filtro9,
        Filtro10
    }

    public enum SelectedChannel {
        Channel1,
        Channel2,
        Channel3,
        Channel4
    }
}
