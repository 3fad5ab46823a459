/*
 * Contracts for looking up device and UI metadata and for grouping entities. IDataProvider answers
 * free-form queries. It maps device or group types to assemblies, UI entity lists and DSP
 * addresses, with overloads that narrow the results by Privileges or to presettable entities.
 * IEntityGroup is an indexable, untyped collection with a GroupMode and a device channel schema.
 * IEntityGroup<T> layers typed members over it and uses new to hide the object-based TryAdd,
 * indexer and enumerator.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Core.Modules.UserPrivileges;

namespace Core.Framework.Services
{
    public interface IDataProvider
    {
        Object GetData(string query);
        String GetGroupAssemblyFromDeviceType(Int32 type);
        IEnumerable<UIEntityInfo> GetUIEntityInfoForGroup(int type);
        IEnumerable<UIEntityInfo> GetUIEntityInfoForDevice(int type);
        //FILTRA PER PRIVILEGI
        IEnumerable<UIEntityInfo> GetUIEntityInfoForDevice(int type, Privileges privileges);
        //PRENDE SOLO QUELLE PRESETTABILI
        IEnumerable<UIEntityInfo> GetPresettableUIEntityInfoForDevice(int type);

        IEnumerable<UIEntityInfo> GetPresettableUIEntityInfoForDevice(int type, Privileges privileges);
        
        String GetAssemblyForGroupUI(uint groupType, Int32 uiGuid);
        String GetAssemblyForDeviceUI(uint deviceType, UInt32 uiGuid);

        IList<Object> GetAllData(string query);
        IEnumerable<int> GetAddressForDeviceUI(int type, string uiname, int dspid);
    }

    public enum GroupMode
    {
        /// <summary>
        /// None is the last member, so default(GroupMode) is Input rather than None.
        /// </summary>
        Input, Output, None
    }

    public interface IEntityGroup : System.Collections.IEnumerable
    {
        int Count { get;}
        string Name { get;}

        bool TryAdd( Object value );
        void RemoveAt( int index );
        void Remove( Object value );
        Boolean Contains( Object value );
        int IndexOf( Object value );

        Object this[int index] { get; set; }
        GroupMode Mode { get; set; }

        BindableCollection<DeviceWrapperViewModel> DevicesChannelsSchema { get; }
        /// <summary>
        /// Takes a map from each device view model to an Int32-keyed string table, together with
        /// the GroupMode to apply.
        /// </summary>
        void InitializeWhitSchema( Dictionary<GenericDeviceViewModel, Dictionary<Int32, String>> schema, GroupMode mode );
    }

    public interface IEntityGroup<T> : IEntityGroup, IEnumerable<T>
    {
        bool CanAdd( T value );
        new bool TryAdd( T value );
        void Remove( T value );
        Boolean Contains( T value );
        int IndexOf( T value );

        new T this[int index] { get; set; }
        new IEnumerator<T> GetEnumerator();
    }
}
