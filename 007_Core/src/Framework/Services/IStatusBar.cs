/*
 * Status bar whose single settable text is Message.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Core.Framework.Services
{
    public interface IStatusBar
    {
        String Message { get; set; }
    }
}
