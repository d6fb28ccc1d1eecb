/*
 * Turns power-usage results into annual savings figures. Three methods subtract a baseline
 * PowerUsage's annual saved kWh from a target's, for the aggregate, the monitor or the system, and
 * the rest scale a kWh amount by a fixed factor. The class holds only static members, and its
 * private constructor prevents instances.
 */
using Seltenix.StarGate.SDK;

namespace Seltenix.EcoTool {
    public sealed class Calculator {

        private Calculator() {
        }

        public static double AnnualkWhSavings(PowerUsage baseline, PowerUsage target ) {
			
			AssertHelper.Check(!(baseline == null));
			AssertHelper.Check(!(target == null));
			// The result is positive when the target saves more than the baseline; for example,
			// baseline 100 and target 250 give 150. Both arguments pass through AssertHelper
			// before either is read.
			return target.AnnualKWHAggregateSaved - baseline.AnnualKWHAggregateSaved;
		}

        public static double AnnualDisplayKWHSavings(PowerUsage baseline, PowerUsage target)
        {

            AssertHelper.Check(!(baseline == null));
            AssertHelper.Check(!(target == null));
            return target.AnnualKWHMonitorSaved - baseline.AnnualKWHMonitorSaved;
        }

        public static double AnnualSystemKWHSavings(PowerUsage baseline, PowerUsage target)
        {

            AssertHelper.Check(!(baseline == null));
            AssertHelper.Check(!(target == null));
            return target.AnnualKWHSystemSaved - baseline.AnnualKWHSystemSaved;
        }

        public static double PoundsCO2FromkWh(double kwh) {
            return kwh * co2Factor;
        }

        public static double BarrelsOilFromkWh(double kwh) {
            return kwh * barrelOilFactor;
        }

        public static double LitersOilFromkWh(double kwh) {
            // Goes via barrels: 1000 kWh gives 1000 × 0.000265846 ≈ 0.2658 barrels, which times
            // 158.987 liters per barrel is about 42.27 liters.
            return kwh * barrelOilFactor * litersOilInBarrel;
        }

        public static double MilesDrivenFromkWh(double kwh) {
            return kwh * milesDrivenFactor;
        }

        public static double SeedlingsGrownFromkWh(double kwh) {
            return kwh * seedlingGrown10YearsFactor;
        }

        private static readonly double co2Factor = 1.363;
        private static readonly double barrelOilFactor = 0.000265846268291134100000E0;
        private static readonly double milesDrivenFactor = 1.490921;
        private static readonly double seedlingGrown10YearsFactor = 6.156;
        private static readonly double litersOilInBarrel = 158.987296;

    }
}
