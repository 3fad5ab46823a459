/*
 * Code-behind for the KHGroup Tuning control; it only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.Concert.Views.KHGroup
{
    public partial class Tuning : UserControl 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Tuning()
        {
            InitializeComponent();
        }
    }
}
