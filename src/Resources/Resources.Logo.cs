using System.Drawing;

namespace Sage.PL.FK.Api.ApplicationLayer.Resources
{
	public static partial class Resources
	{
		/// <summary>
		/// The logo of the report footers: a blank placeholder image.
		/// </summary>
		public static Bitmap Logo_full_kolor_RGB => new Bitmap(300, 40);
	}
}
