/*
 * Provides small marshalling helpers: concatenating byte arrays and copying a structure to and
 * from its unmanaged byte layout through a temporary HGlobal buffer, plus the Win32 dialog result
 * codes.
 */
using System;
using System.Runtime.InteropServices;

namespace GarteDor
{
    /// <summary>
    /// Values match the Win32 dialog command ids IDOK through IDNO.
    /// </summary>
    internal static class DialogBoxCommandIDs
    {
        public static int IDOK = 1;
        public static int IDCANCEL = 2;
        public static int IDABORT = 3;
        public static int IDRETRY = 4;
        public static int IDIGNORE = 5;
        public static int IDYES = 6;
        public static int IDNO = 7;
    }

    public class OnlineDataStructures
    {
        public const int ReceiveMessageLengthConst = 36;


        public static byte[] AppendArrays(byte[] a, byte[] b)
        {
            // Both arrays must be non-null; a of length 2 and b of length 3 give five bytes, with
            // a's bytes first.
            byte[] rv = new byte[a.Length + b.Length];
            System.Buffer.BlockCopy(a, 0, rv, 0, a.Length);
            System.Buffer.BlockCopy(b, 0, rv, a.Length, b.Length);
            return rv;
        }

        public static byte[] StructureToByteArray(object obj)
        {
            
            // The length is the marshalled size, which can differ from the managed size, so the
            // bytes follow the struct's layout attributes.
            int len = Marshal.SizeOf(obj);

            byte[] arr = new byte[len];

            IntPtr ptr = Marshal.AllocHGlobal(len);
            
            // Passing false, as the fresh buffer holds no earlier content to free before copying.
            Marshal.StructureToPtr(obj, ptr, false);

            Marshal.Copy(ptr, arr, 0, len);

            Marshal.FreeHGlobal(ptr);

            return arr;
            
        }

        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            // bytearray must hold at least the marshalled size of obj or Marshal.Copy throws; obj
            // is replaced by a new boxed instance of the same type, which is why it is passed by
            // ref.
            int len = Marshal.SizeOf(obj);

            IntPtr i = Marshal.AllocHGlobal(len);

            // Copy the array to unmanaged memory.
            Marshal.Copy(bytearray, 0, i, len);

            // Copy the unmanaged memory to a structure instance.
            obj = Marshal.PtrToStructure(i, obj.GetType());

            Marshal.FreeHGlobal(i);

        }


    }

}
