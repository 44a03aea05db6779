// Replacement for the maker's CAD connection library (TORTERIO.TORTERIOAcadConn), which is not to be
// had here: only the members that the cable-tray script calls, written from those calls.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace TORTERIO.TORTERIOAcadConn {

    public static class TORTERIOAcConn {
        /// <summary>
        /// Writes the message on its own line of the active drawing's command line.
        /// </summary>
        public static void AcSendMessage(string sMessage) {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + sMessage);
        }
    }

    public static class TORTERIOAcTools {
        /// <summary>
        /// Opens the drawing's model-space block table record in the given mode.
        /// </summary>
        public static BlockTableRecord getModelSpace(ref Transaction Trans, ref Database AcDB, OpenMode mode) {
            BlockTable bt = (BlockTable)Trans.GetObject(AcDB.BlockTableId, OpenMode.ForRead);
            return (BlockTableRecord)Trans.GetObject(bt[BlockTableRecord.ModelSpace], mode);
        }
    }
}
