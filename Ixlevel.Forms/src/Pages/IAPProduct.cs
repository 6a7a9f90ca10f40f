using Ixlevel.Forms.Helpers;

namespace Ixlevel.Forms.Pages
{
	/// <summary>
	/// A store product as the shop lists it; Sort orders the list.
	/// </summary>
	public class IAPProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
		public string Sort { get; set; }
		public double IconSize => UtilIxlevel.Current.AvatarSmallPPI;
	}
}
