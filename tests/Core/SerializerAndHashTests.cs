namespace Lantevan.WinNcc.Tests.Core
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Core.Serializers;
    using Xunit;

    public class SerializerAndHashTests
    {
        [DataContract]
        public class Sample
        {
            [DataMember]
            public string Name { get; set; }

            [DataMember]
            public int Number { get; set; }
        }

        [Fact]
        public void SerializersRoundTripAnObject()
        {
            // Both serializers must round-trip the same DataContract type, Cyrillic text included.
            foreach (ICustomSerializer serializer in new ICustomSerializer[] { new CustomXmlSerializer(), new CustomDataContractSerializer() })
            {
                var text = serializer.Serialize(new Sample { Name = "Узел", Number = 7 });
                var copy = serializer.Deserialize<Sample>(text);

                Assert.Equal("Узел", copy.Name);
                Assert.Equal(7, copy.Number);
            }
        }

        [Fact]
        public void SaltedHashDependsOnContentAndSalt()
        {
            var salt = Guid.NewGuid();

            Assert.Equal(HashProvider.GetHash(new byte[] { 1, 2, 3 }, salt), HashProvider.GetHash(new byte[] { 1, 2, 3 }, salt));
            Assert.NotEqual(HashProvider.GetHash(new byte[] { 1, 2, 3 }, salt), HashProvider.GetHash(new byte[] { 1, 2, 4 }, salt));
            // The same content with a different salt must hash differently.
            Assert.NotEqual(HashProvider.GetHash(new byte[] { 1, 2, 3 }, salt), HashProvider.GetHash(new byte[] { 1, 2, 3 }, Guid.NewGuid()));
        }

        [Fact]
        public void IntegrityCheckPassesSignedFilesAndRefusesAChangedOne()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "a.dll"), "program");
            // A line is the file name, a space and the MAC: the first four bytes as an Int32 in
            // hex, with no leading zeros.
            var fileLine = "a.dll " + Mac(File.ReadAllBytes(Path.Combine(directory, "a.dll")));
            // The list's own line covers the first line as UTF-8, with no line break.
            File.WriteAllLines(Path.Combine(directory, "mac.txt"), new[] { fileLine, "mac.txt " + Mac(System.Text.Encoding.UTF8.GetBytes(fileLine)) });

            Assert.True(HashProvider.CheckIntegrity(directory, "mac.txt"));

            File.WriteAllText(Path.Combine(directory, "a.dll"), "changed");
            Assert.False(HashProvider.CheckIntegrity(directory, "mac.txt"));
            Directory.Delete(directory, true);
        }

        private static string Mac(byte[] data)
        {
            return BitConverter.ToInt32(HashProvider.CalculateImito(data), 0).ToString("X");
        }
    }
}
