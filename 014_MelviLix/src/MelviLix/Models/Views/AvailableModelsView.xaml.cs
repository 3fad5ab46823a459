/*
 * Code-behind for the available models view, which only loads its markup.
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
    /// Interaction logic for AvailableModelsView.xaml
    /// </summary>
    public partial class AvailableModelsView : UserControl
    {
       
        public AvailableModelsView()
        {
            // Loads the XAML content and connects its named elements.
            this.InitializeComponent();



            
        }
    }
}
