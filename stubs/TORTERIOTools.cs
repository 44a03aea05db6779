// Replacement for the maker's tools library (TORTERIO.TORTERIOTools), which is not to be had here:
// only the messaging that the cable-tray script calls, written from those calls.
using System;

namespace TORTERIO.TORTERIOTools {

    public static class TORTERIOMessaging {
        public enum MsgTypes { AllErrors }

        /// <summary>
        /// Reports the text with the exception's message on standard error.
        /// </summary>
        public static void MessageAdd2(string sMessage, Exception ex, MsgTypes msgType) {
            Console.Error.WriteLine(sMessage + ": " + ex.Message);
        }
    }
}
