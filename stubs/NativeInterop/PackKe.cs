// Stand-in for pack_ke.dll, the maker's native packer of key information (its PKEGlue* exports), which can't be had
// here; KeyInformationPacker (Directories) calls these instead of P/Invoke. It keeps a package of named files in memory
// behind a handle and writes it out for real. Package format of this stand-in: "PKE1", Int32 file count, then per
// file its name (length-prefixed UTF-8), last write time (Int64 ticks), attributes (Int32), length (Int32) and bytes.
// A buffer opened here must be such a package or empty; the native library's own format is not known.
namespace Lantevan.WinNcc.NativeInterop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class PackKe
    {
        private const string Magic = "PKE1";

        /// <summary>
        /// Открыть пакет из буфера (пустой буфер - пустой пакет) и вернуть его описатель.
        /// </summary>
        public static IntPtr PKEGlueOpenBuffer(byte[] buffer, int size)
        {
            var files = new List<PackedFile>();
            if (size > 0)
            {
                using (var reader = new BinaryReader(new MemoryStream(buffer, 0, size), Encoding.UTF8))
                {
                    if (Encoding.ASCII.GetString(reader.ReadBytes(Magic.Length)) != Magic)
                    {
                        throw new InvalidDataException("Буфер не является пакетом ключевой информации.");
                    }
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        files.Add(new PackedFile
                        {
                            Name = reader.ReadString(),
                            LastWriteTime = new DateTime(reader.ReadInt64()),
                            Attributes = reader.ReadInt32(),
                            Data = reader.ReadBytes(reader.ReadInt32())
                        });
                    }
                }
            }
            return GCHandle.ToIntPtr(GCHandle.Alloc(files));
        }

        /// <summary>
        /// Добавить файл в пакет; файл с тем же именем заменяется.
        /// </summary>
        public static int PKEGlueAddFile(IntPtr handle, string name, byte[] data, int dataSize, int attr, DateTime lastWriteTime)
        {
            var files = GetFiles(handle);
            files.RemoveAll(file => file.Name == name);
            var copy = new byte[dataSize];
            Array.Copy(data, copy, dataSize);
            files.Add(new PackedFile { Name = name, Data = copy, Attributes = attr, LastWriteTime = lastWriteTime });
            return 0;
        }

        /// <summary>
        /// Записать пакет: размер возвращается всегда, байты пишутся, только если буфер задан.
        /// </summary>
        public static int PKEGlueSerializeToBuffer(IntPtr handle, IntPtr buffer, out int bufferSize)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                var files = GetFiles(handle);
                writer.Write(Encoding.ASCII.GetBytes(Magic));
                writer.Write(files.Count);
                foreach (var file in files)
                {
                    writer.Write(file.Name);
                    writer.Write(file.LastWriteTime.Ticks);
                    writer.Write(file.Attributes);
                    writer.Write(file.Data.Length);
                    writer.Write(file.Data);
                }
            }
            byte[] bytes = stream.ToArray();
            bufferSize = bytes.Length;
            if (buffer != IntPtr.Zero)
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
            }
            return 0;
        }

        /// <summary>
        /// Закрыть пакет и освободить описатель.
        /// </summary>
        public static void PKEGlueCloseObject(IntPtr handle)
        {
            GCHandle.FromIntPtr(handle).Free();
        }

        private static List<PackedFile> GetFiles(IntPtr handle)
        {
            return (List<PackedFile>)GCHandle.FromIntPtr(handle).Target;
        }

        private sealed class PackedFile
        {
            public string Name;
            public DateTime LastWriteTime;
            public int Attributes;
            public byte[] Data;
        }
    }
}
