/*
 * Checks that a byte-array fragment sequence hands its tag to the base unchanged, as the same
 * instance.
 */
using Dicom;
using Xunit;

public class DicomFragmentSequenceTests
{
    private class PixelDataSequence : DicomFragmentSequenceT<byte[]>
    {
        public PixelDataSequence(DicomTag tag) : base(tag) { }
    }

    [Fact]
    public void Typed_sequence_hands_its_tag_to_the_base()
    {
        var tag = new DicomTag(0x7FE0, 0x0010);
        Assert.Same(tag, new PixelDataSequence(tag).Tag);
    }
}
