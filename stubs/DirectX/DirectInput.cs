// Stand-in for Managed DirectX (Microsoft.DirectX.DirectInput), for building and running under Mono.
// The code only names the namespace (input comes from Windows Forms), so it holds one empty state.
namespace Microsoft.DirectX.DirectInput
{
	/// <summary>An empty mouse state: no movement, no buttons.</summary>
	public struct MouseState
	{
	}
}
