using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.AudioVideoPlayback;
using static Fortius.App;
using Fortius.core;

namespace ralsavik.gui {
/// <summary>
/// Singleton
/// </summary>
public class Sounds {
	protected Audio my_click_sound = null;
	protected Audio my_change_sound = null;

	/// <summary>
	/// Constructor
	/// </summary>
	public Sounds() {
	}
	/// <summary>
	/// Singleton
	/// </summary>
	protected static Sounds instance() {
		// Created on first use. If init fails, the instance is kept with null sounds and loading
		// is not retried.
		if (the_singleton == null) {
			the_singleton = new Sounds();
			the_singleton.init();
		}
		return the_singleton;
	}
		
	/// <summary>
	/// Init sounds
	/// </summary>
	protected void init() {
		// If the first Audio fails, neither sound loads. If the second fails, the click sound
		// remains.
		try {
			my_click_sound = new Audio("fortius\\sounds\\select.wav");
			my_change_sound = new Audio("fortius\\sounds\\change.wav");
			my_click_sound.Ending += new EventHandler(my_click_sound_Ending);
			my_change_sound.Ending += new EventHandler(my_change_sound_Ending);
		}
		catch (Exception e) {
			System.Diagnostics.Trace.WriteLine(e);
			System.Diagnostics.Trace.Flush();
		}
	}

	/// <summary>
	/// Singleton init
	/// </summary>
	public static void load() {
		instance();
	}
	/// <summary>
	/// Play button click the sound
	/// </summary>
	public static void play_click() {
		// A null sound is skipped silently, and my_catalyst_sound == 1 mutes both sounds.
		if ((instance().my_click_sound == null) || 
			(CoreSettings.instance().my_catalyst_sound == 1)) {

			return;
		}
		// Stop before Play, so a quick repeat restarts the sound instead of being ignored while it
		// still plays.
		instance().my_click_sound.Stop();
		instance().my_click_sound.Play();
	}
	/// <summary>
	/// Play highlight change sound
	/// </summary>
	public static void play_change() {
		if ((instance().my_change_sound == null) ||
			(CoreSettings.instance().my_catalyst_sound == 1)) {

			return;
		}
		instance().my_change_sound.Stop();
		instance().my_change_sound.Play();
	}

	/// <summary>
	/// Stop sound when it has ended
	/// </summary>
	public void my_click_sound_Ending(object o, System.EventArgs e) {
		// Stopping at the end leaves the sound ready for the next Play.
		my_click_sound.Stop();
	}
	/// <summary>
	/// Stop sound when it has ended
	/// </summary>
	public void my_change_sound_Ending(object o, System.EventArgs e) {
		my_change_sound.Stop();
	}
		
	// Static variables
	protected static Sounds the_singleton = null;
}
}
