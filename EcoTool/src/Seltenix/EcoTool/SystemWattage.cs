/*
 * Estimates the idle wattage of the computer and its monitors from two optional XML tables next to
 * the executable, SystemWattage.xml and MonitorWattage.xml. Initialize must be called first to
 * load them. A missing file clears its availability flag, and the stock values are then used (87 W
 * per system, 33 W per monitor). System lookups try a baseboard substring plus processor match,
 * then an exact baseboard-only row, then the stock figure. Monitor lookups add one value per
 * monitor, matched by model substring.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace Seltenix.EcoTool {
	class SystemWattage {

		private DataSet dataSet;
		private DataSet dataSetMonitor;
		/// <summary>
		/// Cleared only when the file is absent; lookups then fall back to the stock values.
		/// </summary>
		private bool dataSetAvailable = true;
		private readonly double stockSystemWattage = 87;
		private readonly double stockMonitorWattage = 33;
		private bool dataSetAvailableMonitor = true;

		public SystemWattage() {

		}

		public void Initialize() {
			LoadDataSet();

		}

		private void LoadDataSet() {
			dataSet = new System.Data.DataSet();
			dataSetMonitor = new DataSet();

			FileStream fs = null;

			string appPath = Path.GetDirectoryName(Application.ExecutablePath);
			if (!appPath.EndsWith("\\")) {
				appPath += "\\";
			}

			// Only a missing file is tolerated; any other read error propagates out of Initialize.
			try {
				fs = new FileStream(appPath + "SystemWattage.xml", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				dataSet.ReadXml(fs, XmlReadMode.InferSchema);
			} catch (System.IO.FileNotFoundException) {
				dataSetAvailable = false;
			} catch (Exception) {
				throw;
			} finally {
				if (fs != null) {
					fs.Close();
				}
			}

			try {
				fs = new FileStream(appPath + "MonitorWattage.xml", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				dataSetMonitor.ReadXml(fs, XmlReadMode.InferSchema);
			} catch (System.IO.FileNotFoundException) {
				// user may not supply this file
				dataSetAvailableMonitor = false;
			} catch (Exception) {
				throw;
			} finally {
				if (fs != null) {
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Doubles single quotes so the value stays inside a quoted DataTable filter literal, e.g.
		/// O'Neil becomes O''Neil.
		/// </summary>
		private static string EscapeFilterValue(string value) {
			if (value == null) {
				return null;
			}
			return value.Replace("'", "''");
		}

		/// <summary>
		/// For LIKE patterns, wildcard and bracket characters are wrapped in brackets so they match
		/// literally, and quotes are doubled, e.g. A*B' becomes A[*]B''.
		/// </summary>
		private static string EscapeLikeValue(string value) {
			if (value == null) {
				return null;
			}
			StringBuilder escaped = new StringBuilder(value.Length);
			foreach (char c in value) {
				if (c == '*' || c == '%' || c == '[' || c == ']') {
					escaped.Append('[').Append(c).Append(']');
				} else if (c == '\'') {
					escaped.Append("''");
				} else {
					escaped.Append(c);
				}
			}
			return escaped.ToString();
		}

		/// <summary>
		/// Selects rows whose WMI_Baseboard contains the board ID and whose PSU_Type matches,
		/// ordered by WMI_Baseboard. It returns the Idle value of the first row whose Proc_WMI text
		/// occurs in the processor name, e.g. processor Core i5-650 matches a row with Proc_WMI
		/// i5-650.
		/// </summary>
		public double GetSystemWattUsage(DeviceInventory deviceInventory) {
			string PSU;

			if (deviceInventory.PSU80Plus) {
				PSU = "80+";
			} else
				PSU = "STD";

			if (dataSetAvailable) {
				string filter;
				filter = "WMI_Baseboard LIKE '%" + EscapeLikeValue(deviceInventory.BaseBoardID) + "%' AND PSU_Type = '" + PSU + "'";
				DataRow[] rows = dataSet.Tables[0].Select(filter, "WMI_Baseboard", DataViewRowState.CurrentRows);
				if (rows != null) {
					foreach (DataRow row in rows) {
						DataColumn column;
						column = row.Table.Columns["Proc_WMI"];
						string processorWMI = row[column].ToString();

						if (deviceInventory.ProcessorName.Contains(processorWMI)) {
							column = row.Table.Columns["Idle"];
							string idle = row[column].ToString();
							double systemWattage = Convert.ToDouble(idle);
							return systemWattage;
						}
					}
				}
			}

			// couldn't find a match, so revert to simple function
			return GetSystemWattUsageSimple(deviceInventory.BaseBoardID, PSU);
		}

		/// <summary>
		/// Exact baseboard match restricted to rows whose Proc_WMI is '-', i.e. board-only entries;
		/// the first such row's Idle value replaces the 87 W default.
		/// </summary>
		public double GetSystemWattUsageSimple(string baseBoardID, string powerSupplyType) {
			double systemWattage = stockSystemWattage;

			if (dataSetAvailable) {
				string filter = "WMI_Baseboard = '" + EscapeFilterValue(baseBoardID) + "' AND Proc_WMI = '-' AND PSU_Type = '" + EscapeFilterValue(powerSupplyType) + "'";
				DataRow[] baseboardOnlyRow = dataSet.Tables[0].Select(filter, "WMI_Baseboard", DataViewRowState.CurrentRows);
				if (baseboardOnlyRow.Length > 0) {
					DataColumn column = baseboardOnlyRow[0].Table.Columns["Idle"];
					DataRow row = baseboardOnlyRow[0];
					string idle = row[column].ToString();
					systemWattage = Convert.ToDouble(idle);
				}
			}

			return systemWattage;
		}

		/// <summary>
		/// For each monitor, selects all rows (empty filter) and adds the OnWatts of the first row,
		/// in model order, whose non-empty Model occurs in the monitor name; otherwise it adds 33
		/// W. E.g. two monitors, one matching a 25 W row: 25 + 33 = 58.
		/// </summary>
		public double GetMonitorWattUsage(DeviceInventory deviceInventory) {
			double monitorWattage = 0;

			if (dataSetAvailableMonitor) {
				string filter = "";

				foreach (DeviceInventory.MonitorInventory monitorInventory in deviceInventory.Monitors) {
					DataRow[] rows = dataSetMonitor.Tables[0].Select(filter, "Model", DataViewRowState.CurrentRows);
					if (rows != null) {
						bool matchFound = false;
						foreach (DataRow row in rows) {
							DataColumn column;
							column = row.Table.Columns["Model"];
							string model = row[column].ToString();
							if (model != "" && monitorInventory.MonitorName.Contains(model)) {
								column = row.Table.Columns["OnWatts"];
								string watts = row[column].ToString();
								monitorWattage += Convert.ToDouble(watts);
								matchFound = true;
								break;
							}
						}

						if (matchFound == false) {
							monitorWattage += GetMonitorWattUsageSimple(deviceInventory.Monitors);
						}
					} else {
						monitorWattage += GetMonitorWattUsageSimple(deviceInventory.Monitors);
					}
				}
			} else {
				// no table: the stock wattage for each monitor
				monitorWattage = GetMonitorWattUsageSimple(deviceInventory.Monitors) * deviceInventory.Monitors.Count;
			}

			return monitorWattage;
		}

		/// <summary>
		/// Returns the stock per-monitor figure regardless of the collection passed.
		/// </summary>
		public double GetMonitorWattUsageSimple(MonitorsCollection monitors) {
			return this.stockMonitorWattage;
		}
	}
}
