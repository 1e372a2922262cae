using System.Collections.Generic;
using System.Linq;
using OBRAZO.CommUpdate;
using OBRAZO.Config;

namespace MyoDAQ.Views.CompleteOverview
{
    /// <summary>
    /// The devices of the overview: the session's devices, and one entry per trace the overview
    /// shows, in the order of its rows.
    /// </summary>
    public class CompleteOverviewDevicesViewModel
    {
        public List<IDevice> AllDevices
        {
            get
            {
                using (var l = new SessionDataLock())
                {
                    return l.D.Devices.Values.ToList();
                }
            }
        }

        public List<CompleteOverviewTracePaneDeviceViewModel> Devices { get; } = new List<CompleteOverviewTracePaneDeviceViewModel>();
    }
}
