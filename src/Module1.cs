using System;
using System.Runtime.InteropServices;

/* Native types of the C runtime. They are only pointed to. */
public struct _iobuf { }
public struct HWND__ { }

/* One link of the chain of pairing scores that MatrixCalc builds */
unsafe public struct float_chain
{
    public float max;
    public float_chain *next;
}

/* The C runtime functions that the code calls. Mono maps msvcrt to the system C library. */
unsafe public static partial class Module1
{
    [DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
    private static extern void* malloc_(UIntPtr size);

    // size_t is pointer sized, so the size is widened before the call.
    public static void* malloc(uint size)
    {
        return malloc_((UIntPtr)size);
    }

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern void free(void *memblock);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern _iobuf* fopen(sbyte *filename, string mode);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern int fclose(_iobuf *stream);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern int getc(_iobuf *stream);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern int fputs(sbyte *str, _iobuf *stream);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern int feof(_iobuf *stream);

    [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
    public static extern int ferror(_iobuf *stream);
}
