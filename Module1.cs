/*
 * Declares the native functions this class calls and provides the managed glue around them. The
 * glue maps DICOM photometric interpretations to OpenJPEG and libjpeg colour spaces, and supplies
 * libjpeg source callbacks that feed buffered input and carry unfinished skips over to the next
 * fill. It also holds small string and allocator helpers that work on raw memory by fixed byte
 * offsets, and runs the module's load and unload lifecycle. Initialize counts loaded domains and
 * keeps a failure message in a GCHandle that later stages overwrite, and DomainUnload or Cleanup
 * reverse that count. Exit callbacks live in lists whose pointers are stored encoded and grown
 * under a reference-counted Monitor lock.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

using charls;
using Dicom.Imaging;
using Dicom.Imaging.Codec.Jpeg;

internal partial class Module1
{
    /// <summary>
    /// [FixedAddressValueType] keeps each static below at one fixed address for its lifetime, so
    /// native code can hold a pointer to it; in this class this field is only written, to
    /// Progress.None, by ResetVtableProgress.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress vtableProgress;
    /// <summary>
    /// DomainUnload swaps this to 1 with Interlocked.Exchange and goes on only when the old value
    /// was 0, so one unload event at most does the teardown; ResetUninitialized puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializedFlag;
    /// <summary>
    /// Written here only by ResetNativeProgress, which sets it to Progress.None.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress nativeProgress;
    /// <summary>
    /// DomainUnload does nothing while this is 0; ResetModuleLoaded sets it to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int isModuleLoaded;
    /// <summary>
    /// Written here only by ResetPerProcessProgress, which sets it to Progress.None.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress perProcessProgress;
    /// <summary>
    /// Written here only by ResetNativeInitialized, which sets it to false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool nativeInitializedFlag;
    /// <summary>
    /// Written here only by ResetPerAppDomainProgress, which sets it to Progress.None.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress perAppDomainProgress;
    /// <summary>
    /// One past the last used entry of the app-domain exit list, stored in EncodePointer form;
    /// _initatexit_app_domain starts it equal to the begin pointer, which means an empty list.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// When not null, GetLockHandle reads this as the IntPtr form of a GCHandle; SetLockHandle
    /// nulls it before storing a new lock object.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Number of outstanding lock references: AddLockReference resets it to 0 when it creates a new
    /// lock object and then adds 1, and RemoveLockReference frees the lock when it drops back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockCount;
    /// <summary>
    /// Capacity of the app-domain exit list in entries; the list arithmetic in _atexit_helper
    /// counts 4 bytes per entry, so the starting value of 32 matches the 128 bytes from
    /// AllocHGlobal.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored encoded like the end pointer; it must go through
    /// DecodePointer before it is dereferenced or passed to ReAllocHGlobal.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// The exit-list pointers are kept only in encoded form: _atexit_helper decodes both ends
    /// before using them and encodes them again before storing, and the _initatexit methods encode
    /// the fresh block.
    /// </summary>
    [DllImportAttribute("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* _Ptr);
    /// <summary>
    /// Inverse of DecodePointer; a stored value gives back the real address only when passed
    /// through the matching DecodePointer call.
    /// </summary>
    [DllImportAttribute("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* _Ptr);
    /// <summary>
    /// Like the other msvcrt imports in this class, these bind with the cdecl convention and
    /// SetLastError set.
    /// </summary>
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    /// <summary>
    /// OpenJPEG entry points; handles from opj_create_compress, opj_create_decompress and
    /// opj_cio_open are released by the matching opj_destroy_compress, opj_destroy_decompress and
    /// opj_cio_close.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_set_default_decoder_parameters(opj_dparameters* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_dinfo* opj_create_decompress(CODEC_FORMAT p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int cio_tell(opj_cio* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_image* opj_image_create(int p0, opj_image_comptparm* p1, COLOR_SPACE p2);
    /// <summary>
    /// The three opj_*_callback methods further down take (sbyte* msg, void* usr), the shape of an
    /// OpenJPEG message handler.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_event_mgr* opj_set_event_mgr(opj_common_struct* p0, opj_event_mgr* p1, void* p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_setup_encoder(opj_cinfo* p0, opj_cparameters* p1, opj_image* p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_image* opj_decode(opj_dinfo* p0, opj_cio* p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_setup_decoder(opj_dinfo* p0, opj_dparameters* p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int opj_encode(opj_cinfo* p0, opj_cio* p1, opj_image* p2, sbyte* p3);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_cio_close(opj_cio* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_set_default_encoder_parameters(opj_cparameters* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_image_destroy(opj_image* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_destroy_compress(opj_cinfo* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void opj_destroy_decompress(opj_dinfo* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_cinfo* opj_create_compress(CODEC_FORMAT p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe opj_cio* opj_cio_open(opj_common_struct* p0, byte* p1, int p2);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();
    /// <summary>
    /// CharLS decode call; it returns a charls ApiResult and takes its buffers as raw pointers with
    /// 32-bit sizes.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ApiResult JpegLsDecode(void* p0, uint p1, void* p2, uint p3, JlsParameters* p4, sbyte* p5);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, uint p1);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);
    /// <summary>
    /// p2 is a uint pointer, so this call can write a count back into caller storage.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ApiResult JpegLsEncode(void* p0, uint p1, uint* p2, void* p3, uint p4, JlsParameters* p5, sbyte* p6);
    /// <summary>
    /// Raw allocation used by AllocateBytes, Allocate, AllocateChars and AllocateLargeBlock; only
    /// AllocateLargeBlock checks the result for null.
    /// </summary>
    [DllImportAttribute("msvcrt")]
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteSized(void* p0, uint p1);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);
    /// <summary>
    /// 12-bit libjpeg entry points; these pass scanline rows as short**, where the 8-bit group uses
    /// byte** and the 16-bit group ushort**.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe jpeg_error_mgr* jpeg12_std_error(jpeg_error_mgr* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg12_read_header(jpeg_decompress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_simple_lossless(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_set_defaults(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_start_compress(jpeg_compress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_CreateDecompress(jpeg_decompress_struct* p0, int p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_destroy_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg12_start_decompress(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_finish_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_set_quality(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_CreateCompress(jpeg_compress_struct* p0, int p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_calc_output_dimensions(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_set_colorspace(jpeg_compress_struct* p0, J_COLOR_SPACE p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_simple_progression(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg12_read_scanlines(jpeg_decompress_struct* p0, short** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg12_write_scanlines(jpeg_compress_struct* p0, short** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg12_destroy_decompress(jpeg_decompress_struct* p0);
    /// <summary>
    /// 16-bit libjpeg entry points, the same set as the 12-bit group with ushort** rows.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_calc_output_dimensions(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg16_start_decompress(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_simple_progression(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg16_write_scanlines(jpeg_compress_struct* p0, ushort** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_set_defaults(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_destroy_decompress(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg16_read_scanlines(jpeg_decompress_struct* p0, ushort** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_start_compress(jpeg_compress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_finish_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_set_quality(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_set_colorspace(jpeg_compress_struct* p0, J_COLOR_SPACE p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_destroy_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe jpeg_error_mgr* jpeg16_std_error(jpeg_error_mgr* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_CreateDecompress(jpeg_decompress_struct* p0, int p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg16_read_header(jpeg_decompress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_simple_lossless(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg16_CreateCompress(jpeg_compress_struct* p0, int p1, uint p2);
    /// <summary>
    /// 8-bit libjpeg entry points, the same set again with byte** rows.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe jpeg_error_mgr* jpeg8_std_error(jpeg_error_mgr* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_CreateDecompress(jpeg_decompress_struct* p0, int p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_calc_output_dimensions(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_destroy_decompress(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg8_read_header(jpeg_decompress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int jpeg8_start_decompress(jpeg_decompress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_set_defaults(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_set_quality(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg8_write_scanlines(jpeg_compress_struct* p0, byte** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_start_compress(jpeg_compress_struct* p0, int p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_finish_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_CreateCompress(jpeg_compress_struct* p0, int p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_destroy_compress(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint jpeg8_read_scanlines(jpeg_decompress_struct* p0, byte** p1, uint p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_set_colorspace(jpeg_compress_struct* p0, J_COLOR_SPACE p1);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_simple_lossless(jpeg_compress_struct* p0, int p1, int p2);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void jpeg8_simple_progression(jpeg_compress_struct* p0);
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();
    /// <summary>
    /// ExitCallback calls this only while nativeRuntimeStarted is set.
    /// </summary>
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();
    [MethodImplAttribute(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
    [DllImportAttribute("msvcrt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.None, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// Empty body: the OpenJPEG error text in msg is dropped and usr is never read.
    /// </summary>
    internal static unsafe void opj_error_callback(sbyte* msg, void* usr)
    {
    }

    /// <summary>
    /// Empty body: warning messages are dropped in the same way.
    /// </summary>
    internal static unsafe void opj_warning_callback(sbyte* msg, void* usr)
    {
    }

    /// <summary>
    /// Empty body: info messages are dropped in the same way.
    /// </summary>
    internal static unsafe void opj_info_callback(sbyte* msg, void* usr)
    {
    }

    /// <summary>
    /// Goes through a chain of == tests and returns on the first match. PaletteColor gives grey
    /// here, while the three libjpeg mappings below give unknown for it. Any interpretation not
    /// listed falls through to CLRSPC_UNKNOWN.
    /// </summary>
    internal static COLOR_SPACE GetOpenJpegColorSpace(PhotometricInterpretation photometricInterpretation)
    {
        if (photometricInterpretation == PhotometricInterpretation.Rgb)
        {
            return COLOR_SPACE.CLRSPC_SRGB;
        }
        if (photometricInterpretation == PhotometricInterpretation.Monochrome1 || photometricInterpretation == PhotometricInterpretation.Monochrome2)
        {
            return COLOR_SPACE.CLRSPC_GRAY;
        }
        // A palette image holds one index sample per pixel, so it is described as a single grey
        // channel and not by the colours the indices stand for.
        if (photometricInterpretation == PhotometricInterpretation.PaletteColor)
        {
            return COLOR_SPACE.CLRSPC_GRAY;
        }
        // All three YBR variants share one colour space, so the 422 subsampling is not carried in
        // this value.
        if (photometricInterpretation == PhotometricInterpretation.YbrFull || photometricInterpretation == PhotometricInterpretation.YbrFull422 || photometricInterpretation == PhotometricInterpretation.YbrPartial422)
        {
            return COLOR_SPACE.CLRSPC_SYCC;
        }
        return COLOR_SPACE.CLRSPC_UNKNOWN;
    }

    /// <summary>
    /// Placement form: returns _Where untouched and allocates nothing, and _Size is ignored, so the
    /// caller's storage must already be large enough for the object built there.
    /// </summary>
    internal static unsafe void* @new(uint _Size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* @this)
    {
        __ExceptionPtrDestroy(@this);
    }

    [SpecialName]
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* @this, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(@this, _Rhs);
        return @this;
    }

    /// <summary>
    /// Constant upper bound, 2147483647, with no input.
    /// </summary>
    internal static int MaxInt32()
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Copies exactly one sbyte from _Right to _Left; both pointers must be valid.
    /// </summary>
    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Does nothing; there is no state to release.
    /// </summary>
    internal static unsafe void DestroyContainerBase0(std._Container_base0* @this)
    {
    }

    /// <summary>
    /// Assignment sets the first word of @this to 0 instead of copying it from _Right.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Container_base12* AssignContainerBase12(std._Container_base12* @this, std._Container_base12* _Right)
    {
        *(int*)@this = 0;
        // Returning @this lets the assignment be chained.
        return @this;
    }

    /// <summary>
    /// A null parent leaves @this unchanged.
    /// </summary>
    internal static unsafe void AdoptContainer(std._Iterator_base12* @this, std._Container_base12* _Parent)
    {
        // Only the first 32-bit word is copied; the rest of @this keeps its old contents.
        if (_Parent != null)
        {
            *(int*)@this = *(int*)_Parent;
        }
    }

    /// <summary>
    /// Identity: returns _Count unchanged.
    /// </summary>
    internal static uint PassThroughCount(uint _Count)
    {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(uint _Bytes)
    {
        return @new(_Bytes);
    }

    /// <summary>
    /// Does nothing; no memory is released through this method or through the three empty methods
    /// after it.
    /// </summary>
    internal static unsafe void DestroyStringAllocator(std._String_alloc* @this)
    {
    }

    internal static unsafe void DestroyStringPair(std._Compressed_pair* @this)
    {
    }

    internal static unsafe void DestroyStringValue(std._String_val* @this)
    {
    }

    internal static unsafe void DestroyStringBuffer(std._String_val._Bxty* @this)
    {
    }

    /// <summary>
    /// True when the 32-bit word at byte offset 20 is 16 or more. GetStringPointer uses the same
    /// test to choose between a pointer held in the first word and the bytes stored inline. For
    /// example, a word of 15 gives false and 16 gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool UsesHeapBuffer(std._String_val* @this)
    {
        return 16u <= (uint)(*(int*)((byte*)@this + 20));
    }

    internal static unsafe sbyte* GetStringPointer(std._String_val* @this)
    {
        sbyte* result = (sbyte*)@this;
        if (16u <= (uint)(*(int*)((byte*)@this + 20)))
        {
            result = (sbyte*)(*(int*)@this);
        }
        return result;
    }

    internal static unsafe std.allocator* ConstructAllocator(std.allocator* @this, std.allocator* _Al)
    {
        return @this;
    }

    /// <summary>
    /// This getter and the three after it are zero-offset casts: each returns the same address it
    /// was given, only retyped, so the const and non-const forms do not differ.
    /// </summary>
    internal static unsafe std._String_val* GetStringValueFromBase(std._String_alloc* @this)
    {
        return (std._String_val*)@this;
    }

    internal static unsafe std._String_val* GetStringValueFromBaseConst(std._String_alloc* @this)
    {
        return (std._String_val*)@this;
    }

    internal static unsafe std.allocator* GetAllocatorFromBase(std._String_alloc* @this)
    {
        return (std.allocator*)@this;
    }

    internal static unsafe std.allocator* GetAllocatorFromBaseConst(std._String_alloc* @this)
    {
        return (std.allocator*)@this;
    }

    internal static unsafe void DestroyStringBase(std._String_alloc* @this)
    {
    }

    internal static unsafe uint MaxStringSize(std.basic_string* @this)
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Returns a pointer, not a value, so the caller can write through the winner. Ties go to
    /// _Left: with *_Left = 5 and *_Right = 5 the result is _Left, and with 3 against 7 it is
    /// _Right.
    /// </summary>
    internal static unsafe uint* MaxOf(uint* _Left, uint* _Right)
    {
        uint* result;
        if (*_Left >= *_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal static unsafe sbyte* AllocateChars(std.allocator* @this, uint _Count)
    {
        if (_Count >= 4096u)
        {
            return (sbyte*)(AllocateLargeBlock(_Count));
        }
        if (_Count != 0u)
        {
            return (sbyte*)(@new(_Count));
        }
        return null;
    }

    /// <summary>
    /// Like the base getters above, this and the next three return the input address retyped.
    /// </summary>
    internal static unsafe std._String_val* GetStringValueFromPair(std._Compressed_pair* @this)
    {
        return (std._String_val*)@this;
    }

    internal static unsafe std._String_val* GetStringValueFromPairConst(std._Compressed_pair* @this)
    {
        return (std._String_val*)@this;
    }

    internal static unsafe std.allocator* GetAllocatorFromPair(std._Compressed_pair* @this)
    {
        return (std.allocator*)@this;
    }

    internal static unsafe std.allocator* GetAllocatorFromPairConst(std._Compressed_pair* @this)
    {
        return (std.allocator*)@this;
    }

    internal static unsafe uint MaxAllocationSize(std.allocator* @this)
    {
        return uint.MaxValue;
    }

    /// <summary>
    /// Ties go to _Left here too, because the test is *_Right &gt;= *_Left. With 5 against 5 the
    /// result is _Left, and with 9 against 4 it is _Right.
    /// </summary>
    internal static unsafe uint* MinOf(uint* _Left, uint* _Right)
    {
        uint* result;
        if (*_Right >= *_Left)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Identity: returns _Ptr unchanged.
    /// </summary>
    internal static unsafe sbyte* PassThroughPointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Identity on the address of a pointer, not on the pointer it holds.
    /// </summary>
    internal static unsafe sbyte** PassThroughPointerReference(sbyte** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Does nothing; the pointer slot needs no teardown.
    /// </summary>
    internal static unsafe void DestroyPointer(std.allocator* @this, sbyte** _Ptr)
    {
    }

    internal static unsafe void ConstructPointer(std.allocator* @this, sbyte** _Ptr, sbyte** _Val)
    {
        *(int*)_Ptr = *(int*)_Val;
    }

    internal static unsafe void* Allocate(uint _Bytes)
    {
        if (_Bytes >= 4096u)
        {
            return AllocateLargeBlock(_Bytes);
        }
        if (_Bytes != 0u)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static unsafe std._String_val._Bxty* GetBuffer(std._String_val._Bxty* @this)
    {
        return @this;
    }

    /// <summary>
    /// Identity: returns _Arg unchanged.
    /// </summary>
    internal static unsafe std.allocator* ForwardAllocator(std.allocator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Identity: returns _Arg unchanged.
    /// </summary>
    internal static unsafe sbyte** ForwardPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void* AllocateLargeBlock(uint _Bytes)
    {
        // If the addition wraps, the sum is no larger than _Bytes, and the size is pinned to
        // uint.MaxValue. Without that, too few bytes would be allocated. For example, 0xFFFFFFF0 +
        // 35 wraps to 19.
        uint size = _Bytes + 35u;
        if (size <= _Bytes)
        {
            size = uint.MaxValue;
        }
        // Addresses are handled as 32-bit uint values here and in the rounding below.
        uint block = (uint)@new(size);
        if (block == 0)
        {
            // A null block goes to the msvcrt invalid-parameter handler; null is returned only if
            // that call comes back.
            _invalid_parameter_noinfo_noreturn();
            return null;
        }
        // Adding 35 and then clearing the low 5 bits gives an address between block + 4 and block
        // + 35. That leaves room for the saved word and at least _Bytes bytes after it. For
        // example, block 0x1000 gives 0x1020, block+0x1C holds 0x1000, and 4099 of the 4131 bytes
        // remain for 4096 requested.
        byte* aligned = (byte*)((block + 35u) & ~31u);
        *(int*)(aligned - 4) = (int)block;
        return aligned;
    }

    /// <summary>
    /// The same chain of tests as the OpenJPEG mapping, except that PaletteColor gives JCS_UNKNOWN,
    /// as does anything not listed.
    /// </summary>
    internal static J_COLOR_SPACE GetJpeg12ColorSpace(PhotometricInterpretation photometricInterpretation)
    {
        if (photometricInterpretation == PhotometricInterpretation.Rgb)
        {
            return J_COLOR_SPACE.JCS_RGB;
        }
        if (photometricInterpretation == PhotometricInterpretation.Monochrome1 || photometricInterpretation == PhotometricInterpretation.Monochrome2)
        {
            return J_COLOR_SPACE.JCS_GRAYSCALE;
        }
        if (photometricInterpretation == PhotometricInterpretation.PaletteColor)
        {
            return J_COLOR_SPACE.JCS_UNKNOWN;
        }
        if (photometricInterpretation == PhotometricInterpretation.YbrFull || photometricInterpretation == PhotometricInterpretation.YbrFull422 || photometricInterpretation == PhotometricInterpretation.YbrPartial422)
        {
            return J_COLOR_SPACE.JCS_YCbCr;
        }
        return J_COLOR_SPACE.JCS_UNKNOWN;
    }

    /// <summary>
    /// Empty: no preparation is needed, because the fill callback takes its data from the
    /// pending-buffer fields.
    /// </summary>
    internal static unsafe void Jpeg12InitSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Moves a pending buffer into the live input fields. Offset 32 holds the buffer address and
    /// offset 36 its length, and these go into offsets 0 and 4. Both pending words are cleared so
    /// the same buffer is not handed over twice. Any skip left in offset 28 is then applied. The
    /// method returns 1 when bytes are ready and 0 when none are.
    /// </summary>
    internal static unsafe int Jpeg12FillInputBuffer(jpeg_decompress_struct* cinfo)
    {
        // The source-manager pointer is taken from byte 24 of cinfo, read as a 32-bit address.
        Dicom.Imaging.Codec.Jpeg.IJG12.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG12.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint pendingBuffer = (uint)(*(int*)((void*)((uint)source + 32u)));
        // With no pending buffer the live fields stay as they are and 0 is returned, so the caller
        // gets no new data until another buffer is put in place.
        if (pendingBuffer == 0u)
        {
            return 0;
        }
        (*(int*)source) = (int)pendingBuffer;
        (*(int*)((void*)((uint)source + 4u))) = *(int*)((void*)((uint)source + 36u));
        (*(int*)((void*)((uint)source + 32u))) = 0;
        (*(int*)((void*)((uint)source + 36u))) = 0;
        // Applies what an earlier skip could not finish. For example, with 1000 new bytes and 300
        // to skip, the read pointer moves 300, 700 remain, the skip is cleared, and 1 is returned.
        int skipBytes = *(int*)((void*)((uint)source + 28u));
        if (skipBytes > 0)
        {
            uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
            // The skip is longer than this buffer. For example, with 1000 bytes and 1500 to skip,
            // the whole buffer is passed over, 500 stays in offset 28 for the next buffer, and 0
            // is returned because nothing is left to read.
            if (available < (uint)skipBytes)
            {
                (*(int*)((void*)((uint)source + 28u))) = skipBytes - (int)available;
                (*(int*)source) = *(int*)source + (int)available;
                (*(int*)((void*)((uint)source + 4u))) = 0;
                return 0;
            }
            (*(int*)((void*)((uint)source + 4u))) = (int)available - skipBytes;
            (*(int*)source) = *(int*)source + skipBytes;
            (*(int*)((void*)((uint)source + 28u))) = 0;
        }
        // Bytes are now available, starting just after any skipped part.
        return 1;
    }

    /// <summary>
    /// Advances the read pointer by num_bytes when the current buffer holds that many. Otherwise it
    /// uses up the buffer and saves the shortfall in offset 28, where the fill callback applies it
    /// to the next buffer. For example, with 200 available and 500 asked, the pointer moves 200, 0
    /// remain, and 300 is stored. With num_bytes 0 nothing moves.
    /// </summary>
    internal static unsafe void Jpeg12SkipInputData(jpeg_decompress_struct* cinfo, int num_bytes)
    {
        Dicom.Imaging.Codec.Jpeg.IJG12.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG12.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
        if (available < (uint)num_bytes)
        {
            (*(int*)((void*)((uint)source + 28u))) = num_bytes - (int)available;
            (*(int*)source) = *(int*)source + (int)available;
            (*(int*)((void*)((uint)source + 4u))) = 0;
            return;
        }
        (*(int*)((void*)((uint)source + 4u))) = (int)available - num_bytes;
        (*(int*)source) = *(int*)source + num_bytes;
        (*(int*)((void*)((uint)source + 28u))) = 0;
    }

    /// <summary>
    /// Empty: nothing is released at the end of decoding.
    /// </summary>
    internal static unsafe void Jpeg12TermSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Identical mapping to GetJpeg12ColorSpace, for the 16-bit library.
    /// </summary>
    internal static J_COLOR_SPACE GetJpeg16ColorSpace(PhotometricInterpretation photometricInterpretation)
    {
        if (photometricInterpretation == PhotometricInterpretation.Rgb)
        {
            return J_COLOR_SPACE.JCS_RGB;
        }
        if (photometricInterpretation == PhotometricInterpretation.Monochrome1 || photometricInterpretation == PhotometricInterpretation.Monochrome2)
        {
            return J_COLOR_SPACE.JCS_GRAYSCALE;
        }
        if (photometricInterpretation == PhotometricInterpretation.PaletteColor)
        {
            return J_COLOR_SPACE.JCS_UNKNOWN;
        }
        if (photometricInterpretation == PhotometricInterpretation.YbrFull || photometricInterpretation == PhotometricInterpretation.YbrFull422 || photometricInterpretation == PhotometricInterpretation.YbrPartial422)
        {
            return J_COLOR_SPACE.JCS_YCbCr;
        }
        return J_COLOR_SPACE.JCS_UNKNOWN;
    }

    /// <summary>
    /// Empty, as in the 12-bit version.
    /// </summary>
    internal static unsafe void Jpeg16InitSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Same logic as Jpeg12FillInputBuffer with the same byte offsets, typed for the 16-bit source
    /// manager.
    /// </summary>
    internal static unsafe int Jpeg16FillInputBuffer(jpeg_decompress_struct* cinfo)
    {
        Dicom.Imaging.Codec.Jpeg.IJG16.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG16.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint pendingBuffer = (uint)(*(int*)((void*)((uint)source + 32u)));
        if (pendingBuffer == 0u)
        {
            return 0;
        }
        (*(int*)source) = (int)pendingBuffer;
        (*(int*)((void*)((uint)source + 4u))) = *(int*)((void*)((uint)source + 36u));
        (*(int*)((void*)((uint)source + 32u))) = 0;
        (*(int*)((void*)((uint)source + 36u))) = 0;
        int skipBytes = *(int*)((void*)((uint)source + 28u));
        if (skipBytes > 0)
        {
            uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
            if (available < (uint)skipBytes)
            {
                (*(int*)((void*)((uint)source + 28u))) = skipBytes - (int)available;
                (*(int*)source) = *(int*)source + (int)available;
                (*(int*)((void*)((uint)source + 4u))) = 0;
                return 0;
            }
            (*(int*)((void*)((uint)source + 4u))) = (int)available - skipBytes;
            (*(int*)source) = *(int*)source + skipBytes;
            (*(int*)((void*)((uint)source + 28u))) = 0;
        }
        return 1;
    }

    /// <summary>
    /// Same logic as Jpeg12SkipInputData, with any shortfall left in offset 28 for
    /// Jpeg16FillInputBuffer.
    /// </summary>
    internal static unsafe void Jpeg16SkipInputData(jpeg_decompress_struct* cinfo, int num_bytes)
    {
        Dicom.Imaging.Codec.Jpeg.IJG16.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG16.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
        if (available < (uint)num_bytes)
        {
            (*(int*)((void*)((uint)source + 28u))) = num_bytes - (int)available;
            (*(int*)source) = *(int*)source + (int)available;
            (*(int*)((void*)((uint)source + 4u))) = 0;
            return;
        }
        (*(int*)((void*)((uint)source + 4u))) = (int)available - num_bytes;
        (*(int*)source) = *(int*)source + num_bytes;
        (*(int*)((void*)((uint)source + 28u))) = 0;
    }

    /// <summary>
    /// Empty, as in the 12-bit version.
    /// </summary>
    internal static unsafe void Jpeg16TermSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Identical mapping to the 12-bit and 16-bit versions, for the 8-bit library.
    /// </summary>
    internal static J_COLOR_SPACE GetJpeg8ColorSpace(PhotometricInterpretation photometricInterpretation)
    {
        if (photometricInterpretation == PhotometricInterpretation.Rgb)
        {
            return J_COLOR_SPACE.JCS_RGB;
        }
        if (photometricInterpretation == PhotometricInterpretation.Monochrome1 || photometricInterpretation == PhotometricInterpretation.Monochrome2)
        {
            return J_COLOR_SPACE.JCS_GRAYSCALE;
        }
        if (photometricInterpretation == PhotometricInterpretation.PaletteColor)
        {
            return J_COLOR_SPACE.JCS_UNKNOWN;
        }
        if (photometricInterpretation == PhotometricInterpretation.YbrFull || photometricInterpretation == PhotometricInterpretation.YbrFull422 || photometricInterpretation == PhotometricInterpretation.YbrPartial422)
        {
            return J_COLOR_SPACE.JCS_YCbCr;
        }
        return J_COLOR_SPACE.JCS_UNKNOWN;
    }

    /// <summary>
    /// Empty, as in the 12-bit version.
    /// </summary>
    internal static unsafe void Jpeg8InitSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Same logic as Jpeg12FillInputBuffer, typed for the 8-bit source manager.
    /// </summary>
    internal static unsafe int Jpeg8FillInputBuffer(jpeg_decompress_struct* cinfo)
    {
        Dicom.Imaging.Codec.Jpeg.IJG8.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG8.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint pendingBuffer = (uint)(*(int*)((void*)((uint)source + 32u)));
        if (pendingBuffer == 0u)
        {
            return 0;
        }
        (*(int*)source) = (int)pendingBuffer;
        (*(int*)((void*)((uint)source + 4u))) = *(int*)((void*)((uint)source + 36u));
        (*(int*)((void*)((uint)source + 32u))) = 0;
        (*(int*)((void*)((uint)source + 36u))) = 0;
        int skipBytes = *(int*)((void*)((uint)source + 28u));
        if (skipBytes > 0)
        {
            uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
            if (available < (uint)skipBytes)
            {
                (*(int*)((void*)((uint)source + 28u))) = skipBytes - (int)available;
                (*(int*)source) = *(int*)source + (int)available;
                (*(int*)((void*)((uint)source + 4u))) = 0;
                return 0;
            }
            (*(int*)((void*)((uint)source + 4u))) = (int)available - skipBytes;
            (*(int*)source) = *(int*)source + skipBytes;
            (*(int*)((void*)((uint)source + 28u))) = 0;
        }
        return 1;
    }

    /// <summary>
    /// Same logic as Jpeg12SkipInputData, paired with Jpeg8FillInputBuffer.
    /// </summary>
    internal static unsafe void Jpeg8SkipInputData(jpeg_decompress_struct* cinfo, int num_bytes)
    {
        Dicom.Imaging.Codec.Jpeg.IJG8.SourceManagerStruct* source = (Dicom.Imaging.Codec.Jpeg.IJG8.SourceManagerStruct*)(*(int*)((void*)((uint)cinfo + 24u)));
        uint available = (uint)(*(int*)((void*)((uint)source + 4u)));
        if (available < (uint)num_bytes)
        {
            (*(int*)((void*)((uint)source + 28u))) = num_bytes - (int)available;
            (*(int*)source) = *(int*)source + (int)available;
            (*(int*)((void*)((uint)source + 4u))) = 0;
            return;
        }
        (*(int*)((void*)((uint)source + 4u))) = (int)available - num_bytes;
        (*(int*)source) = *(int*)source + num_bytes;
        (*(int*)((void*)((uint)source + 28u))) = 0;
    }

    /// <summary>
    /// Empty, as in the 12-bit version.
    /// </summary>
    internal static unsafe void Jpeg8TermSource(jpeg_decompress_struct* cinfo)
    {
    }

    /// <summary>
    /// Used by Cleanup when teardown itself throws; both the exception that stopped the load and
    /// the later one are kept in the thrown exception.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Always throws; it never returns.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    /// <summary>
    /// Always throws, wrapping innerException under the given message; Initialize passes the
    /// message held in the GCHandle at the time of failure.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the shared ModuleUninitializer; InitializeUninitializer registers
    /// DomainUnload through here.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Builds a Guid from the 16-byte layout: a uint at offset 0, ushorts at 4 and 6, then eight
    /// single bytes at 8 to 15, taken in order.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid ToGuid(_GUID* guid)
    {
        Guid result = new Guid((*(uint*)guid), (*(ushort*)((void*)((uint)guid + 4u))), (*(ushort*)((void*)((uint)guid + 6u))), (*(byte*)((void*)((uint)guid + 8u))), (*(byte*)((void*)((uint)guid + 9u))), (*(byte*)((void*)((uint)guid + 10u))), (*(byte*)((void*)((uint)guid + 11u))), (*(byte*)((void*)((uint)guid + 12u))), (*(byte*)((void*)((uint)guid + 13u))), (*(byte*)((void*)((uint)guid + 14u))), (*(byte*)((void*)((uint)guid + 15u))));
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // True only when the reason value is greater than 1; for 0 or 1 it returns false.
        return __scrt_native_dllmain_reason > 1u;
    }

    /// <summary>
    /// Keeps a boxed constant alive and returns 0; the cookie is never read.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCallback(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldInitializeNative()
    {
        // Native setup is needed in two cases. The first is when a process exit list exists but is
        // not yet set up. The second is when a native runtime exists and neither flag nor state
        // shows it started. For example, with no exit list, a native runtime present,
        // nativeStartupInitialized false and the state not_initialized, the result is true.
        return (HasProcessExitList() && !processExitListInitialized) || (HasNativeRuntime() && !nativeStartupInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.not_initialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeInitialized()
    {
        // Reports a flag kept outside this file; the Reset methods below do not touch it.
        return isNativeInitialized;
    }

    /// <summary>
    /// Each Reset method writes its one fixed-address field back to 0, false or Progress.None and
    /// touches nothing else.
    /// </summary>
    internal static void ResetModuleLoaded()
    {
        isModuleLoaded = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitializedFlag = 0;
    }

    internal static void ResetNativeInitialized()
    {
        nativeInitializedFlag = false;
    }

    internal static void ResetPerAppDomainProgress()
    {
        perAppDomainProgress = CrtImplementationDetails.Progress.None;
    }

    internal static void ResetPerProcessProgress()
    {
        perProcessProgress = CrtImplementationDetails.Progress.None;
    }

    internal static void ResetVtableProgress()
    {
        vtableProgress = CrtImplementationDetails.Progress.None;
    }

    internal static void ResetNativeProgress()
    {
        nativeProgress = CrtImplementationDetails.Progress.None;
    }

    /// <summary>
    /// The message is stored first, so if InitializeNative throws, the catch in Initialize reports
    /// this default-domain text rather than the general one.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultDomain(CrtImplementationDetails.LanguageSupport* @this)
    {
        SetHandleString((gcroot*)@this, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeNative();
    }

    /// <summary>
    /// Sets the message for this stage first, then ties DomainUnload to the module's unload events.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* @this)
    {
        SetHandleString((gcroot*)@this, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    /// <summary>
    /// Runs the per-domain exit callbacks; DomainUnload and Cleanup both call it before deciding
    /// whether to tear down native state.
    /// </summary>
    [SecurityCritical]
    internal static void InvokeAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the process exit callbacks before any flag is cleared, so those callbacks still see the
    /// runtime as started.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int ExitCallback(void* cookie)
    {
        _exit_callback();
        processExitListInitialized = false;
        if (nativeRuntimeStarted)
        {
            // _cexit and the reset of the native startup state happen only while
            // nativeRuntimeStarted is set, and nativeRuntimeStarted is then cleared, so this runs
            // once. The method returns 0 in every case.
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.not_initialized;
            nativeRuntimeStarted = false;
        }
        nativeStartupInitialized = false;
        return 0;
    }

    /// <summary>
    /// Registered by InitializeUninitializer. For example, with two domains loaded, the first
    /// unload drops loadedDomainCount to 1 and only runs its own callbacks; the second drops it to
    /// 0 and also calls UninitializeNative.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [PrePrepareMethod]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (isModuleLoaded != 0 && Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
        {
            // loadedDomainCount is decremented before the callbacks run, but UninitializeNative is
            // called only afterwards, and only by the caller that brought loadedDomainCount to
            // zero.
            bool lastDomain = Interlocked.Decrement(ref loadedDomainCount) == 0;
            InvokeAppExitCallback();
            if (lastDomain)
            {
                UninitializeNative();
            }
        }
    }

    /// <summary>
    /// Reached only from Initialize after the domain count was raised. Any exception thrown while
    /// tearing down is wrapped together with the original failure.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* @this, Exception innerException)
    {
        try
        {
            // Mirrors DomainUnload for a failed load: undo the increment made in Initialize, run
            // the exit callbacks, and call UninitializeNative only when loadedDomainCount reaches
            // zero.
            bool lastDomain = Interlocked.Decrement(ref loadedDomainCount) == 0;
            InvokeAppExitCallback();
            if (lastDomain)
            {
                UninitializeNative();
            }
        }
        catch (Exception ex)
        {
            // The nested exception replaces the normal path, so the ThrowModuleLoadException call
            // in Initialize is not reached in that case.
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    /// <summary>
    /// Allocates the GCHandle that holds the failure message; it must run before any
    /// SetHandleString or GetHandleString on the same object.
    /// </summary>
    [SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* @this)
    {
        AllocHandle((gcroot*)@this);
        return @this;
    }

    /// <summary>
    /// Frees the message handle; after this the handle word is zero, so the message can no longer
    /// be read or set.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void DestroyLanguageSupport(CrtImplementationDetails.LanguageSupport* @this)
    {
        FreeHandle((gcroot*)@this);
    }

    /// <summary>
    /// Loads the module for one domain. InitializeModule and the stages it runs overwrite the held
    /// message as they go, so a failure is reported with the text of the last stage reached.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Initialize(CrtImplementationDetails.LanguageSupport* @this)
    {
        // incremented records whether loadedDomainCount was actually raised, so Cleanup undoes
        // only an increment that took place.
        bool incremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // General fallback text, used if a failure happens before any later stage sets its own
            // message.
            SetHandleString((gcroot*)@this, "The C++ module failed to load.\n");
            // The empty try with the work in finally is the constrained-region pattern. Code in
            // finally is not cut short by a thread abort, so the increment and its flag stay in step.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref loadedDomainCount);
                incremented = true;
            }
            // Runs only after the count is raised, so a failure here always reaches Cleanup.
            InitializeModule(@this);
        }
        catch (Exception ex)
        {
            if (incremented)
            {
                Cleanup(@this, ex);
            }
            // Reads the message at the moment of failure, after Cleanup, and throws it with the
            // original exception as the inner exception.
            ThrowModuleLoadException(GetHandleString((gcroot*)@this), ex);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe string GetHandleString(gcroot* @this)
    {
        // The first pointer-sized word of @this holds a GCHandle, written by AllocHandle.
        IntPtr value = *(IntPtr*)@this;
        // Converts the stored IntPtr back into the handle; the word must not be zero, or reading
        // Target fails.
        GCHandle gchandle = (GCHandle)value;
        return (string)gchandle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot* SetHandleString(gcroot* @this, string target)
    {
        IntPtr value = *(IntPtr*)@this;
        GCHandle gchandle = (GCHandle)value;
        gchandle.Target = target;
        return @this;
    }

    /// <summary>
    /// Frees the handle and writes zero back into the stored word, so the freed value cannot be
    /// used again by mistake.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeHandle(gcroot* @this)
    {
        IntPtr value = *(IntPtr*)@this;
        GCHandle gchandle = (GCHandle)value;
        gchandle.Free();
        *(IntPtr*)@this = IntPtr.Zero;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe gcroot* AllocHandle(gcroot* @this)
    {
        GCHandle gchandle = GCHandle.Alloc(null);
        IntPtr value = (IntPtr)gchandle;
        *(IntPtr*)@this = value;
        return @this;
    }

    /// <summary>
    /// Widens count to uint and hands everything to the uint overload.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (uint)count, destructor);
    }

    /// <summary>
    /// Returns the GCHandle boxed as a ValueType, or null when no handle address is stored.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockHandle(object value)
    {
        // lockHandle is cleared before SetLockObject stores the new object.
        lockHandle = null;
        SetLockObject(value);
    }

    /// <summary>
    /// The lock counts as present when GetLockObject returns a non-null object; TryEnterLock,
    /// TryExitLock and AcquireLockReference all rely on this test.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LockExists()
    {
        return GetLockObject() != null;
    }

    /// <summary>
    /// For example, with no lock, a new object is stored, lockCount is set to 0 and then becomes 1;
    /// with a lock already present at count 2, the count just becomes 3.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockReference()
    {
        if (!LockExists())
        {
            SetLockHandle(new object());
            lockCount = 0;
        }
        lockCount = lockCount + 1;
    }

    /// <summary>
    /// Unlike AddLockReference, this changes lockCount without entering the Monitor.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void RemoveLockReference()
    {
        // The release that brings the count to zero calls FreeLockHandle.
        lockCount = lockCount - 1;
        if (lockCount == 0)
        {
            FreeLockHandle();
        }
    }

    /// <summary>
    /// Blocks until this thread owns the Monitor on the shared lock object; the lock must exist,
    /// which TryEnterLock checks first.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock()
    {
        Monitor.Enter(GetLockObject());
    }

    /// <summary>
    /// Must be called on the thread that entered, after a matching EnterLock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Returns false without blocking or entering when no lock object exists; otherwise it enters
    /// and returns true.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool result = false;
        if (LockExists())
        {
            EnterLock();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Exits only when a lock object is present, and returns whether it did.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool result = false;
        if (LockExists())
        {
            ExitLock();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Adds a reference and then reports whether a lock object is present, which tells the
    /// _initatexit methods whether the exit list can be set up.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AcquireLockReference()
    {
        AddLockReference();
        return LockExists();
    }

    /// <summary>
    /// Drops one reference; the one that brings lockCount to 0 frees the lock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLockReference()
    {
        RemoveLockReference();
    }

    /// <summary>
    /// Appends func to an exit list and returns 0 on success. It returns -1 when func is null, when
    /// there is no lock object, or when memory runs out. The list is only changed while the Monitor
    /// is held.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        delegate*<void> result = null;
        // A null callback is turned down before the lock is touched.
        if (func == null)
        {
            return -1;
        }
        // With no lock object the method falls through to -1 without touching the list.
        if (TryEnterLock())
        {
            try
            {
                try
                {
                    // Both ends are decoded before use; working on the encoded values would give
                    // wrong addresses.
                    delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    int usedBytes = (int)((byte*)end - (byte*)begin);
                    // Grows the list when the used entries, at 4 bytes each, reach capacity minus
                    // one. For example, with capacity 32 the list grows once 32 entries are in
                    // use, since 31 < 128 >> 2.
                    if (*__pexit_list_size - 1u < ((uint)usedBytes >> 2))
                    {
                        try
                        {
                            uint currentBytes = *__pexit_list_size * 4u;
                            // Growth is capped at 2048 bytes, 512 entries. With 128 bytes the
                            // block doubles to 256 and capacity goes from 32 to 64. With 4096
                            // bytes it grows to 6144 and capacity goes from 1024 to 1536.
                            uint growBytes = currentBytes < 2048u ? currentBytes : 2048u;
                            IntPtr block = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(currentBytes + growBytes)));
                            end = (delegate*<void>*)((byte*)block.ToPointer() + usedBytes);
                            begin = (delegate*<void>*)block.ToPointer();
                            uint currentSize = *__pexit_list_size;
                            *__pexit_list_size = currentSize + (512u < currentSize ? 512u : currentSize);
                        }
                        catch (OutOfMemoryException)
                        {
                            // If the larger request runs out of memory, a second try adds room for
                            // just 2 more entries; if that also fails, the outer catch drops the
                            // exception and the method returns -1.
                            IntPtr block = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(*__pexit_list_size * 4u + 8u)));
                            end = (delegate*<void>*)((byte*)block.ToPointer() + ((byte*)end - (byte*)begin));
                            begin = (delegate*<void>*)block.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 2u;
                        }
                    }
                    *end = func;
                    // Moves the end pointer past the new entry; both pointers are then encoded
                    // again so the stored values stay in encoded form.
                    end++;
                    result = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer(end);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                TryExitLock();
            }
            // result is set only after the append, so a swallowed OutOfMemoryException leaves it
            // null and the call returns -1.
            if (result != null)
            {
                return 0;
            }
        }
        // Reached when there is no lock or the append failed.
        return -1;
    }

    /// <summary>
    /// Sets up an empty 32-entry list of 128 bytes, stores its start encoded, and makes the end
    /// equal to the start. It returns 1 only when a lock reference was taken, and 0 otherwise.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (AcquireLockReference())
        {
            IntPtr value = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(value.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size_m = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// The same setup for the app-domain list, but it returns 1 even when the lock is missing and
    /// the list was not set up.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (AcquireLockReference())
        {
            IntPtr value = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(value.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Takes the handle from the module that defines ThisModule, so tokens are resolved against
    /// this module's metadata.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a metadata method token, resolves it in this module, and returns
    /// the native entry address of that method. A value that is not a valid token in this module
    /// makes ResolveMethodHandle throw.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetThisModuleHandle();
        RuntimeMethodHandle handle = moduleHandle.ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = handle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }

}
