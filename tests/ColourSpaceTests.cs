/*
 * Checks that each photometric interpretation maps to the expected OpenJPEG colour space and that
 * all three libjpeg bit depths agree on theirs.
 */
using Dicom.Imaging;
using Xunit;

public class ColourSpaceTests
{
    [Theory]
    [InlineData("Rgb", (int)COLOR_SPACE.CLRSPC_SRGB, (int)J_COLOR_SPACE.JCS_RGB)]
    [InlineData("Monochrome1", (int)COLOR_SPACE.CLRSPC_GRAY, (int)J_COLOR_SPACE.JCS_GRAYSCALE)]
    [InlineData("Monochrome2", (int)COLOR_SPACE.CLRSPC_GRAY, (int)J_COLOR_SPACE.JCS_GRAYSCALE)]
    [InlineData("PaletteColor", (int)COLOR_SPACE.CLRSPC_GRAY, (int)J_COLOR_SPACE.JCS_UNKNOWN)]
    [InlineData("YbrFull", (int)COLOR_SPACE.CLRSPC_SYCC, (int)J_COLOR_SPACE.JCS_YCbCr)]
    [InlineData("YbrFull422", (int)COLOR_SPACE.CLRSPC_SYCC, (int)J_COLOR_SPACE.JCS_YCbCr)]
    [InlineData("YbrPartial422", (int)COLOR_SPACE.CLRSPC_SYCC, (int)J_COLOR_SPACE.JCS_YCbCr)]
    [InlineData("anything else", (int)COLOR_SPACE.CLRSPC_UNKNOWN, (int)J_COLOR_SPACE.JCS_UNKNOWN)]
    public void Codecs_get_the_colour_space_of_the_photometric_interpretation(string name, int openJpeg, int libjpeg)
    {
        // A name with no such field makes GetField return null, so the last row passes a null
        // interpretation and expects the unknown values.
        var interpretation = (PhotometricInterpretation)typeof(PhotometricInterpretation).GetField(name)?.GetValue(null);

        Assert.Equal((COLOR_SPACE)openJpeg, Module1.GetOpenJpegColorSpace(interpretation));
        // PaletteColor is the one row where the codecs differ: gray for OpenJPEG, unknown for
        // libjpeg.
        Assert.Equal((J_COLOR_SPACE)libjpeg, Module1.GetJpeg8ColorSpace(interpretation));
        Assert.Equal((J_COLOR_SPACE)libjpeg, Module1.GetJpeg12ColorSpace(interpretation));
        Assert.Equal((J_COLOR_SPACE)libjpeg, Module1.GetJpeg16ColorSpace(interpretation));
    }
}
