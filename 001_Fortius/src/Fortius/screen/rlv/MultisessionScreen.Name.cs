using System;
using ralsavik.gui;
using Fortius.core;
using Fortius.core.rlv;

namespace Fortius.screen.rlv
{
	/// <summary>
	/// Naming and saving of the video multisession.
	/// </summary>
	public partial class MultisessionScreen
	{
        protected void on_name_ok()
        {
            // A blank name keeps the dialog open and does nothing.
            if (my_dialog_name.get_value().Trim() == "")
            {
                return;
            }
            my_dialog = null;
            VideoParcours parcours = RealLifeVideo.instance().selected_video;
            // A name that another route of this video already has opens the dialog again with a
            // warning, so a saved session never overwrites a route; a session that is changed may
            // keep its own name.
            if (my_dialog_name.get_value() != my_multiroute.name && parcours.get_route(my_dialog_name.get_value()) != null)
            {
                open_name_dialog("\"" + my_dialog_name.get_value() + "\" " + Language.get_text("trainingsprogrammanieuw.dialoog.1") + "\n" + Language.get_text("trainingsprogrammanieuw.dialoog.0"));
                return;
            }
            // A session that was saved before loses its file under the old name.
            if (parcours.get_route(my_multiroute.name) is Fortius.core.rlv.MultiRoute)
            {
                my_multiroute.self_destruct();
            }
            my_multiroute.name = my_dialog_name.get_value();
            my_multiroute.save(parcours);
            // The routes are read again, with the saved session among them, and it is selected.
            parcours.reload_routes();
            parcours.select_route(parcours.get_routes().IndexOf(parcours.get_route(my_multiroute.name)));

            base.on_close();
        }
	}
}
