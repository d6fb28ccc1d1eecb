/*
 * Holds hours used per day, days per week and an energy cost, all given to the constructor;
 * afterwards only hours and days can be read or changed.
 */
namespace Seltenix.EcoTool
{
    /// <summary>
    /// How the computer is used: hours a day and days a week.
    /// </summary>
    public class UsageProfile
    {
        private double hoursPerDayUsed;
        private double daysPerWeekUsed;
        private double powerCost;

        public UsageProfile(double hours, double days, double powerCost)
        {
            hoursPerDayUsed = hours;
            daysPerWeekUsed = days;
            this.powerCost = powerCost;
        }

        public double HoursPerDayUsed
        {
            get { return hoursPerDayUsed; }
            set { hoursPerDayUsed = value; }
        }

        public double DaysPerWeekUsed
        {
            get { return daysPerWeekUsed; }
            set { daysPerWeekUsed = value; }
        }
    }
}
