/// <summary>
/// Declares the native types Module1 handles by pointer, most as empty structs, so their fields are
/// reached by byte offset, as the tests reach the source manager at offset 24 of
/// jpeg_decompress_struct. The colour space enums fix the codec values the lookups return, with
/// unknown as -1 for COLOR_SPACE but 0 for J_COLOR_SPACE. gcroot holds one IntPtr. Each bit depth's
/// SourceManagerStruct sits in its own namespace, so the three same-named types stay apart.
/// </summary>
internal struct opj_dparameters { }
internal struct opj_dinfo { }
internal struct opj_cio { }
internal struct opj_image { }
internal struct opj_image_comptparm { }
internal struct opj_event_mgr { }
internal struct opj_common_struct { }
internal struct opj_cinfo { }
internal struct opj_cparameters { }

internal enum CODEC_FORMAT { }

internal enum COLOR_SPACE
{
    CLRSPC_UNKNOWN = -1,
    CLRSPC_SRGB = 1,
    CLRSPC_GRAY = 2,
    CLRSPC_SYCC = 3
}

internal struct jpeg_error_mgr { }
internal struct jpeg_decompress_struct { }
internal struct jpeg_compress_struct { }

internal enum J_COLOR_SPACE
{
    JCS_UNKNOWN = 0,
    JCS_GRAYSCALE = 1,
    JCS_RGB = 2,
    JCS_YCbCr = 3
}

internal struct _GUID { }
internal struct __std_exception_data { }
internal struct _EXCEPTION_POINTERS { }

/// <summary>
/// The slot of one GCHandle, written by Module1.AllocHandle.
/// </summary>
internal struct gcroot
{
    internal System.IntPtr handle;
}

internal enum __scrt_native_startup_state
{
    not_initialized = 0,
    initialized
}

namespace std
{
    internal struct exception_ptr { }
    internal struct _Container_base0 { }
    internal struct _Container_base12 { }
    internal struct _Iterator_base12 { }
    internal struct _String_alloc { }
    internal struct _Compressed_pair { }

    internal struct _String_val
    {
        internal struct _Bxty { }
    }

    internal struct allocator { }
    internal struct basic_string { }
}

namespace charls
{
    internal enum ApiResult { }
    internal struct JlsParameters { }
}

namespace Dicom.Imaging.Codec.Jpeg.IJG8
{
    internal struct SourceManagerStruct { }
}

namespace Dicom.Imaging.Codec.Jpeg.IJG12
{
    internal struct SourceManagerStruct { }
}

namespace Dicom.Imaging.Codec.Jpeg.IJG16
{
    internal struct SourceManagerStruct { }
}
