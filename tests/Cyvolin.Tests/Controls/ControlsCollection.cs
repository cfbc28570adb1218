using Xunit;

namespace Cyvolin.Tests.Controls
{
    /// <summary>The controls share Application.Current and the phone's answers, so their tests run alone.</summary>
    [CollectionDefinition("Controls", DisableParallelization = true)]
    public class ControlsCollection
    {
    }
}
