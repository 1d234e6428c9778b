namespace Fortius
{
	/// <summary>
	/// Direction to which can be steered
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// The numeric order is part of the enum values, so reordering changes stored or compared
		/// numbers.
		/// </summary>
		Left,
		Up,
		Down, 
		Right
	}

	/// <summary>
	/// The level of an exception
	/// </summary>
	public enum ExceptionLevel
	{
		Warning,
		Error
	}

	/// <summary>
	/// The operations that can be performed on a DirectXTimer
	/// </summary>
	public enum DirectXTimer
	{
		/// <summary>
		/// These name the commands for one timer function, not a timer type.
		/// </summary>
		Reset,
		Start,
		Stop,
		Advance,
		GetAbsoluteTime,
		GetApplicationTime,
		GetElapsedTime,
		total = GetApplicationTime,
	}
}
