using Lanvonor.Program.Licensing;
using Xunit;

namespace Lanvonor.Tests
{
    public class StartTests
    {
        [Fact]
        public void HelpMarksTheOptionsAboveTheLicenceLevel()
        {
            string output;
            Assert.Equal(0, Behind.Run(new Licensed(), out output, "-?"));
            Assert.Contains("The following options require a valid license", output);
        }
    }
}
