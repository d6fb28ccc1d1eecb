/*
 * Holds the hardware facts used for power estimates: a baseboard product string, a processor name,
 * a power-supply flag and a collection of monitors. Each monitor carries a name and a CRT or LCD
 * type string. The types only store values; DeviceInventoryManager fills them from WMI, and the
 * caller sets the power-supply flag separately. Every field starts at its default, so Monitors
 * stays null until a collection is assigned.
 */
using System.Management;
using System.Collections.ObjectModel;
using Seltenix.StarGate.SDK;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// A named Collection&lt;MonitorInventory&gt;, so the monitor list can be exposed as its own
    /// type; it adds no behavior beyond the base collection.
    /// </summary>
    public class MonitorsCollection : System.Collections.ObjectModel.Collection<DeviceInventory.MonitorInventory>
    {
        public MonitorsCollection()
        {
        }
    }

    public class DeviceInventory
    {

        #region instance variable

        private string _baseBoardID;
        private string _processorName;

        /// <summary>
        /// DeviceInventoryManager does not fill this; EcoTool copies it from the saved user
        /// setting.
        /// </summary>
        private bool _psu80Plus;
        
        private MonitorsCollection _monitors;

        #endregion

        #region Class MonitorInventory

        //to hold the devices inventory
        public class MonitorInventory
        {


            private string monitorType;

            private string monitorName;

            #region Constructor

            public MonitorInventory()
            {

            }

            #endregion

            #region Instance Attributes

            public string MonitorType
            {
                get
                {
                    return monitorType;
                }
                set
                {
                    monitorType = value;
                }
            }

            public string MonitorName
            {
                get
                {
                    return monitorName;
                }
                set
                {
                    monitorName = value;
                }
            }

            #endregion

        }

        #endregion

        #region Constructor

        public DeviceInventory()
        {
        }

        #endregion

        #region Instance varibles

        #region baseBoard


        public string BaseBoardID
        {
            get
            {
                return _baseBoardID;
            }
            set
            {
                _baseBoardID = value;

            }
        }

        #endregion

        #region Processor

        public string ProcessorName
        {
            get
            {
                return _processorName;
            }
            set
            {
                _processorName = value;
            }
        }

        #endregion

        #region PSU
        public bool PSU80Plus
        {
            get
            {
                return _psu80Plus;
            }
            set
            {
                _psu80Plus = value;
            }
        }
        #endregion

        #region Monitors

        /// <summary>
        /// Null until assigned, so code that enumerates it, such as EcoTool's enqueue loop, needs
        /// GetDeviceInventory to have set it first.
        /// </summary>
        public MonitorsCollection Monitors
        {
            get
            {
                return _monitors;
            }
            set
            {
                _monitors = value;
            }
        }

        #endregion
        #endregion

    }


}
