namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Тип файла сертификата
	/// </summary>
	public enum CertificateFileType
	{
		/// <summary>
		/// Numeric values are explicit, so existing members keep their numbers if new ones are
		/// added.
		/// </summary>
		Unknown = 0,
		Crl = 1,
		Trl = 2,
		P7s = 3
	}
}
