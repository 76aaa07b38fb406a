/*
 * Tests the libjpeg input callbacks at 8, 12 and 16 bits on a hand-built, cleared source manager.
 * Fill hands a pending buffer over once and pays any owed skip from it; skip moves within the
 * current buffer and owes whatever lies past its end.
 */
using Xunit;

public unsafe class JpegInputTests
{
    private readonly byte* source;
    private readonly jpeg_decompress_struct* cinfo;
    private readonly delegate*<jpeg_decompress_struct*, int> fill;
    private readonly delegate*<jpeg_decompress_struct*, int, void> skip;

    /// <summary>
    /// xUnit needs this public constructor; each theory builds its own instance through the private
    /// one.
    /// </summary>
    public JpegInputTests()
    {
    }

    private JpegInputTests(int bits)
    {
        // Offset 24 of the decompress struct points to the source manager.
        cinfo = (jpeg_decompress_struct*)Module1.Allocate(64);
        source = (byte*)Module1.Allocate(40);
        new System.Span<byte>(source, 40).Clear();
        *(int*)((byte*)cinfo + 24) = (int)source;
        // Any bits other than 8 or 12 pick the 16-bit callbacks.
        fill = bits == 8 ? &Module1.Jpeg8FillInputBuffer : bits == 12 ? &Module1.Jpeg12FillInputBuffer : &Module1.Jpeg16FillInputBuffer;
        skip = bits == 8 ? &Module1.Jpeg8SkipInputData : bits == 12 ? &Module1.Jpeg12SkipInputData : &Module1.Jpeg16SkipInputData;
    }

    private uint NextInputByte => *(uint*)source;
    private int BytesInBuffer => *(int*)(source + 4);
    private int SkipOwed => *(int*)(source + 28);

    private uint Pend(uint length)
    {
        uint buffer = (uint)Module1.Allocate(length);
        *(uint*)(source + 32) = buffer;
        *(uint*)(source + 36) = length;
        return buffer;
    }

    [Theory]
    [InlineData(8)]
    [InlineData(12)]
    [InlineData(16)]
    public void Pending_buffer_is_handed_over_once(int bits)
    {
        var input = new JpegInputTests(bits);
        Assert.Equal(0, input.fill(input.cinfo));

        uint buffer = input.Pend(100);
        Assert.Equal(1, input.fill(input.cinfo));
        Assert.Equal(buffer, input.NextInputByte);
        Assert.Equal(100, input.BytesInBuffer);
        // The fill clears the pending buffer and its length, so the next fill has nothing to hand
        // over and returns 0.
        Assert.Equal(0uL, *(ulong*)(input.source + 32));
        Assert.Equal(0, input.fill(input.cinfo));
    }

    [Theory]
    [InlineData(8)]
    [InlineData(12)]
    [InlineData(16)]
    public void Skip_past_the_buffer_is_carried_into_the_next_fills(int bits)
    {
        var input = new JpegInputTests(bits);
        uint first = input.Pend(100);
        input.fill(input.cinfo);
        input.skip(input.cinfo, 10);
        Assert.Equal(first + 10, input.NextInputByte);
        Assert.Equal(90, input.BytesInBuffer);

        // Only 90 bytes remain, so skipping 150 empties the buffer and owes 60.
        input.skip(input.cinfo, 150);
        Assert.Equal(first + 100, input.NextInputByte);
        Assert.Equal((0, 60), (input.BytesInBuffer, input.SkipOwed));

        uint second = input.Pend(40);
        // The 40 new bytes pay 40 of the 60 owed, leaving 20 owed and nothing to read, so fill
        // returns 0.
        Assert.Equal(0, input.fill(input.cinfo));
        Assert.Equal(second + 40, input.NextInputByte);
        Assert.Equal((0, 20), (input.BytesInBuffer, input.SkipOwed));

        uint third = input.Pend(50);
        // The last 20 owed come from the 50-byte buffer, leaving 30 to read.
        Assert.Equal(1, input.fill(input.cinfo));
        Assert.Equal(third + 20, input.NextInputByte);
        Assert.Equal((30, 0), (input.BytesInBuffer, input.SkipOwed));
    }
}
