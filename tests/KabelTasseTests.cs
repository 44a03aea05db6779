/*
 * Runs the offset-polyline script from start to finish against a real drawing and checks its
 * property rules and texts. Each job test builds a new document with a polyline and a line,
 * answers the pick prompt through standard input, and calls executeFunction. It then reads model
 * space back and checks the new entities' count, order, geometry and layers. The helpers swap the
 * console streams and the UI culture and restore them in finally blocks, which is why parallel
 * test runs are turned off. The other tests cover refused property values, the offset-type
 * converter in English and German, and the localised menu texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TORTERIO.CBox;
using TORTERIO.TORTERIOAcadConn;
using Xunit;

// the tests swap standard input, standard output and the culture
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KabelTasseTests {
    #region --------------------------------------------------------------------------Helpers
    // a new drawing with a polyline through the points "x,y x,y ..." and a line, as a host opens it
    private static Document NewDrawing(string sPoints, out Polyline pl, out Line ln) {
        Document doc = Application.DocumentManager.Add("");
        Database db = doc.Database;
        Transaction tr = doc.TransactionManager.StartTransaction();
        BlockTableRecord btr = TORTERIOAcTools.getModelSpace(ref tr, ref db, OpenMode.ForWrite);
        pl = new Polyline();
        // Points are split on single spaces and each pair on a comma. They are parsed with the
        // invariant culture, so "0.5" and "3e9" read the same under any culture. Each index
        // becomes the vertex index, and bulge 0 keeps every segment straight.
        string[] sPts = sPoints.Split(' ');
        for (int i = 0; i < sPts.Length; i++) {
            double[] dXY = sPts[i].Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            pl.AddVertexAt(i, new Point2d(dXY[0], dXY[1]), 0, 0, 0);
        }
        // The line lies at (5,5)-(6,5), away from the polyline, and serves as the object the
        // script must refuse. Appending the polyline first and the line second puts them at
        // indexes 0 and 1 of Entities.
        ln = new Line(new Point3d(5, 5, 0), new Point3d(6, 5, 0));
        foreach (Entity ent in new Entity[] { pl, ln }) {
            btr.AppendEntity(ent);
            tr.AddNewlyCreatedDBObject(ent, true);
        }
        // The commit makes both entities part of the database before the script runs against the
        // document.
        tr.Commit();
        tr.Dispose();
        return doc;
    }

    // executeFunction with the pick typed on standard input; returns what it printed
    private static string Run(AcScriptObjects_USERSPECEVN_KabelTasse script, Document doc, string sInput, out bool bRet) {
        // Standard output and standard error both go to one writer, so prompts and error texts
        // land in a single returned string. Each "\n" in sInput ends one answer to a prompt.
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        StringWriter sw = new StringWriter();
        Console.SetIn(new StringReader(sInput));
        Console.SetOut(sw);
        Console.SetError(sw);
        try {
            bRet = script.executeFunction(doc);
        }
        finally {
            // This runs in finally, so the real streams come back even if executeFunction throws.
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
        }
        return sw.ToString();
    }

    /// <summary>
    /// Entities come back in model-space iteration order, and the tests index them as the order in
    /// which they were created.
    /// </summary>
    private static List<Entity> Entities(Document doc) {
        Database db = doc.Database;
        Transaction tr = doc.TransactionManager.StartTransaction();
        List<Entity> lstRet = new List<Entity>();
        foreach (ObjectId id in TORTERIOAcTools.getModelSpace(ref tr, ref db, OpenMode.ForRead)) {
            lstRet.Add((Entity)tr.GetObject(id, OpenMode.ForRead));
        }
        return lstRet;
    }

    /// <summary>
    /// The layer record is read through a transaction on the active document, not through the
    /// entity's own database.
    /// </summary>
    private static string LayerName(Entity ent) {
        return ((LayerTableRecord)Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction().GetObject(ent.LayerId, OpenMode.ForRead)).Name;
    }

    /// <summary>
    /// Gives one point per integer parameter from 0 to EndParam, which is each vertex of a
    /// polyline. For example, the three-vertex L has EndParam 2 and gives three points.
    /// </summary>
    private static List<Point3d> Points(Curve cv) {
        return Enumerable.Range(0, (int)cv.EndParam + 1).Select(i => cv.GetPointAtDist(cv.GetDistanceAtParameter(i))).ToList();
    }

    /// <summary>
    /// The "0.###" format rounds to three decimals and drops trailing zeros, so -0.2 prints as
    /// "-0.2". The invariant culture keeps the dot as the decimal separator.
    /// </summary>
    private static void AssertPoints(string sExpected, Curve cv) {
        Assert.Equal(sExpected, String.Join(" ", Points(cv).Select(p => String.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###}", p.X, p.Y))));
    }

    /// <summary>
    /// Projects pt onto each straight piece between consecutive points and returns the smallest
    /// distance. For example, (1,0.5) against (0,0)-(2,0) gives t=0.5, a foot at (1,0) and a
    /// distance of 0.5.
    /// </summary>
    private static double DistanceToCurve(Point3d pt, Curve cv) {
        List<Point3d> lstPts = Points(cv);
        double dRet = double.MaxValue;
        for (int i = 0; i < lstPts.Count - 1; i++) {
            double dLen = lstPts[i].DistanceTo(lstPts[i + 1]);
            double dT = ((pt.X - lstPts[i].X) * (lstPts[i + 1].X - lstPts[i].X) + (pt.Y - lstPts[i].Y) * (lstPts[i + 1].Y - lstPts[i].Y)) / (dLen * dLen);
            // Clamping t to [0,1] measures to the nearer end point when the foot of the
            // perpendicular falls outside the piece.
            dT = Math.Max(0, Math.Min(1, dT));
            dRet = Math.Min(dRet, pt.DistanceTo(new Point3d(lstPts[i].X + dT * (lstPts[i + 1].X - lstPts[i].X), lstPts[i].Y + dT * (lstPts[i + 1].Y - lstPts[i].Y), 0)));
        }
        return dRet;
    }

    private static void WithCulture(string sCulture, Action act) {
        CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;
        // Only the UI culture changes, and the script's texts and converter are expected to follow
        // it.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(sCulture);
        try {
            act();
        }
        finally {
            Thread.CurrentThread.CurrentUICulture = oldCulture;
        }
    }
    #endregion --------------------------------------------------------------------------Helpers
    #region --------------------------------------------------------------------------Jobs
    // an L going east, then north: the right side is south of the first leg and east of the second
    [Theory]
    [InlineData("R", "0,-0.2 2.2,-0.2 2.2,1", null)]
    [InlineData("L", "0,0.2 1.8,0.2 1.8,1", null)]
    [InlineData("C", "0,-0.1 2.1,-0.1 2.1,1", "0,0.1 1.9,0.1 1.9,1")]
    public void ExecuteFunction_LShape_DrawsEdgesClosingLinesAndLids(string sType, string sEdge, string sSecondEdge) {
        Polyline pl;
        Line ln;
        // The legs have lengths 2 and 1. With the width 0.2 the right edge lies at y=-0.2 and
        // x=2.2, meeting at (2.2,-0.2). Type C puts 0.1 on each side and so builds two new edges.
        Document doc = NewDrawing("0,0 2,0 2,1", out pl, out ln);
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        script.OffsetType = sType;
        bool bRet;
        Run(script, doc, pl.Handle + "\n", out bRet);
        Assert.True(bRet);
        List<Entity> lstEnts = Entities(doc);
        // With R or L the picked polyline itself is the second side; with C both sides are new
        // curves.
        int nEdges = (sSecondEdge == null) ? 1 : 2;
        // picked polyline, line, edges, two closing lines, and 3 + 1 lids between 4 + 2 lids
        Assert.Equal(2 + nEdges + 2 + 4, lstEnts.Count);
        // The expected order is the edges first, then the two closing lines, then the cross lines.
        Curve cvEdge = (Curve)lstEnts[2];
        AssertPoints(sEdge, cvEdge);
        Curve cvOther = pl;
        if (nEdges == 2) {
            cvOther = (Curve)lstEnts[3];
            AssertPoints(sSecondEdge, cvOther);
        }
        // the closing lines join the starts and the ends of the two sides, in either direction
        Func<Line, Point3d, Point3d, double> Joins = (lnClose, pA, pB) => Math.Min(lnClose.StartPoint.DistanceTo(pA) + lnClose.EndPoint.DistanceTo(pB), lnClose.StartPoint.DistanceTo(pB) + lnClose.EndPoint.DistanceTo(pA));
        Assert.Equal(0, Joins((Line)lstEnts[2 + nEdges], cvEdge.StartPoint, cvOther.StartPoint), 9);
        Assert.Equal(0, Joins((Line)lstEnts[3 + nEdges], cvEdge.EndPoint, cvOther.EndPoint), 9);
        // each cross line joins the two sides at the width's length, so it is square to them
        foreach (Line lnLid in lstEnts.Skip(4 + nEdges)) {
            // Every cross line spans the full width of 0.2, including for C, where each edge lies
            // 0.1 from the picked polyline.
            Assert.Equal(0.2, lnLid.StartPoint.DistanceTo(lnLid.EndPoint), 9);
            Assert.Equal(0, Math.Min(DistanceToCurve(lnLid.StartPoint, cvEdge), DistanceToCurve(lnLid.EndPoint, cvEdge)), 9);
            Assert.Equal(0, Math.Min(DistanceToCurve(lnLid.StartPoint, cvOther), DistanceToCurve(lnLid.EndPoint, cvOther)), 9);
        }
    }

    [Fact]
    public void ExecuteFunction_LayerNames_AreCreatedAndUsed() {
        Polyline pl;
        Line ln;
        Document doc = NewDrawing("0,0 2,0 2,1", out pl, out ln);
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        // The expected layer list shows " Tray " trimmed to "Tray", and the closing lines sharing
        // the "Lids" layer with the cross lines. Nine entries mean a single edge, so the default
        // offset type is not C.
        script.Layer_PLine2 = " Tray ";
        script.Layer_SegLine = "Lids";
        bool bRet;
        Run(script, doc, pl.Handle + "\n", out bRet);
        Assert.True(bRet);
        List<string> lstLayers = Entities(doc).Select(LayerName).ToList();
        Assert.Equal(new[] { "0", "0", "Tray", "Lids", "Lids", "Lids", "Lids", "Lids", "Lids" }, lstLayers);
    }

    // a cancelled pick after a refused line, an offset that does not exist, and an error half way
    // (a lid count too large for an int) all answer false and leave the drawing as it was
    [Theory]
    [InlineData("0,0 2,0 2,1", true, "No (valid) object selected")]
    [InlineData("1,1 1,1", false, "Error offsetting the element")]
    [InlineData("0,0 3e9,0", false, "Error creating cabletray")]
    public void ExecuteFunction_Failing_ReturnsFalseAndLeavesTheDrawing(string sPoints, bool bCancel, string sMessage) {
        Polyline pl;
        Line ln;
        // In the first case the line is picked and refused, then the empty answer cancels. The
        // second case is a zero-length polyline that cannot be offset. In the third, 3e9 / 0.5
        // gives 6e9 lids, beyond int.MaxValue (2147483647).
        Document doc = NewDrawing(sPoints, out pl, out ln);
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        script.Layer_SegLine = "Lids";
        bool bRet;
        string sOut = Run(script, doc, bCancel ? ln.Handle + "\n\n" : pl.Handle + "\n", out bRet);
        Assert.False(bRet);
        Assert.Contains(sMessage, sOut);
        Assert.Equal(bCancel, sOut.Contains("Not a polyline"));
        Assert.Equal(2, Entities(doc).Count);
        // Layer_SegLine was set, so finding no "Lids" layer shows that a failed run also leaves
        // the layer table untouched.
        Assert.False(((LayerTable)doc.TransactionManager.StartTransaction().GetObject(doc.Database.LayerTableId, OpenMode.ForRead)).Has("Lids"));
    }

    // 3.2 / 0.5 rounds to 6 lids: 5 cross lines between them, none on the segment's ends
    [Fact]
    public void ExecuteFunction_StraightSegment_GetsLidLinesBetweenLidsOnly() {
        Polyline pl;
        Line ln;
        // 3.2 / 0.5 = 6.4 rounds to 6 lids of 3.2/6 ≈ 0.533 each, so the cross lines sit at x =
        // 0.533, 1.067, and so on up to 2.667. Skip(6) passes over the polyline, the line, the two
        // edges and the two closing lines.
        Document doc = NewDrawing("0,0 3.2,0", out pl, out ln);
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        script.OffsetType = "C";
        bool bRet;
        Run(script, doc, pl.Handle + "\n", out bRet);
        Assert.True(bRet);
        List<double> lstX = Entities(doc).Skip(6).Select(e => ((Line)e).StartPoint.X).ToList();
        Assert.Equal(5, lstX.Count);
        for (int i = 0; i < 5; i++) {
            Assert.Equal((i + 1) * 3.2 / 6, lstX[i], 9);
        }
    }
    #endregion --------------------------------------------------------------------------Jobs
    #region --------------------------------------------------------------------------Rules
    [Fact]
    public void Parameters_RefusedValues_KeepTheOldOnesWithAMessage() {
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        script.Layer_SegLine = "Lids";
        // the MsgBox dialog runs its own message loop, where this timer closes it
        int nDialogs = 0;
        // A WinForms timer ticks only while a message loop runs, and the modal box supplies one.
        // Every 200 ms the tick closes all open forms and counts them.
        System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
        tmr.Interval = 200;
        tmr.Tick += (s, e) => {
            foreach (System.Windows.Forms.Form frm in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) {
                frm.Close();
                nDialogs++;
            }
        };
        tmr.Start();
        try {
            script.Width = 0;
            script.SegDist = -0.5;
            script.Layer_PLine2 = "a/b";
            script.Layer_SegLine = "x|y";
        }
        finally {
            tmr.Stop();
        }
        // Four refused assignments must give exactly four message boxes. Width and SegDist keep
        // 0.2 and 0.5, and the names keep "" and "Lids".
        Assert.Equal(4, nDialogs);
        Assert.Equal(0.2, script.Width);
        Assert.Equal(0.5, script.SegDist);
        Assert.Equal("", script.Layer_PLine2);
        Assert.Equal("Lids", script.Layer_SegLine);
        // a blank name means no layer
        script.Layer_SegLine = "   ";
        Assert.Equal("", script.Layer_SegLine);
    }

    [Fact]
    public void OffsetTypeConverter_ShowsAndReadsNamesInBothLanguages() {
        // The converter comes through TypeDescriptor, so the converter attached to the OffsetType
        // property is the one tested. A name from the other language reads back as "".
        TypeConverter conv = TypeDescriptor.GetProperties(typeof(AcScriptObjects_USERSPECEVN_KabelTasse))["OffsetType"].Converter;
        WithCulture("en-US", () => {
            Assert.Equal("Centered", conv.ConvertToInvariantString("C"));
            Assert.Equal("L", conv.ConvertFromInvariantString("Left"));
            Assert.Equal("", conv.ConvertFromInvariantString("Links"));
            Assert.Equal("LL", conv.ConvertToInvariantString("X"));
        });
        WithCulture("de-DE", () => {
            Assert.Equal("Zentriert/Mitte", conv.ConvertToInvariantString("C"));
            Assert.Equal("L", conv.ConvertFromInvariantString("Links"));
            Assert.Equal("", conv.ConvertFromInvariantString("Left"));
        });
    }

    [Fact]
    public void GuiTexts_FollowTheLanguage_AndInitAssemblyLoads() {
        // The region variants en-GB and de-AT still pick the English and German texts. The
        // description is the name behind a "User specific: \r\n" or "Benutzerspezifisch: \r\n"
        // prefix.
        AcScriptObjects_USERSPECEVN_KabelTasse script = new AcScriptObjects_USERSPECEVN_KabelTasse();
        WithCulture("en-GB", () => {
            Assert.Equal("Cabletray creation from Polyline", script.AcScriptItemName);
            Assert.Equal("User specific: \r\nCabletray creation from Polyline", script.AcScriptItemDescription);
            Assert.StartsWith("This function creates", script.AcScriptItemDescriptionsLong());
        });
        WithCulture("de-AT", () => {
            Assert.Equal("Kabeltasse aus Polylinie erstellen", script.AcScriptItemName);
            Assert.Equal("Benutzerspezifisch: \r\nKabeltasse aus Polylinie erstellen", script.AcScriptItemDescription);
            Assert.StartsWith("Diese Funktion erstellt", script.AcScriptItemDescriptionsLong());
        });
        // initAssembly is expected to answer true when given the path of the assembly that holds
        // the script.
        Assert.True(script.initAssembly(typeof(AcScriptObjects_USERSPECEVN_KabelTasse).Assembly.Location));
    }
    #endregion --------------------------------------------------------------------------Rules
}
