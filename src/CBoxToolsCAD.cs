using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TORTERIO.CBox {

    /// <summary>
    /// Drawing tools shared by the script objects.
    /// </summary>
    public static class CBoxToolsCAD {
        #region --------------------------------------------------------------------------Class Constants
        public static class CBoxConstants {
            // group name per language, indexed by CBoxBase.LanguageCodeAsInt (0 English, 1 German)
            public static readonly string[] CBoxGroupName_USERSPEC = new string[] {
                "User specific",
                "Benutzerspezifisch"
            };
            // characters the CAD system refuses in a layer name
            public const string DisallowedCharForNAMES = "<>/\\\":;?*|,=`";
        }
        #endregion --------------------------------------------------------------------------Class Constants
        #region --------------------------------------------------------------------------Class Functions-Public
        /// <summary>
        /// Returns the layer of that name, adding it to the drawing's layer table when it is
        /// missing; ObjectId.Null when that fails.
        /// </summary>
        public static ObjectId createLayer(ref Transaction Trans, ref Database AcDB, string sLayerName) {
            ObjectId idRet = ObjectId.Null;
            try {
                LayerTable lt = (LayerTable)Trans.GetObject(AcDB.LayerTableId, OpenMode.ForWrite);
                if (lt.Has(sLayerName)) {
                    idRet = lt[sLayerName];
                } else {
                    LayerTableRecord ltr = new LayerTableRecord();
                    ltr.Name = sLayerName;
                    idRet = lt.Add(ltr);
                    Trans.AddNewlyCreatedDBObject(ltr, true);
                }
            }
            catch (Exception ex1) {
                TORTERIO.TORTERIOTools.TORTERIOMessaging.MessageAdd2("Layer: " + sLayerName, ex1, TORTERIO.TORTERIOTools.TORTERIOMessaging.MsgTypes.AllErrors);
                idRet = ObjectId.Null;
            }
            return idRet;
        }

        /// <summary>
        /// The point at that distance and angle (radians, in the XY plane) from the given one.
        /// </summary>
        public static Point3d PolarPoint3D(Point3d pBase, double dAngle, double dDistance) {
            return new Point3d(pBase.X + dDistance * Math.Cos(dAngle), pBase.Y + dDistance * Math.Sin(dAngle), pBase.Z);
        }
        #endregion --------------------------------------------------------------------------Class Functions-Public
    }
}
