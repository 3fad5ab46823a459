/*
 * Code-behind for the models view, which Caliburn pairs with ModelsViewModel by naming convention.
 * It only loads its markup.
 */
using System.Windows.Controls;
using System.Windows;
using Core.Framework.Menus;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;

namespace MelviLix.Models.Views
{
    /// <summary>
    /// Interaction logic for ModelsView.xaml
    /// </summary>
    public partial class ModelsView : UserControl
    {
       
        public ModelsView()
        {
            // Loads the XAML content, which the view model then binds to.
            this.InitializeComponent();


        }
    }
}
