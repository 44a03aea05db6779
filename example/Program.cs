// The start: does the command-script framework's part for the cable-tray script on a stand-in
// drawing. Arguments: polylines as "x,y x,y ...", parameters as Name=Value.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TORTERIO.TORTERIOAcadConn;

namespace TORTERIO.CBox.Example {

    public static class Program {
        #region --------------------------------------------------------------------------Class Functions-Public
        /// <summary>
        /// Returns 2 when a point argument cannot be read, before any parameter is set or the
        /// script is created. Otherwise it returns 1 only when executeFunction returns false. bRet
        /// starts true, so it returns 0 when initAssembly refuses and the script never runs.
        /// </summary>
        public static int Main(string[] args) {
            bool bRet = true;
            // the German texts carry umlauts, whatever locale the C library has
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            // a new drawing, the active document, with a polyline for each argument of points
            Document AcadDoc = Application.DocumentManager.Add("");
            Database AcDB = AcadDoc.Database;
            Transaction Trans1 = AcadDoc.TransactionManager.StartTransaction();
            // The model space is opened for write because each polyline is appended to it.
            BlockTableRecord btr = TORTERIOAcTools.getModelSpace(ref Trans1, ref AcDB, OpenMode.ForWrite);
            foreach (string sArg in args) {
                // Arguments holding '=' are skipped here and taken in the second pass, so the two
                // kinds may be mixed in any order.
                if (!sArg.Contains("=")) {
                    Polyline pl = new Polyline();
                    // RemoveEmptyEntries lets points be split by several spaces. An argument of
                    // only spaces still appends a polyline with no vertices.
                    string[] sPoints = sArg.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < sPoints.Length; i++) {
                        double dX, dY;
                        string[] sXY = sPoints[i].Split(',');
                        // Invariant culture keeps '.' as the decimal point, since ',' splits x
                        // from y. For example, "1.5,2" gives 1.5 and 2, while "1,5,2" has three
                        // parts and is refused.
                        if ((sXY.Length != 2) || !double.TryParse(sXY[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dX) || !double.TryParse(sXY[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dY)) {
                            Console.Error.WriteLine("Not a point 'x,y': " + sPoints[i]);
                            return 2;
                        }
                        // Index i equals the vertex count so far, so each point is appended at the
                        // end; bulge 0 keeps every segment straight.
                        pl.AddVertexAt(i, new Point2d(dX, dY), 0, 0, 0);
                    }
                    btr.AppendEntity(pl);
                    Trans1.AddNewlyCreatedDBObject(pl, true);
                }
            }
            // Commit must come before Dispose, since disposing an uncommitted transaction takes
            // the new polylines back out of the drawing.
            Trans1.Commit();
            Trans1.Dispose();
            PrintEntities(AcadDoc);
            // what the GUI shows: label, tooltip and long description
            AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
            Console.WriteLine();
            Console.WriteLine(script.AcScriptItemName);
            Console.WriteLine(script.AcScriptItemDescription);
            Console.WriteLine(script.AcScriptItemDescriptionsLong());
            Console.WriteLine();
            // parameters set as the property grid does, through each property's converter, and
            // shown as it shows them; a refused value opens the script's message box, which is
            // closed after a few seconds, since under Xvfb nobody sees it
            System.Windows.Forms.Timer tmrClose = new System.Windows.Forms.Timer();
            // A Forms timer ticks through the message loop, so it can fire while a modal message
            // box runs its own loop.
            tmrClose.Interval = 3000;
            tmrClose.Tick += (s, e) => {
                // The list is copied first because closing a form removes it from OpenForms during
                // the loop.
                foreach (System.Windows.Forms.Form frm in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) {
                    frm.Close();
                }
            };
            tmrClose.Start();
            foreach (string sArg in args) {
                if (sArg.Contains("=")) {
                    // The name ends at the first '=', and the value keeps any later ones. For
                    // example, "A=b=c" gives name "A" and value "b=c".
                    string sName = sArg.Substring(0, sArg.IndexOf('='));
                    PropertyDescriptor prop = TypeDescriptor.GetProperties(script)[sName];
                    if (prop == null) {
                        Console.Error.WriteLine("Unknown parameter: " + sName);
                        continue;
                    }
                    try {
                        prop.SetValue(script, prop.Converter.ConvertFromInvariantString(sArg.Substring(sName.Length + 1)));
                        // This reads the value back through the getter, so it shows what the
                        // property holds after its setter ran rather than the typed text.
                        Console.WriteLine(sName + " = " + prop.Converter.ConvertToInvariantString(prop.GetValue(script)));
                    }
                    catch (Exception ex1) {
                        // A converter or setter failure drops only this argument, and the
                        // remaining ones are still applied.
                        Console.Error.WriteLine("Value not taken: " + sArg + " " + ex1.Message);
                    }
                }
            }
            // The timer is stopped before the run, so forms the script opens while executing are
            // not closed by it.
            tmrClose.Stop();
            if (script.initAssembly(typeof(AcScriptObjects_USERSPECEVN_KabelTasse).Assembly.Location)) {
                // DocumentManager.Add made AcadDoc the active document, so the script works on the
                // drawing built above.
                bRet = script.executeFunction(Application.DocumentManager.MdiActiveDocument);
                Console.WriteLine();
                Console.WriteLine("executeFunction: " + bRet);
                PrintEntities(AcadDoc);
            }
            return bRet ? 0 : 1;
        }
        #endregion --------------------------------------------------------------------------Class Functions-Public
        #region --------------------------------------------------------------------------Class Functions-Private
        /// <summary>
        /// Each model-space entity: handle, type, layer name and points.
        /// </summary>
        private static void PrintEntities(Document AcadDoc) {
            Database AcDB = AcadDoc.Database;
            Transaction Trans1 = AcadDoc.TransactionManager.StartTransaction();
            foreach (ObjectId idEnt in TORTERIOAcTools.getModelSpace(ref Trans1, ref AcDB, OpenMode.ForRead)) {
                // The cast requires every model-space entity to be a curve.
                Curve cv = (Curve)Trans1.GetObject(idEnt, OpenMode.ForRead);
                string sLine = cv.Handle + " " + cv.GetType().Name + ", layer " + ((LayerTableRecord)Trans1.GetObject(cv.LayerId, OpenMode.ForRead)).Name + ":";
                // Whole parameters from 0 to EndParam hit each vertex. For example, three vertices
                // give EndParam 2 and the points at 0, 1 and 2.
                for (int i = 0; i <= cv.EndParam; i++) {
                    Point3d pt = cv.GetPointAtDist(cv.GetDistanceAtParameter(i));
                    // "0.####" keeps up to four decimals and drops trailing zeros, so 10.5 prints
                    // as "10.5" and 3 as "3".
                    sLine += String.Format(CultureInfo.InvariantCulture, " {0:0.####},{1:0.####}", pt.X, pt.Y);
                }
                Console.WriteLine(sLine);
            }
            // Nothing was added in this transaction, so disposing it without Commit takes nothing
            // out.
            Trans1.Dispose();
        }
        #endregion --------------------------------------------------------------------------Class Functions-Private
    }
}
