/*
 * Message keys sent outward; OrbitalMenuCommand posts MenuCommandSelected on the outgoing
 * mediator.
 */
using System.Windows;
using Meltavex.Pacs.OrbitalMenu.ViewModels;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.ViewerMessaging
{
    public enum OrbitalOutgoingMessages
    {
        MenuCommandSelected,
        CollectionChanged,
        OrbitalMenuDefaultPreferencesRequested, 
        MonitorSizeCalculated,
        OnResetRadiusMode
    };
}
