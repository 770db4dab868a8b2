using Xunit;

public class ServerTests : GameTest
{
}
