namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
	/// <summary>
	/// Объект кэша (связь).
	/// </summary>
	public struct LinkDbCacheObject
	{
		/// <summary>
		/// Id узла (ЦУС) 1-го.
		/// </summary>
		public int FirstId { get; set; }

		/// <summary>
		/// Id узла (ЦУС) 2-го.
		/// </summary>
		public int SecondId { get; set; }

		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		/// <param name="obj"><inheritdoc/></param>
		/// <returns><inheritdoc/></returns>
		public override bool Equals(object obj)
		{
			// Boxed values of any other type, and null, are never equal.
			if (obj == null || !(obj is LinkDbCacheObject))
			{
				return false;
			}

			var link = (LinkDbCacheObject)obj;
			return link.FirstId == FirstId && link.SecondId == SecondId;
		}

		/// <summary>
		/// <inheritdoc/>
		/// </summary>
		/// <returns><inheritdoc/></returns>
		public override int GetHashCode()
		{
			// The two ids overlap unless FirstId is under 0x10000 and SecondId is under 0x10000. A
			// and B in reversed order give different hashes and are not equal.
			return FirstId << 16 | SecondId;
		}
	}
}
