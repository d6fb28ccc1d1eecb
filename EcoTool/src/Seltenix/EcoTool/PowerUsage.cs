/*
 * Estimates the daily, weekly and annual kilowatt-hours that a computer and its monitor use and
 * save under one power setting and one usage profile. The constructor only stores its inputs.
 * Initialize must run before any property is read, because it asks SystemWattage for system and
 * monitor watts, converts them to kilowatts and stores the six daily figures the properties read.
 * Only the AC idle and video timeouts feed the math; each is turned into hours and added to the
 * hours of daily use. Weekly figures scale the daily ones by days used, plus unused days for
 * savings, and annual figures multiply weekly ones by 52.
 */
using System;
using System.Data.SqlTypes;
using NUnit.Framework;

namespace Seltenix.EcoTool
{
    public class PowerUsage
    {
        /// <summary>
        /// Supplies HoursPerDayUsed and DaysPerWeekUsed. The weekly properties read DaysPerWeekUsed
        /// again at call time, not the value seen by Initialize.
        /// </summary>
        private UsageProfile usageProfile;
        /// <summary>
        /// Only IdleTimeoutAc and VideoTimeoutAc are read, both in Initialize and again in the
        /// weekly properties. Changing them without rerunning Initialize mixes old daily figures
        /// with a new branch choice.
        /// </summary>
        private PowerSetting powerSetting;
        private DeviceInventory deviceInventory;
        private SystemWattage systemWattage;

        // bool for initialization
        private bool isInitialized;

        // store the kWh found here
        private double systemKWHDay = 0;
        /// <summary>
        /// All six daily figures stay zero until Initialize runs, so every property returns zero
        /// before that.
        /// </summary>
        private double monitorKWHDay = 0;

        private double monitorKWHDaySaved = 0;
        private double systemKWHDaySaved = 0;

        /// <summary>
        /// Savings from the idle-timeout part of the day on the first unused day, plus 24 hours for
        /// each further unused day of the week.
        /// </summary>
        private double systemKWHUnusedDaysSaved = 0;
        private double monitorKWHUnusedDaysSaved = 0;

        // number of weeks in a year
        private readonly int weeksPerYear = 52;

        // number of days in a week
        private readonly int daysPerWeek = 7;

        /// <summary>
        /// Stores references only; no wattage is measured until Initialize.
        /// </summary>
        public PowerUsage(PowerSetting powerSetting, UsageProfile usageProfile, DeviceInventory deviceInventory)
        {
            this.usageProfile = usageProfile;
            this.powerSetting = powerSetting;
            this.deviceInventory = deviceInventory;

            systemWattage = new SystemWattage();
        }

