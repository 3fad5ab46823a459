/*
 * Holds view models that group items under a name. The generic presenter has a fixed name and an
 * observable list, which the models tool fills and the view binds to. The device family presenter
 * instead exposes settable Name and DeviceList properties that notify the view when they change.
 */
using System.Collections;
using System.Collections.Generic;
using Caliburn.Micro;
using Core.Framework.Services.Device;
using Core.Framework;

namespace MelviLix.Models.ViewModels
{
	public class FamilyPresenterViewModels<T> : PropertyChangedBase,IFacmilyPresenter<T>
	{

        public FamilyPresenterViewModels() {
            m_Entities = new BindableCollection<T>();
            m_Name = string.Empty;
        }

        public FamilyPresenterViewModels(string name)
        {
            m_Entities = new BindableCollection<T>();
            m_Name = name;
        }

        public FamilyPresenterViewModels(string name,IEnumerable<T> entities)
        {
            // The given sequence is copied into a new collection, and a null sequence throws.
            m_Entities = new BindableCollection<T>(entities);
            m_Name = name;
        }


       public IList<T> Etities { get { return m_Entities; } }
        /// <summary>
        /// Returns the same collection as the typed property, so adds through either interface land
        /// in one list. Adding a value that is not a T through this one throws.
        /// </summary>
        IList IFacmilyPresenter.Etities { get { return m_Entities; } }

        private BindableCollection<T> m_Entities;

        public string Name { get { return m_Name; } }

        private string m_Name;

		
		
	}


    public class DeviceFamilyPresenterViewModels : PropertyChangedBase
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }


        private BindableCollection<GenericDeviceViewModel> _deviceList;

        public BindableCollection<GenericDeviceViewModel> DeviceList
        {
            get { return _deviceList; }
            set
            {

                // This compares references, so assigning the same list object again raises no
                // notification.
                if (_deviceList != value)
                {
                    _deviceList = value;
                    NotifyOfPropertyChange(() => DeviceList);
                }
            }

        }

        public DeviceFamilyPresenterViewModels()
        {
            DeviceList = new BindableCollection<GenericDeviceViewModel>();
        }

    }
}
