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

namespace Fortius
{
	using System.Collections;
	using Fortius.core.catalyst;

	/// <summary>
	/// The members the screens use as properties, over the get_ methods of every HeightSequence
	/// (SingleRoute, MultiRoute, VideoRoute).
	/// In namespace Fortius, so that every screen finds them, also where it names the class in full.
	/// </summary>
	public static class HeightSequenceProperties
	{
		extension(HeightSequence sequence)
		{
			public int bar_count { get {return sequence.get_bar_count();} }
			public int total_length { get {return sequence.get_total_length();} }
			public int value_min { get {return sequence.get_value_min();} }
			public int value_max { get {return sequence.get_value_max();} }
			public string value_label { get {return sequence.get_value_label();} }
			public string length_label { get {return sequence.get_length_label();} }
			public ArrayList seperators { get {return sequence.get_seperators();} }
		}
	}
}