        /// <summary>
        /// Fills the six daily figures, first for the system and then for the monitor, with the
        /// same steps for each. For example, 100 W becomes 0.1 kW; IdleTimeoutAc 1800 gives 0.5 h,
        /// and 8 hours of use makes 8.5 h on. That gives 0.85 kWh used per day and 15.5 × 0.1 =
        /// 1.55 kWh saved. With 5 days used, the 2 unused days save 2.4 + 2.4 = 4.8 kWh.
        /// </summary>
        public void Initialize()
        {
            systemWattage.Initialize();
            double myWatts;
            double idleTimeout;

            // in order to get the kWh, you need to convert to hours... and kilo watts
            // so, this is the magic conversion factor
            double conversionFactor = 0.001;

            // The wattage is multiplied by 0.001, so the daily figures below are in kilowatt-hours
            // once they are multiplied by hours.
            myWatts = systemWattage.GetSystemWattUsage(deviceInventory);
            myWatts *= conversionFactor;

            // get the number of days not used by the user
            int weekDaysUnUsed = Convert.ToInt32(daysPerWeek - usageProfile.DaysPerWeekUsed);

            // check for a NEVER option, which will return a zero from getIdleTimeout

            idleTimeout = 0;

            // A zero timeout is the never-sleep case and leaves idleTimeout at zero. Any other
            // value is divided by 3600.0 to get hours.
            if (powerSetting.IdleTimeoutAc != 0)
            {
                idleTimeout = powerSetting.IdleTimeoutAc / 3600.0;
            }

            if (idleTimeout != 0)
            {
                double bonus;
                double unusedDays;
                bonus = 0;
                unusedDays = 24;

                // With zero hours of use the machine counts as off all day: bonus stays 0, so
                // daily use is 0 and daily savings are the full 24 hours.
                if (usageProfile.HoursPerDayUsed == 0)
                {
                    bonus = 0;
                }
                else
                {
                    bonus = idleTimeout + usageProfile.HoursPerDayUsed;
                }

                // When use plus timeout exceeds 24 h, the overflow is taken from the first unused
                // day. For example, 22 h plus 4 h gives 26, so unusedDays becomes 22 and bonus is
                // capped at 24, which makes daily savings zero.
                if (bonus > 24)
                {
                    // With no days used, the overflow is not subtracted and the full 24 hours
                    // count.
                    if(usageProfile.DaysPerWeekUsed == 0)
                    {
                        unusedDays = 24;
                    }
                    else
                    {
                        unusedDays = 24 - (bonus - 24);
                    }
                    bonus = 24;
                }

                systemKWHDay = bonus * myWatts;
                systemKWHDaySaved = (24 - bonus) * myWatts;
                systemKWHUnusedDaysSaved = unusedDays * myWatts;

                // With every day of the week used, there are no unused-day savings. With exactly
                // one unused day, only the first-day value computed above remains.
                if (weekDaysUnUsed == 0)
                {
                    systemKWHUnusedDaysSaved = 0;
                }
                else if (weekDaysUnUsed > 1)
                {
                    systemKWHUnusedDaysSaved = systemKWHUnusedDaysSaved + ((weekDaysUnUsed - 1) * 24 * myWatts);
                }
            }
            else
            {
                // they want it to never sleep....
                systemKWHDay = 24 * myWatts;

                systemKWHDaySaved = 0;

                // can't have savings on a "never sleep" state
                systemKWHUnusedDaysSaved = 0;
            }

            double monitorConversionFactor = 0.001;
            double monitorIdleTimeout = 0;

            // The monitor section repeats the system steps with the monitor wattage and the AC
            // video timeout, overwriting myWatts.
            myWatts = systemWattage.GetMonitorWattUsage(deviceInventory);
            myWatts *= monitorConversionFactor;

            if (powerSetting.VideoTimeoutAc != 0)
            {
                monitorIdleTimeout = powerSetting.VideoTimeoutAc / 3600.0;
            }

            if (monitorIdleTimeout != 0)
            {
                double monitorBonus;
                double monitorUnusedDays;

                monitorBonus = 0;
                if (usageProfile.HoursPerDayUsed == 0)
                {
                    monitorBonus = 0;
                }
                else
                {
                    monitorBonus = monitorIdleTimeout + usageProfile.HoursPerDayUsed;
                }

                monitorUnusedDays = 24;

                if (monitorBonus > 24)
                {
                    if(usageProfile.DaysPerWeekUsed == 0)
                    {
                        monitorUnusedDays = 24;
                    }
                    else
                    {
                        monitorUnusedDays = 24 - (monitorBonus - 24);
                    }
                    monitorBonus = 24;
                }

                monitorKWHDay = monitorBonus * myWatts;

                monitorKWHDaySaved = (24 - monitorBonus) * myWatts;
                monitorKWHUnusedDaysSaved = monitorUnusedDays * myWatts;

                if (weekDaysUnUsed == 0)
                {
                    monitorKWHUnusedDaysSaved = 0;
                }
                else if (weekDaysUnUsed > 1)
                {
                    monitorKWHUnusedDaysSaved = monitorKWHUnusedDaysSaved + ((weekDaysUnUsed - 1) * 24 * myWatts);
                }
            }
            else
            {
                // they want it to never sleep....
                monitorKWHDay = 24 * myWatts;

                monitorKWHDaySaved = 0;

                // can't have savings on a "never sleep" state
                monitorKWHUnusedDaysSaved = 0;
            }

            isInitialized = true;
        }

        private double UnusedDayskWhSystemCalculation
        {
            get
            {
                return systemKWHUnusedDaysSaved;
            }
        }

        private double UnusedDayskWhMonitorCalculation
        {
            get
            {
                return monitorKWHUnusedDaysSaved;
            }
        }

        // all things System
        public double AnnualKWHSystemSaved
        {
            get
            {
                return WeeklyKWHSystemSaved * weeksPerYear;
            }
        }

        public double DailyKWHSystemSaved
        {
            get
            {
                return systemKWHDaySaved;
            }
        }

