/*
 * Creates the resource manager for the embedded Resources table on first use, then gives the
 * folder image from it as a Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace Ralvanex.NextScreen.NextScreenViewer.Properties
{
	internal class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("Ralvanex.NextScreen.NextScreenViewer.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceManager;
			}
		}

		internal static Bitmap folder
		{
			get { return (Bitmap)ResourceManager.GetObject("folder"); }
		}
	}
}
