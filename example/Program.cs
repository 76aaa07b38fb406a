using System;
using Dicom;
using Dicom.Imaging;

// A DICOM fragment sequence as a codec declares it: compressed frames kept as byte arrays.
public class PixelDataFragments : DicomFragmentSequenceT<byte[]>
{
    public PixelDataFragments(DicomTag tag) : base(tag) { }
}

public static unsafe class Program
{
    private static void AtExit() => Console.WriteLine("exit list: the module unloaded");

    public static void Main()
    {
        foreach (var (name, interpretation) in new[] { ("RGB", PhotometricInterpretation.Rgb), ("MONOCHROME2", PhotometricInterpretation.Monochrome2), ("YBR_FULL_422", PhotometricInterpretation.YbrFull422) })
        {
            Console.WriteLine($"{name}: libjpeg {Module1.GetJpeg8ColorSpace(interpretation)}, OpenJPEG {Module1.GetOpenJpegColorSpace(interpretation)}");
        }

        // The decompress struct points to the source manager at offset 24; the source manager keeps
        // next_input_byte at 0, bytes_in_buffer at 4, the skip owed at 28 and the pending buffer at 32.
        var cinfo = (jpeg_decompress_struct*)Module1.Allocate(64);
        var source = (byte*)Module1.Allocate(40);
        new Span<byte>(source, 40).Clear();
        *(int*)((byte*)cinfo + 24) = (int)source;
        void Pend(ReadOnlySpan<byte> data)
        {
            var buffer = (byte*)Module1.Allocate((uint)data.Length);
            data.CopyTo(new Span<byte>(buffer, data.Length));
            *(uint*)(source + 32) = (uint)buffer;
            *(uint*)(source + 36) = (uint)data.Length;
        }
        void Show(string call) => Console.WriteLine($"{call}: {*(int*)(source + 4)} bytes in buffer, skip owed {*(int*)(source + 28)}, next byte {(*(int*)(source + 4) > 0 ? (*(byte*)*(uint*)source).ToString() : "none")}");

        // A stream of 160 bytes, each holding its own position, in two buffers.
        var stream = new byte[160];
        for (int i = 0; i < stream.Length; i++) stream[i] = (byte)i;
        Pend(stream.AsSpan(0, 100));
        Show($"fill returns {Module1.Jpeg8FillInputBuffer(cinfo)}");
        Module1.Jpeg8SkipInputData(cinfo, 130);
        Show("skip 130");
        Pend(stream.AsSpan(100));
        Show($"fill returns {Module1.Jpeg8FillInputBuffer(cinfo)}");

        var fragments = new PixelDataFragments(new DicomTag(0x7FE0, 0x0010));
        Console.WriteLine($"{fragments.GetType().Name} keeps tag ({fragments.Tag.Group:X4},{fragments.Tag.Element:X4})");

        fixed (uint* size = &Module1.__exit_list_size_app_domain)
        fixed (delegate*<void>** end = &Module1.__onexitend_app_domain, begin = &Module1.__onexitbegin_app_domain)
        {
            Console.WriteLine($"registered at exit: {Module1._atexit_helper(&AtExit, size, end, begin)}");
        }
    }
}
