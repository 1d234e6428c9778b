/*
 * Draws a grid of horizontal and vertical lines. The lines are built once in the constructor as
 * HVLine objects and redrawn on each draw call.
 */
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace ralsavik.gui
{
	public class Grid : Component
	{
		protected System.Collections.ArrayList H_lines;
		protected System.Collections.ArrayList V_lines;
		protected int grid_unit;
		protected int grid_width = 1600;
		protected int grid_height = 1200;
		protected HVLine.Line_color grid_color;
		protected Point grid_start_point;

		public Grid ( int unit, Point start_point, HVLine.Line_color color )
		{
			grid_unit = unit;
			grid_start_point = start_point;
			H_lines = new System.Collections.ArrayList();
			V_lines = new System.Collections.ArrayList();
			grid_color = color;
			set_grid();
		}
	
		protected void set_grid(  )
		{
			// Line counts cover the span from the start point to the fixed 1600x1200 extent, with
			// both ends included. For example, unit 100 from (0,0) gives 17 vertical lines at
			// x=0..1600 and 13 horizontal lines at y=0..1200. A unit of 0 throws
			// DivideByZeroException.
			int horiz = (grid_width - grid_start_point.X ) / grid_unit + 1;
			int vert = (grid_height - grid_start_point.Y) / grid_unit + 1;
 
			for(int i=0; i<horiz;i++ ) V_lines.Add( new HVLine ( new Point ( i * grid_unit + grid_start_point.X, grid_start_point.Y ), grid_height - grid_start_point.Y, 2, grid_color, HVLine.H_V.V ) );
			for(int i=0; i<vert;i++ ) H_lines.Add( new HVLine ( new Point ( grid_start_point.X, i * grid_unit + grid_start_point.Y ), grid_width - grid_start_point.X, 2, grid_color, HVLine.H_V.H ) );
		}

		public override void draw( Device device)
		{
			// Vertical lines are drawn before horizontal ones. The line lists are not rebuilt
			// here, so a later change to the grid fields has no effect until set_grid runs again.
			foreach (HVLine line in V_lines)  line.draw( device );
			foreach (HVLine line in H_lines)  line.draw( device );
		}
	}
}
