/*
 * Declares the native entry points that Intouch calls for each tag access. It registers with the
 * heap manager, opens a session with PtAccInit and resolves the tag with PtAccActivate. It then
 * reads or writes through the typed function and closes with PtAccShutdown. All members are static
 * P/Invoke stubs, so no instance is needed. Strings cross as ANSI, names are bound exactly as
 * written without A or W suffixes, and the Win32 last-error code is kept for
 * Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelraLix.MachineConnect.BUS
{
    public sealed class PtaccModule
    {
        /// <summary>
        /// The short is passed by reference, so the native side receives a pointer to a 16-bit
        /// slot; the bool return is marshalled as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("wwheap.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern bool wwHeap_Register(int hWnd, ref short NotifyMessage);

        [DllImport("wwheap.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern bool wwHeap_Unregister();

        /// <summary>
        /// Intouch treats a zero return as failure to open a session and sets its ExitFlag; its
        /// reads pass the storage value narrowed to 16 bits, while its writes pass zero for both
        /// arguments.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccInit(int hWnd, short nExtra);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccShutdown(int accid);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccOK(int accid);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccHandleCreate(int accid, string nme);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccHandleActivate(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccHandleDeactivate(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccHandleDelete(int accid, int hPt);

        /// <summary>
        /// Resolves a tag name to the point handle that Intouch passes as hPt to the typed read and
        /// write calls.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccActivate(int accid, string ptname);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccType(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccDeactivate(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccDelete(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccSetExtraInt(int accid, int hPt, short nOffset, short nValue);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccGetExtraInt(int accid, int hPt, short nOffset);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccSetExtraLong(int accid, int hPt, short nOffset, int lValue);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccGetExtraLong(int accid, int hPt, short nOffset);

        /// <summary>
        /// Returns int for discrete points as for integer points, and Intouch forwards it unchanged
        /// as the ReadDiscrete result.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccReadD(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccReadI(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern float PtAccReadR(int accid, int hPt);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern double PtAccReadA(int accid, int hPt);

        /// <summary>
        /// nMax must not exceed the capacity of the buffer passed in nm.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccReadM(int accid, int hPt, StringBuilder nm, int nMax);

        /// <summary>
        /// Takes a 16-bit value, so Intouch.WriteDiscrete narrows its int argument with
        /// LegacyTypeConverter.ToInt16 before calling.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccWriteD(int accid, int hPt, Int16 value);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccWriteI(int accid, int hPt, int value);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccWriteR(int accid, int hPt, float value);

        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccWriteA(int accid, int hPt, double value);


        /// <summary>
        /// The managed string is copied into a null-terminated ANSI buffer for the duration of the
        /// call.
        /// </summary>
        [DllImport("ptacc.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int PtAccWriteM(int accid, int hPt, string value);
    }
}
