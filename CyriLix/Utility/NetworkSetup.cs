namespace CyriLix.Utility
{
	/// <summary>
	/// Verbindung der Kasse (connection.json): im Client-Modus läuft der Server auf HostAddress, sonst auf diesem Rechner.
	/// </summary>
	public class NetworkSetup
	{
		public bool ClientMode { get; set; }

		public string HostAddress { get; set; } = "127.0.0.1";
	}
}
