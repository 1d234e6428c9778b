using System.Collections;
using Fortius;
using Fortius.screen;
using ralsavik.gui;
using Xunit;

namespace Fortius.Tests
{
	[Collection("current folder")]
	public class StartTests
	{
		// The start path of MainClass.Main: the form with its device and screens, then the main
		// screen, whose info box names the rider, the team and the connected device.
		[Fact]
		public void Main_screen_shows_rider_team_and_device()
		{
			MenuApp m = TestFolders.start_program();
			ScreenMain main = m.my_screenmanager.my_main_screen;
			m.set_screen(main);
			main.draw(MenuApp.GetDevice());

			ContentBox info = (ContentBox)TestFolders.field(typeof(ScreenMain), main, "my_info");
			ArrayList texts = (ArrayList)TestFolders.field(typeof(ContentBox), info, "my_texts");
			Assert.Equal("Rider", texts[0]);
			Assert.Equal("Team", texts[1]);
			Assert.Equal(" Fortius", texts[2]);
		}

		// The screens lay out in 1600x1200; SetNewRes maps that onto the whole window, and the
		// mouse is mapped back the same way.
		[Fact]
		public void Layout_is_mapped_onto_the_window_and_back()
		{
			SpriteEngine program_one = App.SEngine;
			App.SEngine = new SpriteEngine();
			try
			{
				UIScreen.SetNewRes(1000, 600);
				Assert.Equal(new System.Drawing.Point(1000, 600), App.SEngine.Transform(new System.Drawing.Point(1600, 1200)));
				Assert.Equal(new System.Drawing.Rectangle(100, 50, 500, 250), App.SEngine.Transform(new System.Drawing.Rectangle(160, 100, 800, 500)));
				Assert.Equal(new System.Drawing.Point(800, 600), App.SEngine.ReverseTrainsform(new System.Drawing.Point(500, 300)));
			}
			finally
			{
				App.SEngine = program_one;
			}
		}

		// The toolkit: a line given another colour is cut from that colour's column alone, and a
		// button released away from the controls of a screen where nothing has focus is let be.
		[Fact]
		public void Line_takes_a_new_colour_and_a_release_without_focus_passes()
		{
			TestFolders.start_program();
			HVLine line = new HVLine(new System.Drawing.Point(10, 20), 100, 2, HVLine.Line_color.Red, HVLine.H_V.H);
			line.set_color(HVLine.Line_color.Blue);
			Assert.Equal(new System.Drawing.Rectangle(2, 0, 1, 1), ((TextureMultiscale)TestFolders.field(typeof(HVLine), line, "our_multi_texture")).get_rect_at(0, 0));
			Assert.Equal(new System.Drawing.Rectangle(10, 20, 100, 2), ((PlaceMultiscale)TestFolders.field(typeof(HVLine), line, "our_multi_place")).get_rect());

			UIScreen loading = new LoadingScreen();
			loading.HandleMouse(1, 1, Component.MouseState.MOVING);
			loading.HandleMouse(2, 2, Component.MouseState.UP);
		}
	}
}
