/*
 * Names two license file kinds, implicitly numbered: Re is 0 and Reg is 1.
 */
namespace Lantevan.WinNcc.Licensing
{
    public enum LicenseFileType
    {
        Re,
        Reg
    }
} 
