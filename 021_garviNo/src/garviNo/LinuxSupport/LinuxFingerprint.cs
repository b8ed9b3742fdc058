/*
 * Builds an identifier of the form "MAC|sum" from the machine's MAC address and a weighted sum of
 * the user name. It is computed lazily and cached in a static field that all instances share.
 */
using System;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.LinuxSupport
{
	public class LinuxFingerprint : IFingerprint
	{
		static string fingerprint;

		#region IFingerprint Members

		public string FingerprintValue
		{
			get
			{
				// After the first calculation the value always contains "|", so it is never
				// recomputed.
				if (String.IsNullOrEmpty (fingerprint))
				{
					CalcFingerprint ();
				}
				return fingerprint;
			}
		}

		private void CalcFingerprint ()
		{
			long sum = 0;
			int mult = 1, i;
			string userName;
			char [] userNameArray;

			userName = Environment.UserName;
			userNameArray = userName.ToCharArray ();
			for (i = 0; i < userNameArray.Length; i++)
			{
				// Each character's code is weighted by 10, 20, 30 and so on. For "ab" the sum is
				// 97*10 + 98*20 = 2930.
				sum += userNameArray [i] * (mult++ * 10);
			}
			fingerprint = ApplicationContainer.Instance.ResolveConcrete<IApplication>().GetMacAddress() + "|" + sum;
		}

		#endregion
	}
}
