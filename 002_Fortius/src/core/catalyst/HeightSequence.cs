using Microsoft.DirectX;
using System.Collections;

namespace Fortius.core.catalyst
{
	/// <summary>
	/// Summary description for HeightSequence.
	/// </summary>
	public interface HeightSequence
	{
		void add_bar(int length, double val);
		int get_bar_length(int i);
		int get_total_length();
		double get_bar_value(int i);
		int get_bar_count();
		int get_value_min();
		int get_value_max();
		string get_length_string(int length);
		string get_value_string(double val);
		string get_length_label();
		string get_value_label();
		ArrayList get_seperators();
		bool has_slopes();
	}
}
