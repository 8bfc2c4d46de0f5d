using System;

namespace Lantevan.WinNcc.FileWatcher.Service
{
	/// <summary>
	/// Предоставляет данные об отправке пакета.
	/// </summary>
	public class PackageSentEventArgs : EventArgs
	{
		#region Constructors and Destructors

		public PackageSentEventArgs(string packagePath)
			: this(packagePath, null)
		{
		}

		public PackageSentEventArgs(string packagePath, Exception error)
		{
			this.PackagePath = packagePath;
			this.Error = error;
			// Success is true exactly when Error is null, so the one-argument constructor always
			// reports success.
			this.Success = this.Error == null;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Null when the package was sent successfully.
		/// </summary>
		public Exception Error { get; private set; }

		/// <summary>
		/// Путь к пакету.
		/// </summary>
		public string PackagePath { get; private set; }

		/// <summary>
		/// Признак того, что пакет успешно отправлен.
		/// </summary>
		public bool Success { get; private set; }

		#endregion
	}
}
