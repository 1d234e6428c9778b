using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Soldetro
{
	/// <summary>
	/// Summary description for DeviceThread.
	/// </summary>
	public class DeviceThread : IDisposable 
	{
		public DeviceThread()
		{
		}

		#region IDisposable Members

		/// <summary>
		/// There is nothing to release, because the class holds no fields.
		/// </summary>
		public void Dispose()
		{
		
		}

		#endregion
	}
}
