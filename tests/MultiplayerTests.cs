using Xunit;

namespace Fortius.Tests
{
	[Collection("Multiplayer")]
	public class MultiplayerTests
	{
		[Fact]
		public void ClientServerListAddsRemovesAndIgnoresIndexesOutOfRange()
		{
			CFortiusClient client = new CFortiusClient();
			Assert.Same(client, CFortiusClient.GetInstance());
			Assert.Equal(0, client.GetRemoteServersCount());
			Assert.True(client.IsDisconnected());

			CFortiusRemoteServer first = client.AddRemoteServer();
			CFortiusRemoteServer second = client.AddRemoteServer();
			first.Port = 40000;
			second.Laps = 3;
			Assert.Equal(2, client.GetRemoteServersCount());
			Assert.Same(second, client.GetRemoteServer(1));
			Assert.Equal("", second.ServerName);
			Assert.Equal(0f, second.CountDown);
			Assert.Equal(40000, client.GetRemoteServer(0).Port);

			// Out of range: no server, and a removal changes nothing.
			Assert.Null(client.GetRemoteServer(2));
			Assert.Null(client.GetRemoteServer(-1));
			client.RemoveRemoteServer(2);
			client.RemoveRemoteServer(-1);
			Assert.Equal(2, client.GetRemoteServersCount());

			// Later servers move down one place.
			client.RemoveRemoteServer(0);
			Assert.Equal(1, client.GetRemoteServersCount());
			Assert.Same(second, client.GetRemoteServer(0));
			Assert.Equal(3, client.GetRemoteServer(0).Laps);

			client.ClearRemoteServers();
			Assert.Equal(0, client.GetRemoteServersCount());
			Assert.Null(client.GetRemoteServer(0));
		}
	}
}
