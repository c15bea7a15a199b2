using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.ViewModel
{
    public class ContainerStyleTests
    {
        /// <summary>
        /// The QuickTime settings' Open and Closed radio buttons: picking one writes true to it and
        /// then false to the other, and the style stays the one picked.
        /// </summary>
        [Fact]
        public void UncheckingTheOtherStyleKeepsThePickedOne()
        {
            var settings = new MovContainerSettingsViewModel(new MovContainer());

            settings.Closed = true;
            settings.Open = false;
            Assert.True(settings.Closed);

            settings.Open = true;
            settings.Closed = false;
            Assert.True(settings.Open);
        }
    }
}
