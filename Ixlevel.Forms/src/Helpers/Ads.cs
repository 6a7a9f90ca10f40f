/*
 * Serves one shared AdsHelper through Current, built on first read; with PublicationOnly, threads
 * racing that read may each build one, but all get the first instance published.
 */
using System;

namespace Ixlevel.Forms.Helpers
{
	public class Ads
	{
		static readonly Lazy<AdsHelper> AdsHelperImplementation = new Lazy<AdsHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

		/// <summary>
		/// Current ads helper to use
		/// </summary>
		public static AdsHelper Current
		{
			get
			{
				var ret = AdsHelperImplementation.Value;
				if (ret == null)
				{
					throw new Exception("Not implemented!");
				}
				return ret;
			}
		}

		static AdsHelper CreateImplementation()
		{
			return new AdsHelper();
		}
	}
}
