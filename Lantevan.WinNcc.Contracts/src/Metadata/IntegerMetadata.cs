using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    /// <summary>
    /// Целочисленное значение параметра.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class IntegerMetadata : GenericMetadata<int>
    {
    }
}
