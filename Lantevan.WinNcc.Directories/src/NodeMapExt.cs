/*
 * Plain value struct with two ids and their two NumberCoordinatorInsideNetwork values; it has no
 * behavior.
 */
namespace Lantevan.WinNcc.Directories
{
	public struct NodeMapExt
	{
		public int Id1 { get; set; }

		public int Id2 { get; set; }

		public int NumberCoordinatorInsideNetwork1 { get; set; }

		public int NumberCoordinatorInsideNetwork2 { get; set; }
	}
}
