using System.Data;

namespace Dapper {
    /// <summary>
    /// Data reader that keeps the underlying reader and the command that produced it
    /// </summary>
    public interface IWrappedDataReader : IDataReader {
        /// <summary>
        /// Underlying reader
        /// </summary>
        IDataReader Reader { get; }

        /// <summary>
        /// Command that produced the reader
        /// </summary>
        IDbCommand Command { get; }
    }
}
