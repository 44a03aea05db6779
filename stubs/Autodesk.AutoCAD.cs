// Stand-in for the CAD system's API (Autodesk.AutoCAD.*), the host program that is not rebuilt here.
// It holds only the members that the cable-tray script, its tools, the example and the tests call:
// a drawing with a model space and a layer table, transactions that can be rolled back, a pick by
// handle typed on standard input, and the geometry of straight-segment curves, offsets included.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices {

    public static class Application {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection {
        public Document MdiActiveDocument { get; set; }

        /// <summary>
        /// Opens a new, empty drawing and makes it the active one; the template is not read.
        /// </summary>
        public Document Add(string templateFileName) {
            MdiActiveDocument = new Document();
            return MdiActiveDocument;
        }
    }

    public class Document {
        internal Document() {
            Database = new Database();
            Editor = new Editor(this);
        }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager {
            get { return Database.TransactionManager; }
        }
        public DocumentLock LockDocument() {
            return new DocumentLock();
        }
    }

    /// <summary>
    /// Only one program uses a stand-in drawing, so the lock has nothing to hold.
    /// </summary>
    public class DocumentLock : IDisposable {
        public void Dispose() {
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput {

    public enum PromptStatus { OK, Cancel }

    public class PromptEntityOptions {
        internal string pRejectMessage = "";
        internal List<KeyValuePair<Type, bool>> pAllowed = new List<KeyValuePair<Type, bool>>();

        public PromptEntityOptions(string message) {
            Message = message;
        }
        public string Message { get; set; }
        public void SetRejectMessage(string message) {
            pRejectMessage = message;
        }
        public void AddAllowedClass(Type type, bool exactMatch) {
            pAllowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));
        }
    }

    public class PromptEntityResult {
        internal PromptEntityResult(PromptStatus status, ObjectId id) {
            Status = status;
            ObjectId = id;
        }
        public PromptStatus Status { get; }
        public ObjectId ObjectId { get; }
    }

    public class Editor {
        private Document pDocument;

        internal Editor(Document doc) {
            pDocument = doc;
        }

        /// <summary>
        /// The command line is standard output.
        /// </summary>
        public void WriteMessage(string message) {
            Console.Out.Write(message);
        }

        /// <summary>
        /// Prints the prompt and reads the pick from standard input as the entity's handle. An
        /// entity of a class the options do not allow gets the reject message and the prompt
        /// again; an empty line or the end of input cancels.
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options) {
            while (true) {
                WriteMessage(options.Message);
                string sLine = Console.In.ReadLine();
                if (String.IsNullOrWhiteSpace(sLine)) {
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                }
                ObjectId idPicked = pDocument.Database.FindModelSpaceEntity(sLine.Trim());
                if (!idPicked.IsValid) {
                    WriteMessage("\nNo object with handle " + sLine.Trim() + ".\n");
                } else if ((options.pAllowed.Count > 0) && !options.pAllowed.Exists(kv => (kv.Value ? (idPicked.pObject.GetType() == kv.Key) : kv.Key.IsInstanceOfType(idPicked.pObject)))) {
                    WriteMessage("\n" + options.pRejectMessage + "\n");
                } else {
                    return new PromptEntityResult(PromptStatus.OK, idPicked);
                }
            }
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices {

    public enum OpenMode { ForRead, ForWrite }

    public struct Handle {
        internal Handle(long value) {
            Value = value;
        }
        public long Value { get; }
        public override string ToString() {
            return Value.ToString("X");
        }
    }

    public struct ObjectId {
        internal readonly DBObject pObject;

        internal ObjectId(DBObject obj) {
            pObject = obj;
        }
        public static readonly ObjectId Null = new ObjectId();

        /// <summary>
        /// True while the object belongs to a drawing; an object taken back out is no longer valid.
        /// </summary>
        public bool IsValid {
            get { return (pObject != null) && (pObject.pDatabase != null); }
        }
    }

    public class DBObject : IDisposable {
        internal Database pDatabase;

        /// <summary>
        /// The stand-in holds no native object, so there is nothing to release.
        /// </summary>
        public void Dispose() {
        }

        public Handle Handle { get; internal set; }
        public ObjectId ObjectId {
            get { return (pDatabase == null) ? ObjectId.Null : new ObjectId(this); }
        }
    }

    public class DBObjectCollection {
        internal List<DBObject> pItems = new List<DBObject>();

        public int Count {
            get { return pItems.Count; }
        }
        public DBObject this[int index] {
            get { return pItems[index]; }
        }
    }

    #region --------------------------------------------------------------------------Drawing and Transactions
    public class Database {
        private long pNextHandle = 1;
        private BlockTableRecord pModelSpace;
        private LayerTable pLayerTable;

        /// <summary>
        /// A new drawing: a block table with the model space, and a layer table with layer "0",
        /// the current layer.
        /// </summary>
        internal Database() {
            TransactionManager = new TransactionManager();
            BlockTable bt = new BlockTable();
            Register(bt);
            BlockTableId = bt.ObjectId;
            pModelSpace = new BlockTableRecord();
            pModelSpace.Name = BlockTableRecord.ModelSpace;
            bt.Add(pModelSpace);
            pLayerTable = new LayerTable();
            Register(pLayerTable);
            LayerTableId = pLayerTable.ObjectId;
            LayerTableRecord ltr = new LayerTableRecord();
            ltr.Name = "0";
            Clayer = pLayerTable.Add(ltr);
        }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId Clayer { get; set; }
        public TransactionManager TransactionManager { get; }

        internal void Register(DBObject obj) {
            obj.pDatabase = this;
            obj.Handle = new Handle(pNextHandle++);
        }

        /// <summary>
        /// Takes an object back out of the drawing, from the model space or the layer table.
        /// </summary>
        internal void Erase(DBObject obj) {
            pModelSpace.pEntities.Remove(obj.ObjectId);
            pLayerTable.Remove(obj);
            obj.pDatabase = null;
        }

        internal ObjectId FindModelSpaceEntity(string sHandle) {
            long lHandle;
            if (long.TryParse(sHandle, System.Globalization.NumberStyles.HexNumber, null, out lHandle)) {
                foreach (ObjectId idEnt in pModelSpace.pEntities) {
                    if (idEnt.pObject.Handle.Value == lHandle) {
                        return idEnt;
                    }
                }
            }
            return ObjectId.Null;
        }
    }

    public class TransactionManager {
        public Transaction StartTransaction() {
            return new Transaction();
        }
    }

    /// <summary>
    /// Disposing a transaction that was not committed takes every object added in it back out of
    /// the drawing.
    /// </summary>
    public class Transaction : IDisposable {
        private List<DBObject> pNewObjects = new List<DBObject>();
        private bool pCommitted = false;

        public DBObject GetObject(ObjectId id, OpenMode mode) {
            return id.pObject;
        }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) {
            if (add) {
                pNewObjects.Add(obj);
            }
        }
        public void Commit() {
            pCommitted = true;
        }
        public void Dispose() {
            if (!pCommitted) {
                foreach (DBObject obj in pNewObjects) {
                    if (obj.pDatabase != null) {
                        obj.pDatabase.Erase(obj);
                    }
                }
            }
            pNewObjects.Clear();
        }
    }
    #endregion --------------------------------------------------------------------------Drawing and Transactions

    #region --------------------------------------------------------------------------Symbol Tables
    public class SymbolTableRecord : DBObject {
        public string Name { get; set; }
    }

    /// <summary>
    /// Records by name; names are compared without regard to case, as the CAD system does.
    /// </summary>
    public class SymbolTable : DBObject {
        private Dictionary<string, ObjectId> pRecords = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public bool Has(string key) {
            return pRecords.ContainsKey(key);
        }
        public ObjectId this[string key] {
            get { return pRecords[key]; }
        }
        public ObjectId Add(SymbolTableRecord value) {
            pDatabase.Register(value);
            pRecords.Add(value.Name, value.ObjectId);
            return value.ObjectId;
        }
        internal void Remove(DBObject obj) {
            SymbolTableRecord rec = obj as SymbolTableRecord;
            if ((rec != null) && pRecords.ContainsKey(rec.Name) && (pRecords[rec.Name].pObject == rec)) {
                pRecords.Remove(rec.Name);
            }
        }
    }

    public class BlockTable : SymbolTable {
    }

    public class LayerTable : SymbolTable {
    }

    public class LayerTableRecord : SymbolTableRecord {
    }

    /// <summary>
    /// Lists the ObjectIds of its entities in the order they were appended.
    /// </summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable {
        public static readonly string ModelSpace = "*Model_Space";
        internal List<ObjectId> pEntities = new List<ObjectId>();

        /// <summary>
        /// An entity without a layer gets the drawing's current layer.
        /// </summary>
        public ObjectId AppendEntity(Entity entity) {
            pDatabase.Register(entity);
            if (!entity.LayerId.IsValid) {
                entity.LayerId = pDatabase.Clayer;
            }
            pEntities.Add(entity.ObjectId);
            return entity.ObjectId;
        }
        public IEnumerator GetEnumerator() {
            return pEntities.GetEnumerator();
        }
    }
    #endregion --------------------------------------------------------------------------Symbol Tables

    #region --------------------------------------------------------------------------Entities
    public class Entity : DBObject {
        public ObjectId LayerId { get; set; }
    }

    /// <summary>
    /// A curve of straight segments through its vertices; parameter i is vertex i.
    /// </summary>
    public class Curve : Entity {
        internal List<Point3d> pVertices = new List<Point3d>();

        public Point3d StartPoint {
            get { return pVertices[0]; }
        }
        public Point3d EndPoint {
            get { return pVertices[pVertices.Count - 1]; }
        }
        public double EndParam {
            get { return pVertices.Count - 1; }
        }

        public double GetDistanceAtParameter(double value) {
            double dRet = 0;
            int i = 0;
            for (; (i + 1 <= value) && (i + 1 < pVertices.Count); i++) {
                dRet += pVertices[i].DistanceTo(pVertices[i + 1]);
            }
            if (i + 1 < pVertices.Count) {
                dRet += (value - i) * pVertices[i].DistanceTo(pVertices[i + 1]);
            }
            return dRet;
        }

        public Point3d GetPointAtDist(double value) {
            for (int i = 0; i < pVertices.Count - 1; i++) {
                double dLen = pVertices[i].DistanceTo(pVertices[i + 1]);
                if ((value <= dLen) || (i == pVertices.Count - 2)) {
                    return PointBetween(pVertices[i], pVertices[i + 1], (dLen == 0) ? 0 : value / dLen);
                }
                value -= dLen;
            }
            return StartPoint;
        }

        /// <summary>
        /// The direction of the segment that the point lies on (the nearest one).
        /// </summary>
        public Vector3d GetFirstDerivative(Point3d point) {
            int iNearest = 0;
            double dNearest = double.MaxValue;
            for (int i = 0; i < pVertices.Count - 1; i++) {
                Point3d pA = pVertices[i];
                Point3d pB = pVertices[i + 1];
                double dLen2 = Math.Pow(pA.DistanceTo(pB), 2);
                double dT = (dLen2 == 0) ? 0 : ((point.X - pA.X) * (pB.X - pA.X) + (point.Y - pA.Y) * (pB.Y - pA.Y) + (point.Z - pA.Z) * (pB.Z - pA.Z)) / dLen2;
                double dDist = point.DistanceTo(PointBetween(pA, pB, Math.Max(0, Math.Min(1, dT))));
                if (dDist < dNearest) {
                    dNearest = dDist;
                    iNearest = i;
                }
            }
            return new Vector3d(pVertices[iNearest + 1].X - pVertices[iNearest].X, pVertices[iNearest + 1].Y - pVertices[iNearest].Y, pVertices[iNearest + 1].Z - pVertices[iNearest].Z);
        }

        /// <summary>
        /// One curve of the same kind, its segments moved by the distance to the right of the
        /// direction of travel (to the left for a negative distance), neighbouring segments joined
        /// where their offsets meet. Empty where the curve has fewer than two distinct vertices.
        /// </summary>
        public DBObjectCollection GetOffsetCurves(double offsetDist) {
            DBObjectCollection colRet = new DBObjectCollection();
            List<Point3d> lstPts = new List<Point3d>();
            foreach (Point3d pt in pVertices) {
                if ((lstPts.Count == 0) || (lstPts[lstPts.Count - 1].DistanceTo(pt) > 1e-12)) {
                    lstPts.Add(pt);
                }
            }
            if (lstPts.Count < 2) {
                return colRet;
            }
            // right-hand unit normal of each segment in the XY plane
            List<double[]> lstNormals = new List<double[]>();
            for (int i = 0; i < lstPts.Count - 1; i++) {
                double dLen = Math.Sqrt(Math.Pow(lstPts[i + 1].X - lstPts[i].X, 2) + Math.Pow(lstPts[i + 1].Y - lstPts[i].Y, 2));
                lstNormals.Add(new double[] { (lstPts[i + 1].Y - lstPts[i].Y) / dLen, -(lstPts[i + 1].X - lstPts[i].X) / dLen });
            }
            Curve cvRet = (Curve)MemberwiseClone();
            cvRet.pDatabase = null;
            cvRet.Handle = new Handle();
            cvRet.pVertices = new List<Point3d>();
            for (int i = 0; i < lstPts.Count; i++) {
                // a vertex moves along the sum of its neighbours' normals to where both offset
                // segments meet; a segment turning straight back keeps the incoming normal
                double[] nIn = lstNormals[Math.Max(0, i - 1)];
                double[] nOut = lstNormals[Math.Min(lstNormals.Count - 1, i)];
                double dDenom = 1 + nIn[0] * nOut[0] + nIn[1] * nOut[1];
                if (dDenom < 1e-9) {
                    nOut = nIn;
                    dDenom = 2;
                }
                double dScale = offsetDist / dDenom;
                cvRet.pVertices.Add(new Point3d(lstPts[i].X + dScale * (nIn[0] + nOut[0]), lstPts[i].Y + dScale * (nIn[1] + nOut[1]), lstPts[i].Z));
            }
            colRet.pItems.Add(cvRet);
            return colRet;
        }

        private static Point3d PointBetween(Point3d pA, Point3d pB, double dFraction) {
            return new Point3d(pA.X + dFraction * (pB.X - pA.X), pA.Y + dFraction * (pB.Y - pA.Y), pA.Z + dFraction * (pB.Z - pA.Z));
        }
    }

    public class Line : Curve {
        public Line(Point3d pointer1, Point3d pointer2) {
            pVertices.Add(pointer1);
            pVertices.Add(pointer2);
        }
    }

    public class Polyline : Curve {
        /// <summary>
        /// Vertices lie at elevation 0; arc segments are not supported by the stand-in.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) {
            if (bulge != 0) {
                throw new NotSupportedException("Arc segments (bulge) are not supported by the stand-in.");
            }
            pVertices.Insert(index, new Point3d(pt.X, pt.Y, 0));
        }
    }

    public class Polyline2d : Curve {
    }
    #endregion --------------------------------------------------------------------------Entities
}

namespace Autodesk.AutoCAD.Geometry {

    public struct Point2d {
        public Point2d(double x, double y) {
            X = x;
            Y = y;
        }
        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d {
        public Point3d(double x, double y, double z) {
            X = x;
            Y = y;
            Z = z;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double DistanceTo(Point3d point) {
            return Math.Sqrt(Math.Pow(point.X - X, 2) + Math.Pow(point.Y - Y, 2) + Math.Pow(point.Z - Z, 2));
        }
    }

    public struct Vector3d {
        public Vector3d(double x, double y, double z) {
            X = x;
            Y = y;
            Z = z;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        /// <summary>
        /// The angle from the plane's X axis, 0 to 2π; only the XY plane is known.
        /// </summary>
        public double AngleOnPlane(Plane plane) {
            double dAngle = Math.Atan2(Y, X);
            return (dAngle < 0) ? dAngle + 2 * Math.PI : dAngle;
        }
    }

    /// <summary>
    /// The world XY plane, the only one the stand-in knows.
    /// </summary>
    public class Plane {
    }
}
