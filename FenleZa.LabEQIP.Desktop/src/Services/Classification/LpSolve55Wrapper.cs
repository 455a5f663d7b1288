using System;
using System.Runtime.InteropServices;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    /// <summary>
    /// Calls into the native lp_solve 5.5 library (lpsolve55.dll on Windows; on Linux a dllmap in
    /// the .config file points it at liblpsolve55.so). lp_solve's MYBOOL is one byte.
    /// </summary>
    public static class LpSolve55Wrapper
    {
        private const string LibraryName = "lpsolve55";

        public enum ConstrTypes
        {
            LE = 1,
            GE = 2,
            EQ = 3
        }

        public enum Scales
        {
            SCALE_RANGE = 2
        }

        /// <summary>
        /// Makes one call into the library, so a missing library fails here rather than in the
        /// middle of building a model.
        /// </summary>
        public static void Init()
        {
            int major, minor, release, build;
            lp_solve_version(out major, out minor, out release, out build);
        }

        [DllImport(LibraryName)]
        private static extern void lp_solve_version(out int majorversion, out int minorversion, out int release, out int build);

        [DllImport(LibraryName)]
        public static extern IntPtr make_lp(int rows, int columns);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool set_int(IntPtr lp, int column, [MarshalAs(UnmanagedType.U1)] bool mustBeInt);

        [DllImport(LibraryName)]
        public static extern void set_scaling(IntPtr lp, Scales scaleMode);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool set_add_rowmode(IntPtr lp, [MarshalAs(UnmanagedType.U1)] bool turnOn);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool set_obj_fnex(IntPtr lp, int count, double[] row, int[] columns);

        [DllImport(LibraryName)]
        public static extern void set_minim(IntPtr lp);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool add_constraintex(IntPtr lp, int count, double[] row, int[] columns, ConstrTypes constraintType, double rightHandSide);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool write_lp(IntPtr lp, string fileName);

        [DllImport(LibraryName)]
        public static extern int solve(IntPtr lp);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool get_variables(IntPtr lp, [Out] double[] variables);

        [DllImport(LibraryName)]
        public static extern double get_objective(IntPtr lp);

        /// <summary>
        /// The name belongs to the model, so it is copied rather than freed.
        /// </summary>
        public static string get_col_name(IntPtr lp, int column)
        {
            return Marshal.PtrToStringAnsi(get_col_name_native(lp, column));
        }

        [DllImport(LibraryName, EntryPoint = "get_col_name")]
        private static extern IntPtr get_col_name_native(IntPtr lp, int column);

        [DllImport(LibraryName)]
        public static extern void delete_lp(IntPtr lp);
    }
}
