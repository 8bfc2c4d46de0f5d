/*
 * Lists encryption algorithms with ResourceDescription keys; Gost is 0, the default value, and Aes
 * is implicitly 1.
 */
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Settings
{
    /// <summary>
    /// Алгоритм шифрования.
    /// </summary>
    public enum EncryptionAlgorithm
    {
        [ResourceDescription("GostEncryptionAlgorithm")]
        Gost = 0,

        [ResourceDescription("AesEncryptionAlgorithm")]
        Aes,
    }
}
