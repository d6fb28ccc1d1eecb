/*
 * Gathers hardware details through WMI in two steps. Initialize runs five instance queries and
 * keeps the result collections, and GetDeviceInventory later walks the baseboard, processor and
 * monitor results to build a DeviceInventory. Each query has its own try, so one failing class
 * does not stop the others; a failure calls EcoToolForm.SignalShutdown and leaves that collection
 * null. Initialize must run before GetDeviceInventory, which asserts the loaded flag.
 */
using Microsoft.Win32;
using System;
using System.Management;
using Seltenix.StarGate.SDK;




namespace Seltenix.EcoTool
{
    #region DeviceInventoryManager class
    /// <summary>
    /// Class to detect the devices and their attributes
    /// </summary>

    public class DeviceInventoryManager
    {

        #region Instance Variables
        ManagementClass processorClass;
        ManagementObjectCollection processerCollection;

        ManagementClass hddClass;
        ManagementObjectCollection hddCollection;

        ManagementClass monitorsClass;
        ManagementObjectCollection monitorsCollection;

        ManagementClass systemClass;
        ManagementObjectCollection systemCollection;

        ManagementClass baseboardClass;
        ManagementObjectCollection baseboardCollection;

        /// <summary>
        /// Set at the end of LoadWMIInformation even when queries failed, so it records that
        /// loading ran, not that it succeeded.
        /// </summary>
        bool inventoryLoaded;

        #endregion
        #region constructors

        public DeviceInventoryManager() {

        }

        #endregion

        #region exposed methods

        public void Initialize() {
            LoadWMIInformation();
        }
        #endregion

        #region private methods

        private void LoadWMIInformation() {
            // The outer catch swallows anything the inner handlers themselves throw, so the loaded
            // flag below is still set.
            try {
                //get local CPU info
                try {
                    processorClass = new ManagementClass("Win32_processor");
                    processerCollection = processorClass.GetInstances();
                } catch (Exception) {
                    EcoToolForm.SignalShutdown();
                }




                try {
                    //get local HDD info
                    hddClass = new ManagementClass("Win32_DiskDrive");
                    hddCollection = hddClass.GetInstances();
                } catch (Exception) {
                    EcoToolForm.SignalShutdown();
                }


                //get local Monitor info
                try {
                    monitorsClass = new ManagementClass("Win32_DesktopMonitor");
                    monitorsCollection = monitorsClass.GetInstances();
                } catch (Exception) {
                    EcoToolForm.SignalShutdown();
                }


                //get system stuff
                try {
                    systemClass = new ManagementClass("Win32_ComputerSystemProduct");
                    systemCollection = systemClass.GetInstances();
                } catch (Exception) {
                    EcoToolForm.SignalShutdown();
                }

                try {
                    //get baseboard stuff
                    baseboardClass = new ManagementClass("Win32_Baseboard");
                    baseboardCollection = baseboardClass.GetInstances();
                } catch (Exception) {
                    EcoToolForm.SignalShutdown();
                }


            } catch (Exception) {
            }

            inventoryLoaded = true;
        }

        public DeviceInventory GetDeviceInventory() {

            AssertHelper.Check(inventoryLoaded);
            DeviceInventory deviceInventory = new DeviceInventory();

            //process the Baseboard WMI
            foreach (ManagementObject baseboardPropertyInstance in baseboardCollection) {
                try {
                    deviceInventory.BaseBoardID = baseboardPropertyInstance["Product"].ToString();
                } catch (Exception) {
                }
            }


            // Same rule as the baseboard: the last processor with a readable Name is kept, so a
            // multi-socket machine reports only one name.
            foreach (ManagementObject processerPropertyInstance in processerCollection) {
                try {
                    deviceInventory.ProcessorName = processerPropertyInstance["Name"].ToString();
                } catch (Exception) {
                }
            }



            //process the Monitor WMI
            MonitorsCollection monitors = new MonitorsCollection();
            DeviceInventory.MonitorInventory monitor;

            // Each monitor instance adds exactly one entry, even when its name cannot be read and
            // stays null.
            foreach (ManagementObject monitorInstance in monitorsCollection) {

                monitor = new DeviceInventory.MonitorInventory();

                try {
                    monitor.MonitorName = monitorInstance["Name"].ToString();
                } catch (Exception) {
                }

                //the type of the monitor
                int displayType = Convert.ToInt16(monitorInstance["DisplayType"]);
                if (displayType == 2 || displayType == 3) {
                    monitor.MonitorType = "CRT";
                } else {
                    monitor.MonitorType = "LCD";
                }

                monitors.Add(monitor);
            }

            deviceInventory.Monitors = monitors;
            return deviceInventory;
        }
        #endregion

    }
    #endregion
}
