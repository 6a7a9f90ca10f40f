/*
 * Serves one shared OnboardingHelper through Current, built on first read; with PublicationOnly,
 * threads racing that read may each build one, but all get the first instance published.
 */
using System;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Helpers
{
	public class Onboarding
	{
		static readonly Lazy<OnboardingHelper> OnboardingHelperImplementation = new Lazy<OnboardingHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		/// <summary>
		/// Current onboarding helper to use
		/// </summary>
		public static OnboardingHelper Current
		{
			get
			{
				var ret = OnboardingHelperImplementation.Value;
				if (ret == null)
				{
					throw new Exception("Not implemented!");
				}
				return ret;
			}
		}

		static OnboardingHelper CreateImplementation()
		{
			return new OnboardingHelper();
		}
	}
}
