using System;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.StarGate.SDK
{
	/// <summary>
	/// Helper methods to use with asserts.
	/// </summary>
	public static class AssertHelper {
		//Helper method to check that object isn't defaults ans string.Empty.
		private static void NotDefaultHelper<T>(T toCheck) {
			// Debug.Assert is dropped from builds without DEBUG, so this only fires in debug
			// builds. The string.Empty test can only match strings. Value types fail on their
			// default, e.g. Guid.Empty or DateTime.MinValue.
			System.Diagnostics.Debug.Assert(!Equals(toCheck, default(T)) && !Equals(toCheck, string.Empty), "value is default or empty");
		}
		/// <summary>
		/// Asserts that strings are not defaults ans string.Empty.
		/// </summary>
		/// <param name="toCheck">Strings to check against null and string.Empty</param>
		public static void NotNullOrEmpty(params string[] toCheck) {
			foreach (string s in toCheck) {
				System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(s), "string is null or empty");
			}
		}
		/// <summary>
		/// Asserts that objects are not defaults ans string.Empty.
		/// </summary>
		/// <typeparam name="T">The type.</typeparam>
		/// <param name="toCheck">Array of objects to check for defaults values.</param>
		public static void NotDefault<T>(params T[] toCheck) {
			foreach (T t in toCheck) {
				NotDefaultHelper<T>(t);
			}
		}
		/// <summary>
		/// Checks the specified parameter against the condition.
		/// </summary>
		/// <param name="condition">The parameter to check.</param>
		public static void Check(bool condition) {
			Check(condition, "condition is false");
		}
		/// <summary>
		/// Checks the specified parameter against the condition.
		/// </summary>
		/// <param name="condition">The parameter to check.</param>
		/// <param name="message">Message describing the failed condition.</param>
		public static void Check(bool condition, string message) {
			// Check itself is always compiled, so callers' conditions are still evaluated in
			// release builds. Only the assertion itself disappears.
			System.Diagnostics.Debug.Assert(condition, message);
		}
	}
}
