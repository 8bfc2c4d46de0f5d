using System;
using System.Diagnostics.CodeAnalysis;

namespace Dapper {
    /// <summary>
    /// Bit flags: values combine with OR, e.g. Buffered | NoCache = 5.
    /// </summary>
    [Flags]
    public enum CommandFlags {
        /// <summary>
        /// No options specified
        /// </summary>
        None = 0,

        /// <summary>
        /// Should buffer the results of this command?
        /// </summary>
        Buffered = 1 << 0, // value: 1

        /// <summary>
        /// Pipelined execution of the command
        /// </summary>
        Pipelined = 1 << 1, // value: 2

        /// <summary>
        /// Should the plan for this query not be cached?
        /// </summary>
        NoCache = 1 << 2 // value: 4
    }
}
