namespace Lantevan.WinNcc.Tests.ServiceLocation
{
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    public class ServiceLocatorTests
    {
        [Fact]
        public void ResolvesTheTypeThatTheProgramsConfigurationRegisters()
        {
            // ITimeServer must resolve to TimeServer from what ServiceLocator.Current is
            // configured with.
            Assert.IsType<TimeServer>(ServiceLocator.Current.Resolve<ITimeServer>());
        }
    }
}
