using System;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Core;

/// <summary>
/// Writes the checksum file that HashProvider.CheckIntegrity reads over the program files (*.dll, *.exe) of a folder:
/// a line "file mac" for each and the line "checksum-file mac" over those lines joined, a mac being the first four
/// bytes of HashProvider's imito as hex. Usage: CheckSum folder checksum-file
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        var lines = Directory.GetFiles(args[0])
            .Select(Path.GetFileName)
            .Where(name => (name.EndsWith(".dll") || name.EndsWith(".exe")) && !name.Contains(" "))
            .OrderBy(name => name, StringComparer.Ordinal)
            .Select(name => name + " " + Mac(HashProvider.CalculateImito(File.ReadAllBytes(Path.Combine(args[0], name)))))
            .ToList();
        lines.Insert(0, args[1] + " " + Mac(HashProvider.CalculateImito(string.Join(string.Empty, lines))));
        File.WriteAllLines(Path.Combine(args[0], args[1]), lines);
    }

    private static string Mac(byte[] imito)
    {
        return BitConverter.ToInt32(imito, 0).ToString("X8");
    }
}
