namespace PowerTrackMobile.Utilities
{
	/// <summary>
	/// A server the app can sign in to: a name to show and the base address of its service.
	/// Settings stores it as one string, "Name|BaseAddress".
	/// </summary>
	public class ServerInfo
	{
		const char separator = '|';

		public string Name { get; private set; }

		public string BaseAddress { get; private set; }

		public ServerInfo(string name, string baseAddress)
		{
			Name = name;
			BaseAddress = baseAddress;
		}

		/// <summary>
		/// Reads a server from the string that <see cref="ToString"/> writes.
		/// </summary>
		public ServerInfo(string stored)
		{
			var parts = stored.Split(separator);
			Name = parts[0];
			BaseAddress = parts.Length > 1 ? parts[1] : string.Empty;
		}

		public override string ToString()
		{
			return Name + separator + BaseAddress;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ServerInfo;
			return other != null && other.Name == Name && other.BaseAddress == BaseAddress;
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}
}
