/*
 * Holds the DeleteObject name as an assembly-internal compile-time constant.
 */
namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
  internal static class StringConstants
  {
    public const string DeleteObject = "DeleteObject";
  }
}
