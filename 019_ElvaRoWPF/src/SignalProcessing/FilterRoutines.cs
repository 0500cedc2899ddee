/*
 * Holds the license check used by the filter classes and a centered moving-average smoother. A
 * process-wide deployment key, set through SetDeploymentKey, is read by every instance's
 * CheckLicense. CheckLicense validates and caches the result, and validates again only while
 * unlicensed or after the key changes. MovingAverage is static and does not depend on the license
 * state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.SignalProcessing
{
	/// <summary>
	/// Provides signal filtering routines.
	/// </summary>
	public class FilterRoutines
	{
		[NonSerialized]
		private byte[] licenseState = StaticTools.CreateFeatureNumbersArray();

		[NonSerialized]
		private volatile int licenseType = int.MinValue;

		[NonSerialized]
		private object licenseTypeLock = new object();

		private bool isLicensed;

		internal static string storedDeploymentKey = "";

		/// <summary>
		/// This flag is shared by all instances: SetDeploymentKey sets it, and any instance's
		/// CheckLicense clears it after revalidating.
		/// </summary>
		internal static bool deploymentKeyChanged = false;

		private static object deploymentKeyLock = new object();

		/// <summary>
		/// Sets the deployment key secret.
		/// </summary>
		/// <param name="deploymentKey">Deployment key secret.</param>
		public static void SetDeploymentKey(string deploymentKey)
		{
			lock (deploymentKeyLock)
			{
				// A null or empty key is stored without validation. Any other key must pass
				// IsDeployable; if it fails, an ArgumentException is thrown and the stored key
				// stays as before.
				if (!string.IsNullOrEmpty(deploymentKey) && !ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey))
				{
					throw new ArgumentException(global::rrtza.idezd(32028));
				}
				storedDeploymentKey = deploymentKey;
				deploymentKeyChanged = true;
			}
		}

		internal bool CheckLicense(out int currentLicenseType)
		{
			// Starts from the cached type, so a call that skips revalidation still reports the
			// last validated type, or int.MinValue if no validation has stored one.
			currentLicenseType = licenseType;
			if (!isLicensed || deploymentKeyChanged)
			{
				bool isDesignTime = System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime;
				CustomLicense customLicense = null;
				try
				{
					string resourceName = StaticTools.AssemblySimpleName + global::rrtza.idezd(31949);
					byte[] licenseData;
					using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
					{
						using (BinaryReader binaryReader = new BinaryReader(manifestResourceStream))
						{
							// Reads the whole embedded license resource into memory before
							// validation.
							licenseData = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
						}
					}
					DateTime dateTime;
					customLicense = LicenseChecker.Validate(GetType(), new LicenseInstance(this, storedDeploymentKey, isDesignTime), licenseData, out currentLicenseType, out dateTime, ref licenseState, null, false);
					lock (licenseTypeLock)
					{
						licenseType = currentLicenseType;
					}
				}
				catch
				{
				}
				// Any failure above is swallowed and leaves customLicense null, so the call simply
				// reports unlicensed and validation is tried again on the next call.
				deploymentKeyChanged = false;
				// A returned license object alone is not enough; the entry at index 14 of
				// licenseState must also be above zero.
				if (licenseState[14] > 0)
				{
					isLicensed = customLicense != null;
				}
				else
				{
					isLicensed = false;
				}
			}
			return isLicensed;
		}

		/// <summary>
		/// Returns filtered array of values using moving average method.
		/// </summary>
		/// <param name="values">Array of values.</param>
		/// <param name="windowLength">Window length for moving average</param>
		public static double[] MovingAverage(double[] values, int windowLength)
		{
			if (values == null)
			{
				return null;
			}
			// A window of one or less returns the input array itself, not a copy.
			if (windowLength <= 1)
			{
				return values;
			}
			int count = values.Length;
			// The window is centered on i and spans 2 * halfWindow + 1 samples, so an even
			// windowLength of 4 averages 5 samples.
			int halfWindow = (int)Math.Floor((double)windowLength / 2.0);
			double[] result = new double[count];
			double sum = 0.0;
			int start = 0;
			int end = 0;
			for (int i = 0; i < count; i++)
			{
				sum = 0.0;
				start = i - halfWindow;
				if (start < 0)
				{
					start = 0;
				}
				end = i + halfWindow;
				if (end > count - 1)
				{
					end = count - 1;
				}
				for (int j = start; j <= end; j++)
				{
					sum += values[j];
				}
				// Near the edges the window is cut off and the divisor shrinks with it. For [1, 2,
				// 3, 4, 5] with window 3, result[0] is (1 + 2) / 2 = 1.5 and result[2] is (2 + 3 +
				// 4) / 3 = 3.
				result[i] = sum / (double)(end - start + 1);
			}
			return result;
		}
	}
}
