/*
 * Container for backstage device view models keyed by a ulong, starting empty.
 */
using System.Collections.Generic;

namespace MyoDAQ.ViewModels.MainWindowBackstage
{
    internal class MainWindowBackStageSettings
    {
        public Dictionary<ulong, Device> Devices { get; set; } = new Dictionary<ulong, Device>();
    }
}