        /// <summary>
        /// Daily savings on each used day plus the unused-day savings. With 1.55 kWh per day, 5
        /// days and 4.8 kWh, this gives 12.55 kWh, and AnnualKWHSystemSaved gives 12.55 × 52 =
        /// 652.6.
        /// </summary>
        public double WeeklyKWHSystemSaved
        {
            get
            {
                double weeklyKWHSystemSaved = 0;
                if (powerSetting.IdleTimeoutAc != 0)
                {
                    weeklyKWHSystemSaved = DailyKWHSystemSaved * usageProfile.DaysPerWeekUsed + UnusedDayskWhSystemCalculation;
                }
                else
                {
                    weeklyKWHSystemSaved = 0;
                }
                return weeklyKWHSystemSaved;
            }
        }

        // all things monitor
        public double AnnualKWHMonitorSaved
        {
            get
            {
                return WeeklyKWHMonitorSaved * weeksPerYear;
            }
        }

        public double DailyKWHMonitorSaved
        {
            get
            {
                return monitorKWHDaySaved;
            }
        }

        public double WeeklyKWHMonitorSaved
        {
            get
            {
                double weeklyKWHMonitorSaved = 0;
                if (powerSetting.VideoTimeoutAc != 0)
                {
                    weeklyKWHMonitorSaved = DailyKWHMonitorSaved * usageProfile.DaysPerWeekUsed + UnusedDayskWhMonitorCalculation;
                }
                else
                {
                    weeklyKWHMonitorSaved = 0;
                }
                return weeklyKWHMonitorSaved;
            }
        }

        // aggregate values
        public double AnnualKWHAggregateSaved
        {
            get
            {
                return AnnualKWHMonitorSaved + AnnualKWHSystemSaved;
            }
        }

        public double DailyKWHAggregateSaved
        {
            get
            {
                return DailyKWHMonitorSaved + DailyKWHSystemSaved;
            }
        }

        public double WeeklyKWHAggregateSaved
        {
            get
            {
                return WeeklyKWHMonitorSaved + WeeklyKWHSystemSaved;
            }
        }

        // all things System
        public double AnnualKWHSystem
        {
            get
            {
                return WeeklyKWHSystem * weeksPerYear;
            }
        }

        public double DailyKWHSystem
        {
            get
            {
                return systemKWHDay;
            }
        }

        /// <summary>
        /// With a timeout, only used days count toward consumption, for example 0.85 × 5 = 4.25
        /// kWh. With a zero timeout, the 24-hour daily figure is charged for all seven days.
        /// </summary>
        public double WeeklyKWHSystem
        {
            get
            {
                double weeklyKWHSystem = 0;
                if (powerSetting.IdleTimeoutAc != 0)
                {
                    weeklyKWHSystem = DailyKWHSystem * usageProfile.DaysPerWeekUsed;
                }
                else
                {
                    weeklyKWHSystem = DailyKWHSystem * daysPerWeek;
                }

                return weeklyKWHSystem;
            }
        }

        // all things monitor
        public double AnnualKWHMonitor
        {
            get
            {
                return WeeklyKWHMonitor * weeksPerYear;
            }
        }

        public double DailyKWHMonitor
        {
            get
            {
                return monitorKWHDay;
            }
        }

        /// <summary>
        /// Same rule as WeeklyKWHSystem, but branching on VideoTimeoutAc.
        /// </summary>
        public double WeeklyKWHMonitor
        {
            get
            {
                double weeklyKWHMonitor = 0;
                if (powerSetting.VideoTimeoutAc != 0)
                {
                    weeklyKWHMonitor = DailyKWHMonitor * usageProfile.DaysPerWeekUsed;
                }
                else
                {
                    weeklyKWHMonitor = DailyKWHMonitor * daysPerWeek;
                }
                return weeklyKWHMonitor;
            }
        }

        // aggregate values
        public double AnnualKWHAggregate
        {
            get
            {
                return AnnualKWHMonitor + AnnualKWHSystem;
            }
        }

        public double DailyKWHAggregate
        {
            get
            {
                return DailyKWHMonitor + DailyKWHSystem;
            }
        }

        /// <summary>
        /// Sum of the monitor and system weekly figures, each computed with its own branch.
        /// </summary>
        public double WeeklyKWHAggregate
        {
            get
            {
                return WeeklyKWHMonitor + WeeklyKWHSystem;
            }
        }
    }
}
