/*
 * Declares the callbacks a Direct3D scene implements: setup with the device, per-frame update and
 * render, and restoring, invalidating or deleting device objects.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Fortius
{
	/// <summary>
	/// Summary description for DXDriverInterface.
	/// </summary>
	public interface DXDriverInterface
	{
		void OneTimeSceneInitialization(Microsoft.DirectX.Direct3D.Device device);
		void InitializeDeviceObjects();
		/// <summary>
		/// These three methods match the System.EventHandler signature.
		/// </summary>
		void RestoreDeviceObjects(object sender, EventArgs e);
		void FrameMove();
		void Render();
		void InvalidateDeviceObjects(object sender, EventArgs e);
		void DeleteDeviceObjects(object sender, EventArgs e);
	}
}
