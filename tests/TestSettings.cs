// The parts keep process-wide state (the service locator's container, the id generator's table), which tests
// register into; test classes run one after another so that they don't replace each other's registrations.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Lantevan.WinNcc.Tests.NoAmbientTransaction]

namespace Lantevan.WinNcc.Tests
{
    using System;
    using System.Reflection;
    using System.Transactions;
    using Xunit.Sdk;

    /// <summary>
    /// Under Mono, WCF calls in some test classes (duplex clients, EventHandlingClientTests and EventHandlingServerTests)
    /// leave a TransactionScope, sometimes completed, as the test thread's ambient transaction; later connections
    /// would join it ("A transaction is already in progress") or fail ("The current TransactionScope is already
    /// complete"). Each test starts with no ambient transaction, as it would on a thread of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class NoAmbientTransactionAttribute : BeforeAfterTestAttribute
    {
        public override void Before(MethodInfo methodUnderTest)
        {
            typeof(Transaction).GetProperty("CurrentInternal", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
