/*
 * Reads and writes the virtual-reality options kept in the shared CoreSettings instance, where
 * each switch stores 0 for on and 1 for off. Steering counts as on only while a steering unit is
 * attached to the device and its switch is on. Collisions and the guide both depend on steering
 * being on.
 */
namespace Fortius.core.vr
{
	public class VrSettings
	{

		public VrSettings()
		{ }


		public int get_camera()
		{ return CoreSettings.instance().my_soldetro_camerastand; }

		/// <summary>
		/// With steering off, collisions read as off whatever the stored switch holds.
		/// </summary>
		public bool has_collisions()
		{ return has_steering() && CoreSettings.instance().my_soldetro_collisions == 0; }
		/// <summary>
		/// Without steering the call is ignored, and the stored switch keeps its value.
		/// </summary>
		public void set_collisions(bool enable)
		{ if (has_steering()) CoreSettings.instance().my_soldetro_collisions = (enable)? 0: 1; }

		public int get_bicycle()
		{ return CoreSettings.instance().my_soldetro_bike; }

		/// <summary>
		/// A stored value of 0 means show.
		/// </summary>
		public bool show_cyclists_position()
		{ return CoreSettings.instance().my_soldetro_cyclist_pos == 0; } 

		public bool show_traininginfo()
		{ return CoreSettings.instance().my_soldetro_traininginfo == 0; }

		public bool show_guide()
		{ return has_steering() && CoreSettings.instance().my_soldetro_guide == 0; }
		public void set_guide(bool enable)
		{ if (has_steering()) CoreSettings.instance().my_soldetro_guide = (enable)? 0: 1; }

		/// <summary>
		/// With a steering unit attached and my_soldetro_steer at 1, this gives false, which also
		/// turns collisions and the guide off.
		/// </summary>
		public bool has_steering()
		{ return FortiusDevice.instance().get_fortius_device().steer_is_attached() && CoreSettings.instance().my_soldetro_steer == 0; }
		/// <summary>
		/// The switch can change only while a steering unit is attached; otherwise the call is
		/// ignored.
		/// </summary>
		public void set_steering(bool enable)
		{ if (FortiusDevice.instance().get_fortius_device().steer_is_attached()) CoreSettings.instance().my_soldetro_steer = (enable)? 0: 1; }

		public int get_steering_left()
		{ return CoreSettings.instance().my_steering_left; }

		public int get_steering_straight()
		{ return CoreSettings.instance().my_steering_straight; }

	}
}

namespace Fortius
{
	/// <summary>
	/// The switches the screens set as properties, over the methods of VrSettings.
	/// In namespace Fortius, so that the screens find them without a using of Fortius.core.vr.
	/// </summary>
	public static class VrSettingsProperties
	{
		extension(Fortius.core.vr.VrSettings settings)
		{
			// Each setter calls the matching method, so the same preconditions apply, and a read
			// straight after a set can return a different value.
			public bool collisions { get { return settings.has_collisions(); } set { settings.set_collisions(value); } }
			public bool guide { get { return settings.show_guide(); } set { settings.set_guide(value); } }
			public bool steering { get { return settings.has_steering(); } set { settings.set_steering(value); } }
		}
	}
}
