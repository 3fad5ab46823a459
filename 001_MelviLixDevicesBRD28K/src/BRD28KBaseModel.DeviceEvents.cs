/*
 * Exposes the device model's completion and progress notifications as public events whose
 * subscriber lists live in private delegate fields. Each event's explicit add and remove accessors
 * only combine or remove a handler on its own field, so outside code can subscribe and unsubscribe
 * while members of this class can invoke the fields directly. Operations such as preset import and
 * export, firmware updates, LCD settings, ADC reads and compressor curve loading each get a
 * separate event.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Caliburn.Micro;

using Core.Framework;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using System.Windows;

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        /// <summary>
        /// Each field holds the handler list for one event. Adding or removing a handler replaces
        /// the delegate instance. A field is null until the first handler is added and again after
        /// the last one is removed, so any code invoking it must check for null first.
        /// </summary>
        EventHandler<ImportConfigurationCompletedEventArgs> fk;
        EventHandler<ExportPresetCompletedEventArgs> fl;
        EventHandler<ImportPresetCompletedEventArgs> fm;
        EventHandler<GetFirmwareVersionCompletedEventArgs> fn;
        /// <summary>
        /// These five share one delegate type but are separate lists. In order, fo, fp, fq, fr and
        /// fs back the LCD auto power off, LCD on, LCD off, MCU firmware and DSP firmware events,
        /// so a handler on one is not called for the others.
        /// </summary>
        EventHandler<SetParameterCompletedEventArgs> fo, fp, fq, fr, fs;
        EventHandler<PresetLoadedSavedEventArgs> ft;
        EventHandler<LoadCompressorCurveCompletedEventArgs> fu;
        EventHandler fv;
        EventHandler<PresetLoadedSavedEventArgs> fw;
        EventHandler<PresetValidityCompletedEventArgs> fx, fy;
        EventHandler<AdcReadCompletedEventArgs> fz;
        /// <summary>
        /// Progress events carry the WPF old-and-new value pair: whole numbers for preset
        /// operations here, doubles for firmware updates on the next line.
        /// </summary>
        EventHandler<RoutedPropertyChangedEventArgs<Int32>> ga;
        EventHandler<RoutedPropertyChangedEventArgs<Double>> gb;
        EventHandler<ReadDataBlockEventArgs> gc;

        public event EventHandler<ImportConfigurationCompletedEventArgs> ImportConfigurationCompleted
        {
            add { fk += value; }
            remove { fk -= value; }
        }
        public event EventHandler<ExportPresetCompletedEventArgs> ExportPresetCompleted
        {
            add { fl += value; }
            remove { fl -= value; }
        }
        public event EventHandler<ImportPresetCompletedEventArgs> ImportPresetCompleted
        {
            add { fm += value; }
            remove { fm -= value; }
        }
        public event EventHandler<GetFirmwareVersionCompletedEventArgs> GetFwVersionCompleted
        {
            add { fn += value; }
            remove { fn -= value; }
        }
        public event EventHandler<SetParameterCompletedEventArgs> SetLcdAutoPowerOffCompleted
        {
            add { fo += value; }
            remove { fo -= value; }
        }
        public event EventHandler<SetParameterCompletedEventArgs> SetLcdOnCompleded
        {
            add { fp += value; }
            remove { fp -= value; }
        }
        public event EventHandler<SetParameterCompletedEventArgs> SetLcdOffCompleted
        {
            add { fq += value; }
            remove { fq -= value; }
        }
        public event EventHandler<SetParameterCompletedEventArgs> McuFwUpdateCompleted
        {
            add { fr += value; }
            remove { fr -= value; }
        }
        public event EventHandler<SetParameterCompletedEventArgs> DspFwUpdateCompleted
        {
            add { fs += value; }
            remove { fs -= value; }
        }
        public event EventHandler<PresetLoadedSavedEventArgs> ResourceUpdateCompleted
        {
            add { ft += value; }
            remove { ft -= value; }
        }
        public event EventHandler<LoadCompressorCurveCompletedEventArgs> CompressorCurveLoaded
        {
            add { fu += value; }
            remove { fu -= value; }
        }
        /// <summary>
        /// Initializing uses the plain EventHandler, so subscribers receive EventArgs with no typed
        /// payload.
        /// </summary>
        public event EventHandler Initializing
        {
            add { fv += value; }
            remove { fv -= value; }
        }
        /// <summary>
        /// PresetEraseComplete uses the same argument type as ResourceUpdateCompleted but keeps its
        /// own list in fw.
        /// </summary>
        public event EventHandler<PresetLoadedSavedEventArgs> PresetEraseComplete
        {
            add { fw += value; }
            remove { fw -= value; }
        }
        public event EventHandler<PresetValidityCompletedEventArgs> CheckPresetValidityCompleted
        {
            add { fx += value; }
            remove { fx -= value; }
        }
        /// <summary>
        /// This event and CheckPresetValidityCompleted share an argument type, but their handlers
        /// stay apart in fy and fx.
        /// </summary>
        public event EventHandler<PresetValidityCompletedEventArgs> SetPresetValidityCompleted
        {
            add { fy += value; }
            remove { fy -= value; }
        }
        public event EventHandler<AdcReadCompletedEventArgs> ReadAdcCompleted
        {
            add { fz += value; }
            remove { fz -= value; }
        }
        public event EventHandler<RoutedPropertyChangedEventArgs<Int32>> PresetOperationProgressChanged
        {
            add { ga += value; }
            remove { ga -= value; }
        }
        public event EventHandler<RoutedPropertyChangedEventArgs<Double>> FirmwareUpdateProgressChanged
        {
            add { gb += value; }
            remove { gb -= value; }
        }
        /// <summary>
        /// gc is the only field here with ReadDataBlockEventArgs, and it backs this event.
        /// </summary>
        public event EventHandler<ReadDataBlockEventArgs> LcdReadCompleted
        {
            add { gc += value; }
            remove { gc -= value; }
        }

    }
}
