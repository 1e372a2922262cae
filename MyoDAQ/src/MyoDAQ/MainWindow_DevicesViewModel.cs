/*
 * View-model for one device row in the main window, holding a numeric device identifier, a display
 * name that notifies bound controls, and a command property.
 */
using Newtonsoft.Json;
using System.Windows;
using Telerik.Windows.Controls;
using System.Net.Sockets;
using Google.FlatBuffers;
using static Google.FlatBuffers.FlatBufferConstants;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using OBRAZO;
using PELRETO;
using System.Buffers.Binary;
using System.Numerics;
using PELRETO.Flatbuffers;
using System.Security.Cryptography;
using Dahomey.Cbor.ObjectModel;
using System.Windows.Controls;
using OBRAZO.Config;
using static MyoDAQ.MainWindow;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

using Microsoft.Win32;

using System.Drawing.Printing;

namespace MyoDAQ
{
    public class MainWindow_DevicesViewModel : NotifyPropertyChanged
    {

        public ulong DeviceId { get; set; }

        private string _name;
        /// <summary>
        /// Every set raises a change notification, even when the value is unchanged, while DeviceId
        /// and OpenTraceCommand raise none.
        /// </summary>
        public string Name { get => _name; set { _name = value; OnNotifyPropertyChanged(nameof(Name)); } }

        
        public ICommand OpenTraceCommand { get; set; }

    }
}
