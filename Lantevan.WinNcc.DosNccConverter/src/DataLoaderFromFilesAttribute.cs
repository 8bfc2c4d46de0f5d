/*
 * Class attribute, repeatable and not inherited, that pairs a file name or regex pattern with a
 * destination table and an optional flag.
 */
using System;

namespace Lantevan.WinNcc.DosNccConverter
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true,  Inherited = false)]
	public class DataLoaderFromFilesAttribute : Attribute
	{
		public DataLoaderFromFilesAttribute()
		{
			
		}

		public string DestinationTableName { get; set; }

		public string FileName { get; set; }

		public bool IsOptional { get; set; }

		public string RegexPatternString { get; set; }
	}
}
