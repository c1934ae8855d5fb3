using System;
using System.Runtime.InteropServices;

namespace ISO286LibCSharp
{
    public class Iso286Lib
    {
        // Name der DLL
        private const string DLLName = "iso286.dll";

        // Definiert unseren Callback als Delegat
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int Iso286Callback();

        // Eigene Callback Funktion, die wir der ISO286.DLL
        // übergeben wollen
        public static Iso286Callback _Callback;

        // Unser Callback armiert?
        public static bool CallbackOk;

        // Sperre, damit nie zwei Threads zugleich registrieren
        private static readonly object InitLock = new object();

        // Übergabe unserer Funktion an die DLL (int _stdcall
        // SetCallbackFunktion (void (__stdcall *) ()) );
        [DllImport(DLLName, CharSet = CharSet.Auto,
            SetLastError = true)]
        public static extern int SetCallbackFunktion
        (
            Iso286Callback callback_func
        );

        // Deklaration von ISO286_B.
        // Das Attribut CallingConvention vereinbart
        // die Konventionen für die Parameterübergabe.
        // Hier die aus C bekannten.
        [DllImport(DLLName, CallingConvention =
            CallingConvention.StdCall,
            CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int ISO286_B
        (
            double nennmass,
            string toleranzlage,
            IntPtr es,
            IntPtr ei
        );

        // Deklaration von ISO286_W dito
        [DllImport(DLLName, CallingConvention =
            CallingConvention.StdCall,
            CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int ISO286_W
        (
            double nennmass,
            string toleranzlage,
            IntPtr es,
            IntPtr ei
        );

        #region "Kapselung"
        /// <summary>
        /// _Callback must stay referenced in a static field: if the delegate were collected, the
        /// DLL would call into freed memory.
        /// </summary>
        public static void Init()
        {
            // nur einmalig den Callback armieren
            lock (InitLock)
            {
                if (!CallbackOk)
                {
                    // Zuweisung der Instanzvariablen an eine
                    // private oder public Klassenvariable.
                    _Callback = new Iso286Callback(Callback);

                    // Bekanntgabe an die DLL; meldet sie nicht 0, wird
                    // beim nächsten Aufruf erneut registriert
                    CallbackOk = SetCallbackFunktion(_Callback) == 0;
                }
            }
        }

        // der Inhalt der Funktion ist - typischerweise -
        // Dein Problem!
        public static int Callback()
        {
            // The DLL receives this value through the stdcall delegate registered in Init; it is a
            // fixed number, never computed.
            return 284;
        }

        public static int Iso286Bohrung(double nennmass,
            string toleranzlage, out double es, out double ei)
        {
            // The DLL writes each deviation through a raw pointer, so each needs its own block of
            // unmanaged memory the size of one double, 8 bytes.
            IntPtr es_ptr, ei_ptr;

            // Callback bei der DLL bekannt machen
            Init();

            // Speicher im unmanaged Heap anlegen, damit die
            // DLL die Werte beschreiben kann
            es_ptr = Marshal.AllocHGlobal(sizeof(double));
            ei_ptr = Marshal.AllocHGlobal(sizeof(double));

            try
            {
                int iret = ISO286_B(nennmass, toleranzlage, es_ptr,
                    ei_ptr);
                // Both values are read back even if iret reports an error, so es and ei then hold
                // whatever the unmanaged blocks contained.
                es = (double)Marshal.PtrToStructure(es_ptr,
                    typeof(double));
                ei = (double)Marshal.PtrToStructure(ei_ptr,
                    typeof(double));

                return iret;
            }
            finally
            {
                // The blocks are freed in finally so they do not leak when the call or the read
                // throws, for example when the DLL cannot be loaded.
                Marshal.FreeHGlobal(es_ptr);
                Marshal.FreeHGlobal(ei_ptr);
            }
        }

        public static int Iso286Welle(double nennmass,
            string toleranzlage, out double es, out double ei)
        {
            IntPtr es_ptr, ei_ptr;

            // Callback bei der DLL bekannt machen
            Init();

            // Speicher im unmanaged Heap anlegen, damit die
            // DLL die Werte beschreiben kann
            es_ptr = Marshal.AllocHGlobal(sizeof(double));
            ei_ptr = Marshal.AllocHGlobal(sizeof(double));

            try
            {
                // Same marshalling as Iso286Bohrung, but it calls ISO286_W, the shaft variant,
                // instead of ISO286_B.
                int iret = ISO286_W(nennmass, toleranzlage, es_ptr,
                    ei_ptr);
                es = (double)Marshal.PtrToStructure(es_ptr,
                    typeof(double));
                ei = (double)Marshal.PtrToStructure(ei_ptr,
                    typeof(double));

                return iret;
            }
            finally
            {
                Marshal.FreeHGlobal(es_ptr);
                Marshal.FreeHGlobal(ei_ptr);
            }
        } // Welle
        #endregion
    }
}
