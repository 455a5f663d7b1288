namespace FenleZa.LabEQIP.Tests
{
    using FenleZa.LabEQIP.Common;
    using Xunit;

    public class StringResourcesTests
    {
        [Fact]
        public void MessagesLoadFromTheEmbeddedResourcesAndTakeTheirCallersArguments()
        {
            Assert.Equal("Name must be specified.", string.Format(StringResources.Validation_Required, "Name"));
            Assert.Equal("Latitude must be within -90 and 90.", string.Format(StringResources.Validation_Range, "Latitude", -90, 90));
        }
    }
}
