/*
 * Checks that valueCannotBeEmpty puts its argument into a longer text rather than returning the
 * argument alone.
 */
using QuaraVel.Application.Resources;
using Xunit;

public class ResourcesTests
{
    [Fact]
    public void FormattedText_CarriesItsArgument()
    {
        string text = string.Format(Res_Strings.valueCannotBeEmpty, Res_Strings.sp_type);

        Assert.Contains(Res_Strings.sp_type, text);
        Assert.NotEqual(Res_Strings.sp_type, text);
    }
}
