/*
 * Lazily creates one shared Resources object and, on that first call, loads three DDS image
 * bundles from the fortius\gfx folder as textures on MenuApp's device. The constructor is
 * protected, so instance() is the only way to get the object. The device must already exist on the
 * first call, since the textures are created then.
 */
using Microsoft.DirectX.Direct3D;
using Fortius;

namespace ralsavik.gui
{
	/// <summary>
	/// for protable textures en other things
	/// </summary>
	public class Resources 
	{
		//--- textures -------------------------------
		public Texture my_image_bundle1;
		public Texture my_image_bundle2;
		public Texture my_image_bundle3;

		//--- singleton ------------------------------
		protected static Resources our_instance = null;

		//--- constructors ---------------------------
		/// <summary>
		/// initialiser
		/// </summary>
		protected Resources ()
		{
		}

		/// <summary>
		/// obtains instance
		/// </summary>
		/// <returns>handle to singleton</returns>
		public static Resources instance ()
		{
            if (our_instance == null)
            {
                our_instance = new Resources();

				// load all in vmem
				Device device = MenuApp.GetDevice ();
                // Width, height and mip count 0 take the file's size and a full mip chain.
                // Filter.None keeps the image unfiltered, and Box builds the mip levels.
                // Pool.Managed lets Direct3D restore the textures after a device reset.
                our_instance.my_image_bundle1 = TextureLoader.FromFile(device, "fortius\\gfx\\bundeled_pt1.dds", 0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0);
                our_instance.my_image_bundle2 = TextureLoader.FromFile(device, "fortius\\gfx\\bundeled_pt2.dds", 0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0);
                our_instance.my_image_bundle3 = TextureLoader.FromFile(device, "fortius\\gfx\\bundeled_pt3.dds", 0, 0, 0, Usage.None, Format.Unknown, Pool.Managed, Filter.None, Filter.Box, 0);
            }

			return our_instance;
		}
	} // Resources
} // ralsavik.gui
