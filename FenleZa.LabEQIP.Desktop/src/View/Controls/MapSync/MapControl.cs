/*
 * Map control that decides between online and cache-only tile access once, at construction, by
 * pinging a host. On load it imports every .gmdb tile cache file in the application's maps folder
 * into the shared GMap.NET cache and redraws after each successful import. Dragging uses the left
 * mouse button.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync
{
    public class MapControl : GMapControl
    {
        public MapControl()
        {
            Manager.Mode = PingNetwork() ? AccessMode.ServerAndCache : AccessMode.CacheOnly;
            DragButton = MouseButton.Left;
            Loaded += Map_Loaded;
        }

        /// <summary>
        /// Sends one 1-byte ping with a 4000 ms timeout and treats any exception as no network. It
        /// runs synchronously inside the constructor, so creating the control can wait that long.
        /// </summary>
        private static bool PingNetwork()
        {
            bool isNetworkAvailable;
            using (var ping = new Ping())
            {
                var smallBuffer = new Byte[1];
                try
                {
                    var pingReply = ping.Send("pingtest.com", 4000, smallBuffer);
                    isNetworkAvailable = (pingReply.Status == IPStatus.Success);
                }
                catch (Exception)
                {
                    isNetworkAvailable = false;
                }
            }
            return isNetworkAvailable;
        }

        private void Map_Loaded(object sender, RoutedEventArgs e)
        {
            var appDataFolderManager = SimpleIoc.Default.GetInstance<IAppDataFolderManager>();
            var mapsFiles = Directory.GetFiles(appDataFolderManager.MapsFolder, "*.gmdb");
            foreach (var mapsFile in mapsFiles)
            {
                var imported = Singleton<GMaps>.Instance.ImportFromGMDB(mapsFile);
                if (imported)
                {
                    ReloadMap();
                }
            }
        }

        public bool ZoomAndCenter()
        {
            return ZoomAndCenterMarkers(null);
        }
    }
}
