using MELSAVEL.Bootloader.RS485;
using Xunit;

public class StartTests
{
    [Fact]
    public void NoArgumentsPrintsUsage()
    {
        Assert.Equal(1, Program.Main(new string[0]));
    }
}
