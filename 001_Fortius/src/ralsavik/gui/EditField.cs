using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ralsavik.gui
{
	/// <summary>
	/// A list of editable fields.
	/// </summary>
	public class EditField : Component
	{
        /// <summary>
        /// Starts null, and the counters below start at zero; protected for derived classes.
        /// </summary>
        protected AimFont my_font;
        int my_left_column_width;	   

        protected int my_fields_count;
        protected int my_current_field;
		
	}

	
}
